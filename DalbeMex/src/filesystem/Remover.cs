/*
 * Deletes files and directory trees with retries, for files that other processes hold briefly.
 * Both delete methods loop up to retry times and treat a path that no longer exists as success.
 * They sleep 100 ms after each failed attempt and throw with the last failure as inner exception
 * if the path still exists afterwards. Directory deletion first runs unlockDir so that read-only
 * attributes do not block the recursive delete.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;

namespace DalbeMex.filesystem
{
    public class Remover
    {
        /// <summary>
        /// Existence is checked before every attempt, so a file removed elsewhere between attempts
        /// ends the loop without error. With retry at zero the method only checks, and throws when
        /// the file exists.
        /// </summary>
        public static void deleteFile(string filepath, int retry = 5)
        {
            Exception exception = null;

            while (retry > 0)
            {
                if (!File.Exists(filepath))
                {
                    // If file was not found => success
                    return;
                }

                /* Try to delete file */
                try
                {
                    File.Delete(filepath);
                }
                catch (Exception ex)
                {
                    exception = ex;
                    System.Threading.Thread.Sleep(100);
                }

                retry--;
            }

            if (File.Exists(filepath))
            {
                throw new Exception("Error deleting file: " + filepath, exception);
            }
        }


        public static void deleteDirectory(string path, int retry = 5)
        {
            Exception exception = null;

            while (retry > 0)
            {
                if (!Directory.Exists(path))
                {
                    // If directory was not found => success
                    return;
                }

                /* Try to unlock directory */
                try
                {
                    // Failures while clearing attributes are ignored so the delete is still
                    // attempted.
                    unlockDir(path);
                }
                catch
                {

                }

                try
                {
                    Directory.Delete(path, true);                    
                }
                catch (Exception ex)
                {
                    exception = ex;
                    System.Threading.Thread.Sleep(100);
                }

                retry--;
            }

            if (Directory.Exists(path))
            {
                throw new Exception("Error deleting file: " + path, exception);
            }
        }


        /// <summary>
        /// Walks the tree depth-first, clearing ReadOnly on each directory and resetting each
        /// file's attributes to Normal. Any file whose lowercase full path contains desktop.ini is
        /// also deleted at once, with failures ignored. An exception from listing a folder or
        /// setting other attributes propagates to the caller.
        /// </summary>
        public static void unlockDir(string dir)
        {
            // unlock directories recursive (inkl. subdirectories)

            DirectoryInfo dirInfo = new DirectoryInfo(dir);
            if ((dirInfo.Attributes | FileAttributes.ReadOnly) != 0)
                dirInfo.Attributes &= ~FileAttributes.ReadOnly;

            foreach (string subDir in Directory.GetDirectories(dir))
            {
                unlockDir(subDir);
            }
                

            // unlock files in the dir
            foreach (string fileName in Directory.GetFiles(dir))
            {
                if ((File.GetAttributes(fileName) | FileAttributes.ReadOnly) != 0) 
                    File.SetAttributes(fileName, FileAttributes.Normal);

                // Special handling for protected system files - like desktop.ini
                if (fileName.ToLower().Contains("desktop.ini"))
                {
                    try
                    {
                        File.SetAttributes(fileName, FileAttributes.Normal); // Remove all special attributes
                        File.Delete(fileName); // Delete if possible
                    }
                    catch (Exception)
                    {
                        // Ignore undeletable system files
                    }
                }
            }
        }

        /// <summary>
        /// Check if a given directory is empty
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool isDirectoryEmpty(string path)
        {
            // Any stops at the first entry found, so large folders are not fully listed; a missing
            // path throws DirectoryNotFoundException.
            return !Directory.EnumerateFileSystemEntries(path).Any();
        }
    }
}
