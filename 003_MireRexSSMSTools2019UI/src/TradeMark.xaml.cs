/*
 * Code-behind for a user control that shows an image decoded from Base64 bytes embedded in the
 * source. The constructor first builds the visual tree from XAML, then LoadImage decodes the bytes
 * into a BitmapImage and assigns it to the imgLogo element. Any failure along that path propagates
 * out of the constructor, so creating the control throws.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace MireRex.SSMSTools2019.UI
{
    public partial class TradeMark 
        : UserControl
    {
        public TradeMark()
        {
            // Must run first: imgLogo is created by InitializeComponent, so calling LoadImage
            // earlier would leave it null, and the assignment at the end of LoadImage would throw
            // NullReferenceException.
            InitializeComponent();
            LoadImage();
        }

        //---------------------------------------------------------------------------------------------------------
        private void LoadImage()
        {
            BitmapImage bitmap = null;

            try
            {
                bitmap = new BitmapImage();
                // A BitmapImage only takes its properties between BeginInit and EndInit. EndInit
                // is where the stream is read, and it throws if the bytes are not an image format
                // WPF can decode.
                bitmap.BeginInit();
                // Convert.FromBase64String throws FormatException if the text is not valid Base64.
                // The MemoryStream is not closed here, so it stays available to the bitmap after
                // EndInit.
                bitmap.StreamSource = new MemoryStream(Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAACAAAAAUCAYAAADskT9PAAAAGXRFWHRTb2Z0d2FyZQBBZG9iZSBJbWFnZVJlYWR5ccllPAAAAyJpVFh0WE1MOmNvbS5hZG9iZS54bXAAAAAAADw/eHBhY2tldCBiZWdpbj0i77u/IiBpZD0iVzVNME1wQ2VoaUh6cmVTek5UY3prYzlkIj8+IDx4OnhtcG1ldGEgeG1sbnM6eD0iYWRvYmU6bnM6bWV0YS8iIHg6eG1wdGs9IkFkb2JlIFhNUCBDb3JlIDUuMy1jMDExIDY2LjE0NTY2MSwgMjAxMi8wMi8wNi0xNDo1NjoyNyAgICAgICAgIj4gPHJkZjpSREYgeG1sbnM6cmRmPSJodHRwOi8vd3d3LnczLm9yZy8xOTk5LzAyLzIyLXJkZi1zeW50YXgtbnMjIj4gPHJkZjpEZXNjcmlwdGlvbiByZGY6YWJvdXQ9IiIgeG1sbnM6eG1wPSJodHRwOi8vbnMuYWRvYmUuY29tL3hhcC8xLjAvIiB4bWxuczp4bXBNTT0iaHR0cDovL25zLmFkb2JlLmNvbS94YXAvMS4wL21tLyIgeG1sbnM6c3RSZWY9Imh0dHA6Ly9ucy5hZG9iZS5jb20veGFwLzEuMC9zVHlwZS9SZXNvdXJjZVJlZiMiIHhtcDpDcmVhdG9yVG9vbD0iQWRvYmUgUGhvdG9zaG9wIENTNiAoV2luZG93cykiIHhtcE1NOkluc3RhbmNlSUQ9InhtcC5paWQ6NUYwOTY5MTVEQkU2MTFFOEEzREFERDg2MEJFMThEQzUiIHhtcE1NOkRvY3VtZW50SUQ9InhtcC5kaWQ6NUYwOTY5MTZEQkU2MTFFOEEzREFERDg2MEJFMThEQzUiPiA8eG1wTU06RGVyaXZlZEZyb20gc3RSZWY6aW5zdGFuY2VJRD0ieG1wLmlpZDo1RjA5NjkxM0RCRTYxMUU4QTNEQUREODYwQkUxOERDNSIgc3RSZWY6ZG9jdW1lbnRJRD0ieG1wLmRpZDo1RjA5NjkxNERCRTYxMUU4QTNEQUREODYwQkUxOERDNSIvPiA8L3JkZjpEZXNjcmlwdGlvbj4gPC9yZGY6UkRGPiA8L3g6eG1wbWV0YT4gPD94cGFja2V0IGVuZD0iciI/PnmF4RgAAAYsSURBVHjaxFZZTFRXGD6zMCvDMOCwL2IAqRJBBVrBANViY2JqCIVoaiTRB7Vt2toHgjwYjX02NnGBxKRJY7SgHWxNIRKogpEQirRABQVcUAYGWoYZZl9Pv3+4Qwjapz70Jl/uud+d82/n+/87Is45+z8v6Vs4JaAGVIAP8AABQCa8I84FLAHBVXaihPe0dgJeQALIhb3EOYT7yiU5c+bM6udIIGd6evqz27dvf65SqbbHxsaSw+SZmZlPrl279qVEItmZmJhoB+cWjNOeeKDswZUr9W2trYfS8/JS1CqVCFz2uMHw6S/Xrx/VpaVlamNiTOBsQnDLFx2BABWwfXh4+E5DQwPftWsXj4+P52fPnh3v7u5+dOrUKZ6bm8ujoqJ4XV3d1Njo6Hf4/Umg7pHB8MOx99+f08DcVuB0Sgq/19Q0UF9b+zwJz3uABpmM/24wtOP3RYA67FckaIDKlmk0Gk+3trYe9Hq9rKuri+3bt+8PtVqtRwDJKSkpbHZ2lhUVFY0sLS1lDT1+rCivqLD6rl6V3uvqUpccPrykPXToxW9VVXmxNht7DYPlly+/cq1fb26vqsovc7lC57H/4cNbqcXFp7GcAPxhDajgtBylP4gsmVgsZpWVlSMZGRmPhoaGPoJDlpSUxOrr63uVSmXPwMBAjd3n2zD7+rVWjEBzYGBPSclUdkXFj5V37zrbiot3xIErHB+XbDxxovfD9vbgy/LybXQmM7W1HydMTHRHYIlHq1gIQGO1WivgkDJk+fn5Lqx/dTqdqsXFRf3mzZtZYWGhA85b8ds/A4EAy9m0iWVlZTky9XpnNinVbCaxDkbu2GEoKClxbcTD/IULyW6bTZJWVtaRB64AXNbkJFvs6anAMpociwUd6OVyeXZcXByD8JhUKn0Fetzj8cSRc4JWq6WS9QNmCJNl5eSweL2eJSCYTMpAJKKO+AsY0O3d+yIXi3eoZXp79bg9lVRXP6MWiQEUN2/S64SVNkQA0TKZjNqI0fn7/f45WoLT6nQ6RhmjGrPknI4LAUjjtFpmwkZxICDSkY3lZCgIc0Rq6jy4TWTPaTRqqW1FGzaY0E65EdSvdjvFol0JQCQSwZdsZSZAA7aQQHDRczAYJI562Iu1KCIiQhwJnbijopgU7ygrC8wsx8E8Eo3GFR4QPrebbPhEGo0jzDG5nAszgoU1EPD5fEEhGDoC6nEnKuEJtQo4OKV5EMSzBM+hzVLihUnKlwMILUUSSZAL5ZBER9PQcgekUt/KzPX7mTDcVgKAqH2rJxQZc6D0i1T+5T1+qp4YAXjQmjTZKCiF3G5XhNbO0HYSYgSylosED8GMDNKFSxIMhn0xp1jsC0/E8BGY3W73PAxnWywWBvFFou/J2AsqP1UBGtBBoEr81jQ2Nma02myxFJw0PZ1xk4nFymRTWYwtYE+622SK1pBzhYKJ8/MnKZYli0WjEGayrbT0Feb8/OpvgRmGe1GFnSTC0dFRGjxqhULR73K5jkRGRsoXFhbS1q1bl4xRPAJhnsRZbInR6ZT86VNutlrtsWr1AFUIMzbD2d+fHsr0wAGjVqkkXjcxNJSeRyVSq5myuroHy79Xj2IFMi1Dzz9DVvzSpUvOubm5L8CX4P4T7nxwcDCASfgVlukATVA5oAWiAEiBS4HMac7PGSUSjlPmC9PT34Lb9pLzr7/PyfFDA9x87twkgi8ln6EpvOpbEO9wOI6jCo7Ozk7e2NjYAW4LAquy2+0j+Bjxvr6+h+AyBOdsDeR+zvOe1NRM4TPJrY2NXeA+IBstTU2dw+DchYUuZzB4HFxceN9qA5RBAs76CO59zc3N3GAwXKaMoY/d0MUtVIH39PTcgCCj1zgX+bzelIHq6gfPYdLR0nIVwbwHPqnj4sXGDnJz9Oigg/Nj4BIFX28EwIRSxgNb4bC+qanp57a2tlKhzOtRnVp8mG7iQ7UblRGH97ncbtn98+cPPq6pafFYLPvBpdCeOzdu7G0uKLjvaW39JsD5u5Sg4IP9WwBMON8ooczR8/PzqULEKoGTQytJCEAW3uP1eFQWkymJZgSgDGkKjqafPMkRMlYIehGv9Sf6D3/JwpMvPE+Ca96/jXvj+keAAQDNs/D1DRalHwAAAABJRU5ErkJggg=="));
                bitmap.EndInit();
                // Assigning the source is what makes the image appear. If any earlier step threw,
                // this line is skipped and the catch passes the exception on.
                this.imgLogo.Source = bitmap;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
