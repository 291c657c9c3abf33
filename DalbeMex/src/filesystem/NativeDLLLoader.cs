/*
 * Writes a native library carried as an assembly resource or a stream to a temporary folder and
 * loads it with LoadLibrary, and later frees and removes it. All overloads narrow to the stream
 * version, which records the library name and the paths that unloadNativeDLL uses afterwards. An
 * instance therefore tracks one library, and unloadNativeDLL must follow a load. The copy lives in
 * a subfolder of the temp folder named by the string form of the current process handle.
 */
using DalbeMex.resource;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DalbeMex.filesystem
{
    public class NativeDLLLoader
    {
        private string basePath;
        private string dllPath;
        private string dllName;
        private IntPtr dllHandle;

        /// <summary>
        /// When true, unloadNativeDLL removes the written file and its folders after freeing the
        /// library.
        /// </summary>
        public bool DeleteOnUnload { get; set; } = true;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string libname);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool FreeLibrary(IntPtr hModule);

        public bool loadNativeDLL(string dllName, object assemblyObject, string resourceName, string tempFoldername)
        {
            return loadNativeDLL(dllName, assemblyObject.GetType().Assembly, resourceName, tempFoldername);
        }

        public bool loadNativeDLL(string dllName, Type assemblyType, string resourceName, string tempFoldername)
        {
            return loadNativeDLL(dllName, assemblyType.Assembly, resourceName, tempFoldername);
        }

        public bool loadNativeDLL(string dllName, Assembly assembly, string resourceName, string tempFoldername)
        {
            /* Extract the file as a stream */
            using var stream = ResourceUtil.getStreamResource(assembly, resourceName);

            return loadNativeDLL(dllName, stream, tempFoldername);
        }

        public bool loadNativeDLL(string dllName, Stream stream, string tempFoldername)
        {
            this.dllName = dllName;

            // determine file patch and create if it is not exists
            basePath = Path.Combine(Path.GetTempPath(), tempFoldername);            
            dllPath = Path.Combine(basePath, Process.GetCurrentProcess().Handle.ToString());
            var tempFile = Path.Combine(dllPath, dllName);
            Directory.CreateDirectory(dllPath);

            /* Create a temp file on hard disk */
            /* Read the bytes from the stream */
            byte[] data = new byte[stream.Length];
            stream.Read(data, 0, data.Length);

            /* Write the bytes to the temp file */
            try
            {
                // A failed write is ignored, so LoadLibrary then loads whatever file already
                // exists at that path and fails if there is none.
                File.WriteAllBytes(tempFile, data);
            }
            catch
            {
                // File may already exists
            }

            // load library from temp file
            dllHandle = LoadLibrary(tempFile);

            // LoadLibrary returns a null handle on failure. SetLastError on the import lets
            // GetLastWin32Error report the Win32 error code, which is printed before returning
            // false.
            if (dllHandle == IntPtr.Zero)
            {
                /* Oh noes! */
                int err_code = Marshal.GetLastWin32Error();
                Console.WriteLine(String.Format("Failed to load library (ErrorCode: {0})", err_code));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Frees the handle once and zeroes it, so a second call skips FreeLibrary. Deletion then
        /// removes the file, then the per-process folder, which goes only if it is empty because
        /// this Directory.Delete is not recursive, and finally the whole base folder with retries.
        /// Each step's failure is swallowed, so folders still used by other loaded libraries
        /// remain.
        /// </summary>
        public void unloadNativeDLL()
        {
            if (dllHandle != IntPtr.Zero)
            {
                if (!FreeLibrary(dllHandle))
                {
                    Console.WriteLine("Failed to unload library");
                }

                dllHandle = IntPtr.Zero;
            }

            // delete unpacked dll
            if (DeleteOnUnload)
            {
                var tempFile = Path.Combine(dllPath, dllName);
                try
                {
                    File.Delete(tempFile);
                    Directory.Delete(dllPath);
                }
                catch
                {
                    // dll unpack path may be still in use -> leave it there
                }

                try
                {
                    Remover.deleteDirectory(basePath);
                }
                catch
                {
                    // Do nothing (because other dlls can be in use)
                }
            }
        }
    }
}
