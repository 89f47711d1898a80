using System;

namespace MIROVIA.Helpers.TimeZones
{
    /// <summary>Turns an air date given in a show's time zone into the device's local time.</summary>
    public interface IDateConverterService
    {
        DateTime ComputeLocalDateTime(DateTime inputDateTime, string airtimezone);
    }
}
