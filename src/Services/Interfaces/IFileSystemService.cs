/*
 * A single operation that initializes the application's directories.
 */
namespace Fiddler.WebUi.Services.Interfaces
{
    public interface IFileSystemService
    {
        void InitializeDirectories();
    }
}
