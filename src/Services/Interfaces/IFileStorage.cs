/*
 * File access in which most operations take either a FileAbout value or a plain path.
 * GetModifiedAt returns a nullable DateTime and takes only FileAbout, while Move and Copy take
 * only paths.
 */
using System;
using Fiddler.WebUi.Services.Paths;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface IFileStorage
    {
        DateTime? GetModifiedAt(FileAbout file);
        bool Exists(FileAbout file);
        bool Exists(string filePath);
        string Read(FileAbout file);
        string Read(string filePath);
        void Write(FileAbout file, string data);
        void Write(string filePath, string data);
        void Delete(FileAbout file);
        void Delete(string filePath);
        void Move(string sourceFilePath, string destFilePath);
        void Copy(string sourceFilePath, string destFilePath);
    }
}
