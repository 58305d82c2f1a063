// Stand-in for the outside zip library: an archive and its entries, handed on to System.IO.Compression.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Compression = System.IO.Compression;

namespace Telerik.Zip
{
    public enum ZipArchiveMode
    {
        Read,
        Create
    }

    public class ZipArchive : IDisposable
    {
        private readonly Compression.ZipArchive archive;

        /// <summary>
        /// Opens the archive for reading.
        /// </summary>
        public ZipArchive(Stream stream)
            : this(stream, ZipArchiveMode.Read, false, null)
        {
        }

        public ZipArchive(Stream stream, ZipArchiveMode mode, bool leaveOpen, Encoding entryNameEncoding)
        {
            Compression.ZipArchiveMode innerMode = mode == ZipArchiveMode.Create
                ? Compression.ZipArchiveMode.Create
                : Compression.ZipArchiveMode.Read;
            archive = new Compression.ZipArchive(stream, innerMode, leaveOpen, entryNameEncoding);
        }

        /// <summary>
        /// The entries of an archive opened for reading.
        /// </summary>
        public IEnumerable<ZipArchiveEntry> Entries => archive.Entries.Select(entry => new ZipArchiveEntry(entry)).ToList();

        /// <summary>
        /// The entry with this full name, or null.
        /// </summary>
        public ZipArchiveEntry GetEntry(string entryName)
        {
            Compression.ZipArchiveEntry entry = archive.GetEntry(entryName);
            return entry == null ? null : new ZipArchiveEntry(entry);
        }

        public ZipArchiveEntry CreateEntry(string entryName)
        {
            return new ZipArchiveEntry(archive.CreateEntry(entryName));
        }

        /// <summary>
        /// Finishes the archive; the stream is closed too unless it was opened with leaveOpen.
        /// </summary>
        public void Dispose()
        {
            archive.Dispose();
        }
    }

    /// <summary>
    /// Disposing the entry closes the stream that <see cref="Open"/> gave, so a new entry's data is
    /// complete once the entry is disposed.
    /// </summary>
    public class ZipArchiveEntry : IDisposable
    {
        private readonly Compression.ZipArchiveEntry entry;
        private Stream openedStream;

        internal ZipArchiveEntry(Compression.ZipArchiveEntry entry)
        {
            this.entry = entry;
        }

        public string FullName => entry.FullName;

        public Stream Open()
        {
            openedStream = entry.Open();
            return openedStream;
        }

        public void Dispose()
        {
            openedStream?.Dispose();
            openedStream = null;
        }
    }
}
