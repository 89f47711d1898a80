/*
 * Holds a title, a link and a time with its UTC offset for one info entry.
 */
using System;
using System.Xml.Serialization;
namespace MIROVIA.Domain
{
    public class InfoItem
    {
        public DateTimeOffset Date { get; set; }
        public string Link { get; set; }
        public string Title { get; set; }
    }
}
