/*
 * Gets a file type's icon from the Windows shell through SHGetFileInfo, and copies GDI bitmaps
 * into WPF BitmapSources. GetFileIcon passes only the file name to the shell with the normal-file
 * attribute, copies the returned icon into a managed Icon and frees the shell's handle. loadBitmap
 * makes a GDI bitmap from a System.Drawing bitmap, copies it into WPF and frees the GDI handle.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace FControls
{
    /// <summary>
    /// The shell's icon for a file (by its extension, so the file need not exist) and its
    /// conversion to a WPF bitmap.
    /// </summary>
    public static class FileToIconConverter
    {
        public enum IconSize
        {
            small,
            large,
            extraLarge,
            jumbo
        }

        /// <summary>
        /// Laid out to match the Win32 SHFILEINFO structure, with its two fixed-size string buffers
        /// inlined, so Marshal.SizeOf of it can be passed as cbFileInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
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

        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_LARGEICON = 0x0;
        private const uint SHGFI_SMALLICON = 0x1;
        /// <summary>
        /// With this flag the shell uses the attributes passed in (FILE_ATTRIBUTE_NORMAL) instead
        /// of reading them from a file on disk.
        /// </summary>
        private const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// The icon the shell shows for files like strFileName: the small icon for IconSize.small,
        /// the large one for the other sizes.
        /// </summary>
        public static Icon GetFileIcon(string strFileName, IconSize size)
        {
            SHFILEINFO shInfo = new SHFILEINFO();
            uint uFlags = SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | (size == IconSize.small ? SHGFI_SMALLICON : SHGFI_LARGEICON);
            // Only the name part of the path is passed, so the folders in strFileName play no part
            // in which icon comes back.
            SHGetFileInfo(Path.GetFileName(strFileName), FILE_ATTRIBUTE_NORMAL, ref shInfo, (uint)Marshal.SizeOf(shInfo), uFlags);
            // Icon.FromHandle does not own the handle, so a clone is taken before DestroyIcon
            // frees the shell's icon. Without the clone, the returned Icon would point at a
            // destroyed handle.
            Icon icon = (Icon)Icon.FromHandle(shInfo.hIcon).Clone();
            DestroyIcon(shInfo.hIcon);
            return icon;
        }

        public static BitmapSource loadBitmap(Bitmap bitmap)
        {
            // GetHbitmap creates a new GDI bitmap that the caller must free. The finally deletes
            // it once the pixels are copied into the BitmapSource, even if the copy throws.
            IntPtr hBitmap = bitmap.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }
    }
}
