using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Fernwartung_Client.filetransfer
{
    public class PathInformation
    {
        /// <summary>
        /// The path of a special folder, and its shell icon where nativeIcons is set.
        /// </summary>
        public static void getInfo(Environment.SpecialFolder folder, bool nativeIcons, out string path, out byte[] icon)
        {
            path = Environment.GetFolderPath(folder);
            icon = nativeIcons ? getDirectoryIcon(path, true) : null;
        }

        /// <summary>
        /// The Windows shell's icon of a folder or drive as PNG bytes, large or small; null where
        /// the shell has none.
        /// </summary>
        public static byte[] getDirectoryIcon(string path, bool largeIcon)
        {
            var info = new SHFILEINFO();
            uint flags = SHGFI_ICON | (largeIcon ? SHGFI_LARGEICON : SHGFI_SMALLICON);
            if (SHGetFileInfo(path, 0, ref info, (uint)Marshal.SizeOf(info), flags) == IntPtr.Zero || info.hIcon == IntPtr.Zero)
            {
                return null;
            }
            try
            {
                using (var bitmap = Icon.FromHandle(info.hIcon).ToBitmap())
                using (var stream = new MemoryStream())
                {
                    bitmap.Save(stream, ImageFormat.Png);
                    return stream.ToArray();
                }
            }
            finally
            {
                DestroyIcon(info.hIcon);
            }
        }

        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_LARGEICON = 0x0;
        private const uint SHGFI_SMALLICON = 0x1;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);
    }
}
