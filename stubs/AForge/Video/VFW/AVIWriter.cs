// Stand-in for AForge.NET's AForge.Video.VFW.AVIWriter (stubs/): Video for Windows is not here,
// so this writes a plain uncompressed 24-bit AVI that common players read. The codec name is
// kept only as a label.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace AForge.Video.VFW
{
    /// <summary>
    /// Frames are held in memory until Close writes the whole file, always at 25 frames per second.
    /// AForge's writer streams each added frame to the file and lets FrameRate be set.
    /// </summary>
    public class AVIWriter
    {
        private const int FrameRate = 25;
        private readonly string codec;
        private string fileName;
        private int width, height;
        private readonly List<byte[]> frames = new List<byte[]>();

        public AVIWriter(string codec)
        {
            this.codec = codec;
        }

        public void Open(string fileName, int width, int height)
        {
            this.fileName = fileName;
            this.width = width;
            this.height = height;
            frames.Clear();
        }

        /// <summary>Adds a frame, scaled to the open size, as bottom-up 24-bit rows.</summary>
        public void AddFrame(Bitmap frameImage)
        {
            // Frames of any size are scaled to the open size here, whereas AForge's AddFrame
            // throws when the bitmap's size differs from the video's.
            if (fileName == null) throw new InvalidOperationException("The writer is not open.");
            using (var frame = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(frame))
                {
                    g.DrawImage(frameImage, 0, 0, width, height);
                }
                var data = frame.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                int rowSize = (width * 3 + 3) & ~3;
                var bytes = new byte[rowSize * height];
                for (int y = 0; y < height; y++)
                    Marshal.Copy(data.Scan0 + y * data.Stride, bytes, (height - 1 - y) * rowSize, width * 3);
                frame.UnlockBits(data);
                frames.Add(bytes);
            }
        }

        public void Close()
        {
            if (fileName == null) return;
            int frameSize = frames.Count > 0 ? frames[0].Length : ((width * 3 + 3) & ~3) * height;
            using (var w = new BinaryWriter(File.Create(fileName)))
            {
                Action<string> fourcc = s => w.Write(Encoding.ASCII.GetBytes(s));
                int strl = 4 + (8 + 56) + (8 + 40);
                int hdrl = 4 + (8 + 56) + (8 + strl);
                int movi = 4 + frames.Count * (8 + frameSize);
                int idx1 = frames.Count * 16;
                fourcc("RIFF"); w.Write(4 + (8 + hdrl) + (8 + movi) + (8 + idx1)); fourcc("AVI ");
                fourcc("LIST"); w.Write(hdrl); fourcc("hdrl");
                fourcc("avih"); w.Write(56);
                w.Write(1000000 / FrameRate); w.Write(frameSize * FrameRate); w.Write(0); w.Write(0x10); // AVIF_HASINDEX
                w.Write(frames.Count); w.Write(0); w.Write(1); w.Write(frameSize);
                w.Write(width); w.Write(height); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
                fourcc("LIST"); w.Write(strl); fourcc("strl");
                fourcc("strh"); w.Write(56);
                fourcc("vids"); fourcc("DIB "); w.Write(0); w.Write((short)0); w.Write((short)0); w.Write(0);
                w.Write(1); w.Write(FrameRate); w.Write(0); w.Write(frames.Count); w.Write(frameSize); w.Write(-1); w.Write(0);
                w.Write((short)0); w.Write((short)0); w.Write((short)width); w.Write((short)height);
                fourcc("strf"); w.Write(40);
                w.Write(40); w.Write(width); w.Write(height); w.Write((short)1); w.Write((short)24); w.Write(0);
                w.Write(frameSize); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
                fourcc("LIST"); w.Write(movi); fourcc("movi");
                foreach (byte[] frame in frames)
                {
                    fourcc("00db"); w.Write(frame.Length); w.Write(frame);
                }
                fourcc("idx1"); w.Write(idx1);
                for (int i = 0; i < frames.Count; i++)
                {
                    fourcc("00db"); w.Write(0x10); w.Write(4 + i * (8 + frameSize)); w.Write(frameSize); // AVIIF_KEYFRAME
                }
            }
            fileName = null;
            frames.Clear();
        }
    }
}
