/*
 * Copies a folder, optionally with its subfolders, and reports progress: FileCopied fires per
 * file, while FilesCopied and FileCount give a ratio. The copy and the count walk the same tree
 * with the same exclusion list, so FileCount matches the number of files a full copy visits. copy
 * resets both counters, so FileCount is recounted on its first use after each run.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DalbeMex.filesystem
{
    public class DirectoryCopy
    {
        /// <summary>
        /// Compared against lower-cased folder names, so entries must be lower case. They only
        /// filter subfolders, never the source folder itself.
        /// </summary>
        public List<string> ExcludeFolders { get; set; } = new List<string>();
        private string sourceDirName;
        private string destDirName;
        private bool copySubDirs;

        private int filesCopiedCount = 0;
        /// <summary>
        /// -1 marks the count as not yet computed.
        /// </summary>
        private int filesTotal = -1;

        public event EventHandler FileCopied;

        public DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            this.sourceDirName = sourceDirName;
            this.destDirName = destDirName;
            this.copySubDirs = copySubDirs;
            filesCopiedCount = 0;
            filesTotal = -1;
            ExcludeFolders.Add("system volume information");
            ExcludeFolders.Add("$recycle.bin");
        }

        public void copy()
        {
            filesCopiedCount = 0;
            filesTotal = -1;
            copy(this.sourceDirName, this.destDirName, this.copySubDirs);
        }


        /// <summary>
        /// Walks the source tree on first read, which can take time on large trees; the result is
        /// cached until copy resets it.
        /// </summary>
        public int FileCount
        {
            get
            {
                if (filesTotal == -1)
                {
                    filesTotal = getFileCount(sourceDirName, copySubDirs);
                }

                return filesTotal;
            }
        }

        public int FilesCopied { get { return filesCopiedCount; } }


        private void copy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            // Listed before the destination is created, so a destination placed directly inside
            // the source is not in this list.
            DirectoryInfo[] dirs = dir.GetDirectories();
            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string destPath = Path.Combine(destDirName, file.Name);
                // Existing files at the destination are overwritten.
                file.CopyTo(destPath, true);
                // The event fires before the counter is incremented, so a handler reading
                // FilesCopied sees a count that does not yet include the file just copied.
                if (this.FileCopied != null) { this.FileCopied(this, EventArgs.Empty); }
                filesCopiedCount++;
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    if (!ExcludeFolders.Contains(subdir.Name.ToLower()))
                    {
                        string destPath = Path.Combine(destDirName, subdir.Name);
                        copy(subdir.FullName, destPath, copySubDirs);
                    }
                }
            }
        }

        /// <summary>
        /// Throws when the source is missing, as copy does, and skips the same excluded subfolders.
        /// </summary>
        private int getFileCount(string sourceDirName, bool copySubDirs)
        {
            int ret = 0;

            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            // Count the files in the directory.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                ret++;
            }

            // If copying subdirectories, count their files too.
            if (copySubDirs)
            {
                DirectoryInfo[] dirs = dir.GetDirectories();
                foreach (DirectoryInfo subdir in dirs)
                {
                    if (!ExcludeFolders.Contains(subdir.Name.ToLower()))
                    {
                        ret += getFileCount(subdir.FullName, copySubDirs);
                    }
                }
            }

            return ret;
        }

    }
}
