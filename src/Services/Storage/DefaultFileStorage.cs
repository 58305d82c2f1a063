/*
 * Wraps System.IO file operations behind IFileStorage, where each FileAbout overload resolves a
 * path through IPathsService and then does the work itself or calls its string-path overload.
 * Read, Write, Copy, Move, Delete and GetModifiedAt catch and log file errors instead of throwing,
 * so a failure shows up as a null result or an unchanged file.
 */
using System;
using System.IO;
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Services.Paths;
using Microsoft.Extensions.Logging;

namespace Fiddler.WebUi.Services.Storage {
  internal class DefaultFileStorage : IFileStorage {

    private readonly IPathsService pathsService;
    private readonly ILogger<DefaultFileStorage> logger;

    public DefaultFileStorage(IPathsService pathsService,
                              ILogger<DefaultFileStorage> logger) {
      this.pathsService = pathsService;
      this.logger = logger;
    }


    public bool Exists(FileAbout file) {
      return Exists(this.pathsService.GetPathTo(file));
    }

    public bool Exists(string filePath) {
      return System.IO.File.Exists(filePath);
    }

    public string? Read(FileAbout file) {
      return this.Read(pathsService.GetPathTo(file));
    }

    /// <summary>
    /// Returns null when the read fails, so a missing file and an unreadable one give the same
    /// result.
    /// </summary>
    public string? Read(string filePath) {
      try {
        return File.ReadAllText(filePath);
      } catch (IOException ex) {
        this.logger.LogError(ex, ex.Message);
        return default;
      } catch (SystemException ex) {
        this.logger.LogError(ex, ex.Message);
        return default;
      }
    }


    public void Write(FileAbout file, string data) {
      Write(this.pathsService.GetPathTo(file), data);
    }

    public void Write(string filePath, string data) {
      try {
        // Creates the file or replaces its contents; a missing directory raises
        // DirectoryNotFoundException, which is logged.
        File.WriteAllText(filePath, data);
      } catch (IOException ex) {
        this.logger.LogError(ex, ex.Message);
      } catch (SystemException ex) {
        this.logger.LogError(ex, ex.Message);
      }
    }

    public void Copy(string sourceFilePath, string destFilePath) {
      try {
        // overwrite: true replaces an existing destination file instead of throwing.
        File.Copy(sourceFilePath, destFilePath, overwrite: true);
      } catch (IOException ex) {
        this.logger.LogError(ex, ex.Message);
      } catch (SystemException ex) {
        this.logger.LogError(ex, ex.Message);
      }
    }
    public void Move(string sourceFilePath, string destFilePath) {
      try {
        // A missing source is skipped silently rather than raising FileNotFoundException.
        if (this.Exists(sourceFilePath)) {
          File.Move(sourceFilePath, destFilePath, overwrite: true);
        }
      } catch (IOException ex) {
        this.logger.LogError(ex, ex.Message);
      } catch (SystemException ex) {
        this.logger.LogError(ex, ex.Message);
      }
    }

    public void Delete(FileAbout file) {
      this.Delete(this.pathsService.GetPathTo(file));
    }

    public void Delete(string filePath) {
      try {
        // File.Delete does not treat a file that does not exist as an error.
        File.Delete(filePath);
      } catch (IOException ex) {
        this.logger.LogError(ex, ex.Message);
      } catch (SystemException ex) {
        this.logger.LogError(ex, ex.Message);
      }
    }

    public DateTime? GetModifiedAt(FileAbout file) {
      try {
        // Path resolution sits inside the try here, so a SystemException from GetPathTo is logged
        // and gives null.
        var filePath = this.pathsService.GetPathTo(file);
        if (this.Exists(filePath)) {
          return File.GetLastWriteTime(filePath);
        }
      } catch (IOException ex) {
        this.logger.LogError(ex, ex.Message);
      } catch (SystemException ex) {
        this.logger.LogError(ex, ex.Message);
      }
      // Null means either that no file exists or that the lookup failed.
      return default;
    }
  }
}
