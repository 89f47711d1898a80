/*
 * Opens temporary files by name, resolves their local path, and opens streams for content URI
 * files.
 */
using System.Threading.Tasks;
using System.IO;

namespace MIROVIA.Core.Infra
{
    public interface IFilesService
    {
        Task<FileStream> OpenTempFileAsync(string fileName);
        string GetLocalPathForTempFileName(string fileName);
        Task<Stream> OpenContentUriFileAsync(string fileName);
    }
}
