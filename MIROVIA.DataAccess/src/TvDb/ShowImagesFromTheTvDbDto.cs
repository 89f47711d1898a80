/*
 * Holds the list of image entries that arrive under the top-level data field.
 */
using System.Collections.Generic;

namespace MIROVIA.DataAccess.TvDb
{
    public class ShowImagesFromTheTvDbDto
    {
        public List<TvdbShowImageInfoDto> data { get; set; }
    }
}
