// Stand-in for the RDWePlus4.Tools.AviFile AVI writer: writes an uncompressed 24-bit AVI
// (RIFF "AVI ", hdrl with avih and one strl of strh/strf, movi with a "00db" chunk a frame, idx1).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace RDWePlus4.Tools.AviFile
{
    public class AviManager
    {
        private readonly BinaryWriter _writer;
        private VideoStream _stream;

        /// <summary>open false creates the file; this stand-in only creates.</summary>
        public AviManager(string fileName, bool open)
        {
            _writer = new BinaryWriter(new FileStream(fileName, open ? FileMode.Open : FileMode.Create));
        }

        /// <summary>Frames are written uncompressed whatever isCompressed says.</summary>
        public VideoStream AddVideoStream(bool isCompressed, double frameRate, Bitmap firstFrame)
        {
            _stream = new VideoStream(_writer, frameRate, firstFrame.Width, firstFrame.Height);
            _stream.AddFrame(firstFrame);
            return _stream;
        }

        public void Close()
        {
            if (_stream != null)
                _stream.Finish();
            _writer.Close();
        }
    }

    public class VideoStream
    {
        // Offsets of the sizes and counts patched when the file is finished.
        private const int RiffSizeAt = 4, TotalFramesAt = 48, StreamLengthAt = 140, MoviSizeAt = 216;
        private const int MoviListAt = 220;

        private readonly BinaryWriter _writer;
        private readonly int _width, _height, _rowSize;
        private readonly List<int> _offsets = new List<int>();

        internal VideoStream(BinaryWriter writer, double frameRate, int width, int height)
        {
            _writer = writer;
            _width = width;
            _height = height;
            _rowSize = (width * 3 + 3) / 4 * 4;
            var frameSize = _rowSize * height;
            var rate = (int)Math.Round(frameRate * 1000);

            Chunk("RIFF", 0); Fourcc("AVI ");
            Chunk("LIST", 4 + 64 + 12 + 64 + 48); Fourcc("hdrl");
            Chunk("avih", 56);
            Int((int)Math.Round(1000000 / frameRate)); Int((int)((long)frameSize * rate / 1000)); Int(0); Int(0x10);
            Int(0); Int(0); Int(1); Int(frameSize); Int(width); Int(height); Int(0); Int(0); Int(0); Int(0);
            Chunk("LIST", 4 + 64 + 48); Fourcc("strl");
            Chunk("strh", 56);
            Fourcc("vids"); Fourcc("DIB "); Int(0); Int(0); Int(0); Int(1000); Int(rate); Int(0); Int(0);
            Int(frameSize); Int(-1); Int(0); Int(0); Int((height << 16) | width);
            Chunk("strf", 40);
            Int(40); Int(width); Int(height); _writer.Write((short)1); _writer.Write((short)24);
            Int(0); Int(frameSize); Int(0); Int(0); Int(0); Int(0);
            Chunk("LIST", 0); Fourcc("movi");
        }

        public void AddFrame(Bitmap frame)
        {
            var rect = new Rectangle(0, 0, _width, _height);
            var data = frame.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            var row = new byte[_rowSize];
            _offsets.Add((int)_writer.BaseStream.Position - MoviListAt);
            Chunk("00db", _rowSize * _height);
            // A DIB stores its rows bottom-up.
            for (var y = _height - 1; y >= 0; y--)
            {
                Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, _width * 3);
                _writer.Write(row);
            }
            frame.UnlockBits(data);
        }

        internal void Finish()
        {
            var moviEnd = (int)_writer.BaseStream.Position;
            Chunk("idx1", _offsets.Count * 16);
            foreach (var offset in _offsets)
            {
                Fourcc("00db"); Int(0x10); Int(offset); Int(_rowSize * _height);
            }
            var end = (int)_writer.BaseStream.Position;
            Patch(RiffSizeAt, end - 8);
            Patch(TotalFramesAt, _offsets.Count);
            Patch(StreamLengthAt, _offsets.Count);
            Patch(MoviSizeAt, moviEnd - MoviListAt);
        }

        private void Patch(int position, int value)
        {
            _writer.Seek(position, SeekOrigin.Begin);
            Int(value);
            _writer.Seek(0, SeekOrigin.End);
        }

        private void Chunk(string fourcc, int size)
        {
            Fourcc(fourcc);
            Int(size);
        }

        private void Fourcc(string fourcc)
        {
            _writer.Write(Encoding.ASCII.GetBytes(fourcc));
        }

        private void Int(int value)
        {
            _writer.Write(value);
        }
    }
}
