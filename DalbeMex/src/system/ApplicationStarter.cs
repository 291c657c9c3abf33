/*
 * Opens Explorer with a given file selected, or opens a file with the program the shell associates
 * with it.
 */
using System.Diagnostics;

namespace DalbeMex.system
{
    public class ApplicationStarter
    {
        public static void openFolderWithSelectedFile(string filepath)
        {
            string argument = string.Format("/e, /select, \"{0}\"", filepath);
            Process.Start(new ProcessStartInfo { FileName = "explorer", Arguments = argument });
        }

        public static void openFileWithSystemApp(string filepath) {

            Process.Start(filepath);
        }
    }
}
