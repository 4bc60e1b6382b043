/*
 * Turns a System.Drawing Icon into a WPF ImageSource by way of a GDI bitmap handle, which it frees
 * through the imported gdi32 DeleteObject. On any failure, including a null icon, it shows the
 * message in a box and returns null.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows;

namespace MireRex.SSMSTools2019.UI.Support
{
    static class IconConverter
    {
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);

        //--------------------------------------------------------------------------------------------------------------------
        internal static ImageSource ConvertToImageSorce(Icon Value)
        {
            IntPtr  hBitmap = IntPtr.Zero;
            ImageSource source = null;

            try
            {
                hBitmap = Value.ToBitmap().GetHbitmap();
                source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            catch(Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
            finally
            {
                // GetHbitmap allocates a GDI object that the garbage collector does not track, so
                // it is deleted here whether or not the conversion worked. The handle is still
                // zero if ToBitmap or GetHbitmap threw first.
                if (hBitmap != IntPtr.Zero)
                {
                    DeleteObject(hBitmap);
                }
            }

            return source;
        }
    }
}
