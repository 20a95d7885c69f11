/*
 * Builds file paths under the cache folder or the Android external files folder and creates the
 * folders along the way; it also deletes files or the book resource folder. Every path goes
 * through CombinePath, so asking for a path also makes its directory exist.
 */
using Com.Ixnotec.SmartDialog.Student.Core;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Com.Ixnotec.SmartDialog.Student.Services
{
    public class LocalFileService : ILocalFileService
    {

        public bool DeleteFiles(string[] files)
        {
            try
            {
                // Stops at the first failure and returns false; files deleted before that stay
                // deleted, and a missing file raises no error.
                foreach (var file in files)
                {
                    System.IO.File.Delete(file);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public void DeleteReadingBookResourceFolder()
        {
            var folder = GetReadingBookResourcePath();
            // Looking up the path has just created the folder, so here it is deleted along with
            // all its contents.
            if (System.IO.Directory.Exists(folder))
            {
                var directory = new System.IO.DirectoryInfo(folder);
                directory.Delete(true);
            }
        }

        public string GetCacheFilePath(string fileName, params string[] subFolders)
        {
            return CombinePath(FileSystem.CacheDirectory, fileName, subFolders);
        }

        public string GetDataFilePath(string fileName, params string[] subFolders)
        {
            // This is Android's app-specific external files directory.
            var path = Platform.AppContext.GetExternalFilesDir(null).Path;
            return CombinePath(path, fileName, subFolders);
        }

        public string GetReadingBookResourcePath(string filename = null)
        {
            if(filename == null)
            {
                return GetDataFilePath("", new string[] { "resources", "bookresources" });
            }
            return GetDataFilePath(filename, new string[] { "resources", "bookresources" });
        }


        private string CombinePath(string baseDir, string fileName, params string[] subFolders)
        {
            // For example, base /x with subfolders resources and bookresources and file a.pdf
            // gives /x/resources/bookresources/a.pdf, and both folders are created.
            if (subFolders != null)
            {
                List<string> paths = subFolders.ToList();
                paths.Insert(0, baseDir);
                baseDir = System.IO.Path.Combine(paths.ToArray());
            }

            if (!System.IO.Directory.Exists(baseDir))
            {
                System.IO.Directory.CreateDirectory(baseDir);
            }

            // An empty name returns the folder path itself.
            if (!string.IsNullOrEmpty(fileName))
            {
                baseDir = System.IO.Path.Combine(baseDir, fileName);
            }

            return baseDir;
        }
    }
}
