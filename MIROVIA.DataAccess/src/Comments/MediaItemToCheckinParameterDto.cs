/*
 * Wraps the id object that the comment bodies serialize under the "ids" key.
 */
using Newtonsoft.Json;

namespace MIROVIA.DataAccess.Comments
{
    class MediaItemToCheckinParameterDto
    {
        [JsonProperty("ids")]
        public TraktOnlyIdsObjectDto Ids { get; set; }
    }
}
