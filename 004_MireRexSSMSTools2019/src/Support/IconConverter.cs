using System;
using System.Drawing;
using System.Windows.Forms;
using stdole;

namespace MireRex.SSMSTools2019.Support {
    /// <summary>
    /// Inherits AxHost only to reach its protected static picture conversion; the private
    /// constructor keeps it from being created.
    /// </summary>
    public class IconConverter : AxHost {
        private IconConverter() : base(string.Empty) {

        }

        public static IPictureDisp GetIPictureDispFromImage(Image image) {
            IPictureDisp pictureDisp = null;

            //GetIPictureDispFromPicture is a protected method of AxHost, that's 
            //why we are inheriting from that class and making this trick.
            pictureDisp = (IPictureDisp)GetIPictureDispFromPicture(image);

            return pictureDisp;
        }

        public static Image ResizeImage(Image Image, float Width, float Height) {
            Bitmap newImage = null;
            SolidBrush transparentBrush = null;
            Graphics graph = null;
            float scale = 0;
            int scaleWidth = 0;
            int scaleHeight = 0;

            try {
                //To keep the aspect ratio
                //Looks up the resize scale value of width and height, and chooses the smaller 
                //value to keep the aspect ratio of the image after resized
                scale = Math.Min(Width / Image.Width, Height / Image.Height);

                newImage = new Bitmap(Convert.ToInt32(Width), Convert.ToInt32(Height));
                graph = Graphics.FromImage(newImage);

                // uses the scale value to calculate the size of resized image
                scaleWidth = Convert.ToInt32(Image.Width * scale);
                scaleHeight = Convert.ToInt32(Image.Height * scale);

                //clears canvas of drawing area and make it transparent 
                transparentBrush = new SolidBrush(Color.Transparent);
                graph.FillRectangle(transparentBrush, new RectangleF(0, 0, Width, Height));

                //to center the resized image on the drawing area
                graph.DrawImage(Image, Convert.ToInt32((Width - scaleWidth) / 2), Convert.ToInt32((Height - scaleHeight) / 2), scaleWidth, scaleHeight);
            } catch (Exception e) {
                // On any failure the unresized copy of the source image is returned, so the result
                // size is not guaranteed.
                newImage = new Bitmap(Image);
            }
            return newImage;
        }
    }
}
