/*
 * Resolves cached local paths for image URLs, with one call that ignores expiration.
 */
using System.Threading.Tasks;

namespace MIROVIA.Core.Infra
{
    public interface IImageCacheService
    {
        Task<string> RetrieveLocalPathIgnoringExpirationAsync(string url);
        Task RetrieveLocalPathAsync(string tvposterUrl, bool highPriority = false);
    }
}
