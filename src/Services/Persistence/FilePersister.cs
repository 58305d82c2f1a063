/*
 * Binds one application file to a serializer and a file storage, so a caller reads and writes a
 * typed value without handling paths or text. HasFile lets the caller check that the file exists
 * before calling Read.
 */
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Services.Paths;

namespace Fiddler.WebUi.Services.Persistence
{
    public class FilePersister<T>
    {
        private readonly IFileStorage fileStorage;
        private readonly ISerializer serializer;
        private readonly FileAbout file;

        public FilePersister(ISerializer serializer, IFileStorage fileStorage, FileAbout file)
        {
            this.serializer = serializer;
            this.fileStorage = fileStorage;
            this.file = file;

        }

        public T Read()
        {
            return serializer.Deserialize<T>(fileStorage.Read(this.file));
        }

        public void Write(T data)
        {
            fileStorage.Write(file, serializer.Serialize(data));
        }

        public bool HasFile()
        {
            return fileStorage.Exists(file);
        }
    }
}
