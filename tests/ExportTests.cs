/*
 * Drives the export entry points end to end against two sample DICOM files and checks what they
 * write, byte by byte or pixel by pixel. Each test instance makes its own folder under the temp
 * path, named by a new Guid, and Dispose deletes it with its contents, so tests can reuse output
 * names without clashing. Images are read back with Bitmap, AVI, MP4 and DICOM headers as raw
 * bytes, and tag values through ImageFile. ErrorDescription is checked after refused calls to pin
 * the exact message.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using BELROREL.DICOM;
using BELROREL.DICOMSDK.ImageObjects;
using Xunit;

namespace BELROREL.DICOMSDK.Tests
{
    /// <summary>
    /// Exports of tests/Data/single.dcm (64x48, 8 bits: a gradient of 4 per column with a white
    /// square at 8..23) and multi.dcm (3 frames of 32x24).
    /// </summary>
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// This is the Data folder next to the test assembly, so the sample files must sit in the
        /// build output.
        /// </summary>
        internal static readonly string DataPath =
            Path.Combine(Path.GetDirectoryName(typeof(ExportTests).Assembly.Location), "Data");
        internal static readonly string Single = Path.Combine(DataPath, "single.dcm");
        private static readonly string Multi = Path.Combine(DataPath, "multi.dcm");

        private readonly string _output = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public ExportTests()
        {
            Directory.CreateDirectory(_output);
        }

        public void Dispose()
        {
            Directory.Delete(_output, true);
        }

        private string Out(string name)
        {
            return Path.Combine(_output, name);
        }

        [Fact]
        public void ExportToImageWritesTheDicomImageAsBmpAndJpeg()
        {
            Assert.True(ExportTools.ExportToImage(Single, Out("a.bmp"), -1, -1));
            Assert.True(ExportTools.ExportToImage(Single, Out("a.jpg"), -1, -1));
            foreach (var name in new[] { "a.bmp", "a.jpg" })
                using (var image = new Bitmap(Out(name)))
                {
                    Assert.Equal(new Size(64, 48), image.Size);
                    // The point lies inside the white square, so it is near 255; the range allows
                    // for JPEG loss.
                    Assert.InRange(image.GetPixel(16, 16).R, 245, 255);
                    // Column 40 of a gradient of 4 per column is 160, held to 150..170 for JPEG.
                    Assert.InRange(image.GetPixel(40, 40).R, 150, 170);
                    // Column 0 of the gradient is 0, and y 40 lies below the square.
                    Assert.InRange(image.GetPixel(0, 40).R, 0, 10);
                }
        }

        [Fact]
        public void ExportToImageFitsIntoASmallerSize()
        {
            // A 64x48 image fitted into 32x32 keeps its aspect: the wider side scales by 0.5,
            // giving 32x24.
            Assert.True(ExportTools.ExportToImage(Single, Out("small.jpg"), 32, 32));
            using (var image = new Bitmap(Out("small.jpg")))
                Assert.Equal(new Size(32, 24), image.Size);
        }

        [Fact]
        public void ExportToImageRefusesBadInputAndOutputNames()
        {
            // A missing input fails with the path quoted in brackets.
            Assert.False(ExportTools.ExportToImage(Out("missing.dcm"), Out("a.jpg"), -1, -1));
            Assert.Equal(string.Format("Input File Name [{0}] is not exist.", Out("missing.dcm")), ExportTools.ErrorDescription);

            // The output folder itself, rather than a file name in it, is refused.
            Assert.False(ExportTools.ExportToImage(Single, _output, -1, -1));
            Assert.StartsWith("Output Path [", ExportTools.ErrorDescription);

            // PNG is an image format, yet it is refused here, and before the file is created.
            Assert.False(ExportTools.ExportToImage(Single, Out("a.png"), -1, -1));
            Assert.Equal("Unknown Output Extension", ExportTools.ErrorDescription);
            Assert.False(File.Exists(Out("a.png")));
        }

        [Fact]
        public void ExportToMoveWritesAnAviWithAFramePerDicomFrame()
        {
            Assert.True(ExportTools.ExportToMove(Multi, Out("m.avi"), 1, -1, -1));
            var avi = File.ReadAllBytes(Out("m.avi"));
            Assert.Equal("RIFF", Encoding.ASCII.GetString(avi, 0, 4));
            Assert.Equal("AVI ", Encoding.ASCII.GetString(avi, 8, 4));
            Assert.Equal(1000000, BitConverter.ToInt32(avi, 32)); // microseconds a frame
            // Offsets follow the AVI main header: 32 is the first avih field (12 bytes of RIFF, 12
            // of LIST hdrl, 8 of the avih chunk header), 48 the total frame count, 64 and 68 width
            // and height.
            Assert.Equal(3, BitConverter.ToInt32(avi, 48));
            Assert.Equal(32, BitConverter.ToInt32(avi, 64));
            Assert.Equal(24, BitConverter.ToInt32(avi, 68));
        }

        [Fact]
        public void ExportToMoveWritesAnMp4()
        {
            // A relative name is taken from the current folder, not from the converter's.
            var current = Environment.CurrentDirectory;
            Environment.CurrentDirectory = _output;
            // finally restores the folder even when the assertion throws, since CurrentDirectory
            // is process-wide.
            try
            {
                Assert.True(ExportTools.ExportToMove(Multi, "m.mp4", 1, -1, -1));
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
            // Bytes 4..7 of an MP4 name its first box, ftyp.
            Assert.Equal("ftyp", Encoding.ASCII.GetString(File.ReadAllBytes(Out("m.mp4")), 4, 4));
        }

        [Fact]
        public void ExportToMoveOfASingleFrameAndItsRefusals()
        {
            Assert.True(ExportTools.ExportToMove(Single, Out("s.avi"), 2, -1, -1));
            var avi = File.ReadAllBytes(Out("s.avi"));
            // At 2 frames a second, a frame lasts 500000 microseconds.
            Assert.Equal(500000, BitConverter.ToInt32(avi, 32));
            Assert.Equal(1, BitConverter.ToInt32(avi, 48));
            Assert.Equal(64, BitConverter.ToInt32(avi, 64));

            // mov is refused with the same message as an unknown extension.
            Assert.False(ExportTools.ExportToMove(Multi, Out("m.mov"), 1, -1, -1));
            Assert.Equal("Unknown Output Extension", ExportTools.ErrorDescription);
            Assert.False(ExportTools.ExportToMove(Out("missing.dcm"), Out("m.avi"), 1, -1, -1));
            Assert.StartsWith("Input File Name [", ExportTools.ErrorDescription);
            // A file that can't be rendered gives no frames and no movie.
            File.WriteAllText(Out("text.dcm"), "not a DICOM file");
            Assert.False(ExportTools.ExportToMove(Out("text.dcm"), Out("t.avi"), 1, -1, -1));
            Assert.False(File.Exists(Out("t.avi")));
        }

        [Fact]
        public void ImageFileSavesByTheTargetExtension()
        {
            // One ImageFile is saved four times, each writer chosen by the target's extension.
            var file = new ImageFile(Single);
            Assert.True(file.SaveToFile(Out("f.jpg")));
            Assert.True(file.SaveToFile(Out("f.bmp")));
            Assert.True(file.SaveToFile(Out("f.avi")));
            Assert.True(file.SaveToFile(Out("f.dcm")));
            Assert.True(new Bitmap(Out("f.bmp")).Size == new Size(64, 48));
            Assert.Equal("RIFF", Encoding.ASCII.GetString(File.ReadAllBytes(Out("f.avi")), 0, 4));
            // (0010,0020) is Patient ID; the DICOM copy keeps it.
            Assert.Equal("PID12345", new ImageFile(Out("f.dcm")).GetString(0x00100020));
        }

        [Fact]
        public void ExportToDicomCopiesTheFileAndPassesTheConformanceCheck()
        {
            Assert.True(ExportTools.ExportToDicom(Single, Out("c.dcm"), "", false, false));
            var copy = new ImageFile(Out("c.dcm"));
            Assert.Equal("PID12345", copy.GetString(0x00100020));
            // With anonymous and private both false, the SOP Instance UID (0008,0018) is unchanged
            // and the private element (0009,1001) survives.
            Assert.Equal("1.2.826.0.1.3680043.10.999.1.3", copy.GetString(0x00080018));
            Assert.Equal("private value", copy.GetString(0x00091001));
            Assert.True(ImageFile.CheckConforming(Single, Out("c.dcm")));
        }

        [Fact]
        public void ExportToDicomWritesTheTransferSyntaxAskedFor()
        {
            // These are JPEG lossless, JPEG baseline and implicit VR little endian.
            foreach (var uid in new[] { "1.2.840.10008.1.2.4.70", "1.2.840.10008.1.2.4.50", "1.2.840.10008.1.2" })
            {
                Assert.True(ExportTools.ExportToDicom(Single, Out(uid + ".dcm"), uid, false, false));
                // The UID must appear in the first 300 bytes, where the file meta header carries
                // the transfer syntax.
                Assert.Contains(uid + "\0", Encoding.ASCII.GetString(File.ReadAllBytes(Out(uid + ".dcm")), 0, 300));
            }
            // The exported JPEG lossless file renders as the original did.
            Assert.True(ExportTools.ExportToImage(Out("1.2.840.10008.1.2.4.70.dcm"), Out("j.bmp"), -1, -1));
            // The export is lossless, so column 40 renders exactly 160 (40 times 4), while the
            // JPEG image export only met a range.
            using (var image = new Bitmap(Out("j.bmp")))
                Assert.Equal(160, image.GetPixel(40, 40).R);
            // A UID that isn't a transfer syntax: nothing is written and the check fails.
            Assert.False(ExportTools.ExportToDicom(Single, Out("bogus.dcm"), "1.2.3.bogus", false, false));
            Assert.False(File.Exists(Out("bogus.dcm")));
            // Nor does an older conforming file at the output name count as success.
            Assert.False(ExportTools.ExportToDicom(Single, Out("1.2.840.10008.1.2.dcm"), "1.2.3.bogus", false, false));
        }

        [Fact]
        public void ExportToDicomWritesJpeg2000ACodestreamAFrame()
        {
            // These are JPEG 2000 lossless only and JPEG 2000 that may be lossy.
            foreach (var uid in new[] { "1.2.840.10008.1.2.4.90", "1.2.840.10008.1.2.4.91" })
            {
                Assert.True(ExportTools.ExportToDicom(Multi, Out(uid + ".dcm"), uid, false, false));
                // Code page 28591 is ISO-8859-1, which maps each byte to one char, so byte
                // patterns can be searched as text.
                var text = Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(Out(uid + ".dcm")));
                Assert.Contains(uid + "\0", text.Substring(0, 300));
                // The pixel data: an empty offset table, then one J2K codestream a frame.
                var pixels = text.Substring(text.IndexOf("\xE0\x7F\x10\x00OB"));
                // The header is tag (7FE0,0010) in little endian with VR OB and undefined length
                // FFFFFFFF, then an item (FFFE,E000) of length 0, the empty offset table.
                Assert.StartsWith("\xE0\x7F\x10\x00OB\0\0\xFF\xFF\xFF\xFF\xFE\xFF\x00\xE0\0\0\0\0", pixels);
                // Each frame item has 4 length bytes, then the J2K markers SOC (FF4F) and SIZ
                // (FF51); Singleline lets "." match any byte.
                Assert.Equal(3, Regex.Matches(pixels, "\xFE\xFF\x00\xE0....\xFF\x4F\xFF\x51", RegexOptions.Singleline).Count);
            }
            // (0028,2110), Lossy Image Compression, is "01" only for the .91 export.
            Assert.Equal("01", new ImageFile(Out("1.2.840.10008.1.2.4.91.dcm")).GetString(0x00282110));
            Assert.Null(new ImageFile(Out("1.2.840.10008.1.2.4.90.dcm")).GetString(0x00282110));
        }

        [Fact]
        public void ExportToDicomAnonymisesAndDeletesPrivateTags()
        {
            Assert.True(ExportTools.ExportToDicom(Single, Out("anon.dcm"), "", true, true));
            // The conformance check fails once values have been changed.
            Assert.False(ImageFile.CheckConforming(Single, Out("anon.dcm")));
            var anon = new ImageFile(Out("anon.dcm"));
            Assert.Equal("Anonymous", anon.GetString(0x00100010));
            // DES-CBC of the UTF-16 "PID12345", hex, the middle 32 characters.
            Assert.Equal("DCA7A38D959AEE2DD6F3F78A1B4AD692", anon.GetString(0x00100020));
            // (0010,1000), Other Patient IDs, is kept as an empty element.
            Assert.Equal("", anon.GetString(0x00101000));
            // The Accession Number (0008,0050) is taken from the study UID's last part, as the
            // next test shows.
            Assert.Equal("1", anon.GetString(0x00080050));
            // The Study, Series and SOP Instance UIDs are replaced by new 2.25. UIDs.
            foreach (var tag in new uint[] { 0x0020000D, 0x0020000E, 0x00080018 })
            {
                Assert.StartsWith("2.25.", anon.GetString(tag));
                Assert.NotEqual(new ImageFile(Single).GetString(tag), anon.GetString(tag));
            }
            // The private creator (0009,0010) and its element are both gone.
            Assert.Null(anon.GetString(0x00090010));
            Assert.Null(anon.GetString(0x00091001));
            // Modality (0008,0060) reads OT after the export.
            Assert.Equal("OT", anon.GetString(0x00080060));
        }

        [Fact]
        public void AnonymousCutsTheStudyUidsLastPartTo16ForTheAccessionNumber()
        {
            var file = new ImageFile(Single);
            // The last part, 123456789012345678901, has 21 digits; its first 16 become the
            // Accession Number.
            file.SetString(0x0020000D, "1.2.3.123456789012345678901");
            // An empty Patient ID stays empty after anonymising.
            file.SetString(0x00100020, "");
            file.Anonymous();
            Assert.Equal("1234567890123456", file.GetString(0x00080050));
            Assert.NotEqual("1.2.3.123456789012345678901", file.GetString(0x0020000D));
            Assert.Equal("", file.GetString(0x00100020));
        }

        [Fact]
        public void DeletePrivateTagsRemovesOddGroupsOnly()
        {
            var file = new ImageFile(Single);
            // This adds a second odd group, 0029, beside 0009.
            file.SetString(0x00291010, "more private");
            file.DeletePrivateTags();
            var groups = new System.Collections.Generic.List<ushort>();
            // The cast picks the group-and-element overload of ForEach.
            file.ForEach((DicomDataSetHolder.EnumDelegate)((group, element) => groups.Add(group)));
            // No odd (private) group remains, while pixel data (7FE0) and the patient name stay.
            Assert.DoesNotContain(groups, group => group % 2 == 1);
            Assert.Contains((ushort)0x7FE0, groups);
            Assert.Equal("Doe^Jane", file.GetString(0x00100010));
        }

        [Fact]
        public void ExportToDicomRefusesAnUnreadableInput()
        {
            File.WriteAllText(Out("text.dcm"), "not a DICOM file");
            foreach (var input in new[] { Out("missing.dcm"), Out("text.dcm") })
            {
                // It is cleared first, so the message can only come from this call.
                ExportTools.ErrorDescription = "";
                Assert.False(ExportTools.ExportToDicom(input, Out("x.dcm"), "", false, false));
                Assert.Equal("Unknown Input File", ExportTools.ErrorDescription);
            }
            // An ImageFile built on an unreadable file leaves LocalFileName null.
            Assert.Null(new ImageFile(Out("text.dcm")).LocalFileName);
        }
    }
}
