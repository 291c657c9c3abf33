/*
 * Writes chosen embedded resources of an assembly to a folder and remembers each written file so
 * cleanup can delete them later, together with the folder once it is empty. The overloads differ
 * only in how the assembly is found.
 */
using DalbeMex.filesystem;
using DalbeMex.misc;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace DalbeMex.resource
{
    public class ResourceExtractor
    {
        List<string> extractedFiles = new List<string>();
        /// <summary>
        /// Holds only the folder of the latest extract call, which is the only folder cleanup may
        /// remove.
        /// </summary>
        string path;

        public bool extract(object assemblyObject, string resourceBaseName, string folderPath, params string[] fileList)
        {
            return extract(assemblyObject.GetType().Assembly, resourceBaseName, folderPath, fileList);
        }

        public bool extract(Type assemblyClassType, string resourceBaseName, string folderPath, params string[] fileList)
        {
            return extract(assemblyClassType.Assembly, resourceBaseName, folderPath, fileList);
        }

        /// <summary>
        /// Returns true if at least one listed resource was written; names with no matching
        /// resource are skipped silently. Existing files are overwritten.
        /// </summary>
        public bool extract(Assembly assembly, string resourceBaseName, string folderPath, params string[] fileList)
        {
            bool ret = false;

            path = folderPath;
            Directory.CreateDirectory(folderPath);

            foreach (string file in fileList)
            {
                // ResourceUtil forms the full manifest name by prefixing the assembly name and
                // turning '/' into '.'.
                string resourceName = resourceBaseName + file;

                Stream resourceStream = ResourceUtil.getStreamResource(assembly, resourceName);

                if (resourceStream != null)
                {
                    StreamUtil.writeToFile(resourceStream, Path.Combine(folderPath, file));
                    extractedFiles.Add(Path.Combine(folderPath, file));
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// extractedFiles is not cleared, so a second call tries to delete the same files again.
        /// </summary>
        public void cleanup()
        {
            foreach (string file in extractedFiles)
            {
                Remover.deleteFile(file, 5);
            }

            if (Remover.isDirectoryEmpty(path))
            {
                Remover.deleteDirectory(path, 5);
            }
        }
    }
}
