/*
 * Opens a "wmv3" AVI writer on test.avi at 320x240 and writes a single blank frame of that size.
 */
using System.Drawing;
using AForge.Video.VFW;
using System.Drawing.Imaging;

namespace QRClipboard.Domain
{
    public class VideoRecorder
    {
        public void test()
        {

            AVIWriter writer = new AVIWriter("wmv3");
            // The finally block closes the writer even when Open or AddFrame throws.
            try
            {
        writer.Open("test.avi", 320, 240);
         
        // create frame image
        using (Bitmap image = new Bitmap(320, 240))
 
        // write image/frame
            writer.AddFrame(image); // image
            }
            finally
            {
        // close writer
        writer.Close();
            }
    }
    }
}
