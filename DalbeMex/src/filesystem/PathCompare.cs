/*
 * Compares two directory paths after expanding them with Path.GetFullPath and treats paths that
 * differ only by one trailing separator as equal; the directories need not exist.
 */
using DalbeMex.application;
using System;
using System.IO;

namespace DalbeMex.filesystem
{
    public class PathCompare
    {
        /// <summary>
        /// compare DirectoryInfo
        /// using DirectoryInfo.FullPath, so directory DOESN'T EXIST!
        /// </summary>
        /// <param name="dir1"></param>
        /// <param name="dir2"></param>
        /// <returns></returns>
        public static bool isPathEqual(DirectoryInfo dir1, DirectoryInfo dir2)
        {
            return isPathEqual(dir1.FullName, dir2.FullName);
        }

        /// <summary>
        /// Compares two linux or windows folders paths
        /// using DirectoryInfo.FullPath, so directory DOESN'T EXIST!
        /// </summary>
        /// <param name="folderPath1"></param>
        /// <param name="folderPath2"></param>
        /// <returns></returns>
        public static bool isPathEqual(string folderPath1, string folderPath2)
        {
            // This parse string to absolute path only support windows path
            // e.g. "c:/", but Linux path is "/" so use this at your own risk!
            folderPath1 = Path.GetFullPath(folderPath1);
            // Equal lengths need an exact, case-sensitive match. A path that is longer by exactly
            // one character, that character being the platform separator, counts as equal when it
            // contains the shorter path. For example C:\data\ and C:\data match, while C:\Data and
            // C:\data do not.
            folderPath2 = Path.GetFullPath(folderPath2);

            // Simple equality first
            if (folderPath1.Length == folderPath2.Length)
                return string.Equals(folderPath1, folderPath2);
            else if (folderPath1.Length == folderPath2.Length + 1 && isEndWithDirectorySeparatorChar(folderPath1))
                return folderPath1.Contains(folderPath2);
            else if (folderPath1.Length + 1 == folderPath2.Length && isEndWithDirectorySeparatorChar(folderPath2))
                return folderPath2.Contains(folderPath1);

            return false;
        }

        /// <summary>
        /// Checks only the final character, against Path.DirectorySeparatorChar.
        /// </summary>
        private static bool isEndWithDirectorySeparatorChar(string path)
        {
            return path[path.Length - 1] == Path.DirectorySeparatorChar;
        }
    }
}
