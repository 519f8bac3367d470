/*
 * Checks the DICOM object model and its helpers against a sample file and against data sets built
 * in memory. The patient, study, series and image views all read from the same list of data set
 * holders, so one file answers every property. Query criteria are data sets too: the tests check
 * how tags get added, merged, copied and turned into wildcard text. File name templates, transfer
 * syntax lookup and image format mapping are each checked as pure functions of their inputs.
 */
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using BELROREL.DICOM;
using BELROREL.DICOM.Dictionary;
using BELROREL.DICOMSDK.Common;
using BELROREL.DICOMSDK.ImageObjects;
using BELROREL.DICOMSDK.ImageObjects.Commons;
using Xunit;

namespace BELROREL.DICOMSDK.Tests
{
    public class ImageObjectsTests
    {
        [Fact]
        public void TheObjectModelReadsADataSet()
        {
            // The sample file opened here also feeds FileInfo on the last assertion of this test,
            // so the size read by the holder must match the file's size on disk.
            var file = new ImageFile(ExportTests.Single);
            // An ImageFile goes into a list of DicomDataSetHolder, and every collection below is
            // built from this one list.
            var holders = new List<DicomDataSetHolder> { file };
            var image = new ImagesCollection(holders).Single();

            // Each collection exposes one entry for the single file, which is why Single() works
            // for patient, study, series and image alike.
            Assert.Equal("Doe^Jane", new PatientCollection(holders).Single().PatientName);
            Assert.Equal("1970-02-15", image.PatientBirthDate);
            Assert.Equal("1.2.826.0.1.3680043.10.999.1", new StudyCollection(holders).Single().StudyInstanceUID);
            Assert.Equal("2026-12-01", image.StudyDate);
            Assert.Equal("08:30:15", image.StudyTime);
            Assert.Equal("7", new SeriesCollection(holders).Single().SeriesNumber);
            Assert.Equal("OT", image.Modality);
            Assert.Equal("1.2.826.0.1.3680043.10.999.1.3", image.SOPInstanceUID);
            // The series and the acquisition have dates and times of their own.
            Assert.Equal("2026-12-02", image.SeriesDate);
            Assert.Equal("09:15:00", image.SeriesTime);
            Assert.Equal("2026-12-03", image.AcquisitionDate);
            Assert.Equal("10:15:30", image.AcquisitionTime);
            // Absent elements read as "".
            Assert.Equal("", image.PatientAge);
            Assert.Equal("", image.WindowWidth);
            // LocalFileSize has to equal the byte length that FileInfo reports for the same path.
            Assert.Equal(file.LocalFileSize, new System.IO.FileInfo(ExportTests.Single).Length);
        }

        [Fact]
        public void DatesAndTimesOfTheObjectModel()
        {
            // One holder is reused, and each element is set just before the view that reads it is
            // built.
            var holder = new DicomDataSetHolder();
            holder.SetString(0x00080020, "2026-01-02");
            // The stored time has no seconds. The view pads it to the colon form, so "0745"
            // becomes "07:45:00".
            holder.SetString(0x00080030, "0745");
            var study = new Study(holder);
            // A date stored with dashes is not turned into the dashed output form. It reads as
            // empty instead.
            Assert.Equal("", study.StudyDate);
            Assert.Equal("07:45:00", study.StudyTime);

            // The fraction after the dot is dropped, so "101112.250" becomes "10:11:12".
            holder.SetString(0x00080031, "101112.250");
            Assert.Equal("10:11:12", new Series(holder).SeriesTime);
            // An element that is present but empty still reads as "".
            holder.SetString(0x00080032, "");
            Assert.Equal("", new Images(holder).AcquisitionTime);
        }

        [Fact]
        public void QueryCriteriaSetPropertyForms()
        {
            // Four overloads should each store an element: tag and value, tag alone, typed group
            // and element, and plain integers.
            var criteria = new QueryCriteria();
            Assert.True(criteria.SetProperty((TAGS)0x00100010, "Doe*"));
            Assert.True(criteria.SetProperty((TAGS)0x00100020));
            Assert.True(criteria.SetProperty((GROUPS)0x0008, (ELEMENTS)0x0060, "CT"));
            Assert.True(criteria.SetProperty(0x0020, 0x000D));

            Assert.Equal("Doe*", criteria.GetString(0x00100010));
            // A tag set without a value is present and holds "". That differs from an absent tag,
            // which gives null as seen below.
            Assert.Equal("", criteria.GetString(0x00100020));
            Assert.Equal("CT", criteria.GetString(0x00080060));
            Assert.Equal("", criteria.GetString(0x0020000D));

            // Tags that don't fit in 16 bits, and an item tag the data set refuses, create nothing.
            Assert.False(criteria.SetProperty(0x10008, 0x0060, "MR"));
            // A negative element number is refused in the same way.
            Assert.False(criteria.SetProperty(0x0008, -1));
            Assert.False(criteria.SetProperty((TAGS)unchecked((int)0xFFFEE000)));
            Assert.Equal("CT", criteria.GetString(0x00080060));
            Assert.Null(criteria.GetString(0xFFFE, 0xE000));
        }

        [Fact]
        public void QueryCriteriaGroupsAddAndProcessText()
        {
            var criteria = new QueryCriteria();
            criteria.SetKeyImageProperties();
            criteria.SetImageSizeProperties();
            criteria.SetStudyFlagProperties();
            var tags = new List<uint>();
            // The group goes into the upper 16 bits and the element into the lower. Group 0x0011
            // with element 0x3018 packs to 0x00113018.
            criteria.ForEach((DicomDataSetHolder.EnumDelegate)((group, element) => tags.Add((uint)group << 16 | element)));
            // The three group setters together should leave 31 elements, and both a private-group
            // tag and a group 0x0007 tag have to be among them.
            Assert.Equal(13 + 3 + 15, tags.Count);
            Assert.Contains(0x00113018u, tags);
            Assert.Contains(0x0007004Cu, tags);

            var other = new QueryCriteria();
            other.SetProperty(0x0010, 0x0010, "Roe");
            other.SetProperty(0x0011, 0x3000, "key");
            criteria.SetProperty(0x0010, 0x0010, "Doe");
            // Add copies the other criteria's values over matching tags, so "Doe" is replaced by
            // "Roe". The new private tag is added, and the source stays unchanged.
            criteria.Add(other);
            Assert.Equal("Roe", criteria.GetString(0x00100010));
            Assert.Equal("key", criteria.GetString(0x00113000));
            Assert.Equal("Roe", other.GetString(0x00100010));

            // The flags combine, so asking for both a leading and a trailing star wraps the text.
            Assert.Equal("*abc*", QueryCriteria.ProcessText("abc", QueryCriteriaTextType.PrefixStar | QueryCriteriaTextType.PostfixStar));
            Assert.Equal("abc*", QueryCriteria.ProcessText("abc", QueryCriteriaTextType.PostfixStar));
            Assert.Equal("abc", QueryCriteria.ProcessText("abc", QueryCriteriaTextType.None));
            // Null text yields "" even when a star is requested, so no lone wildcard is produced.
            Assert.Equal("", QueryCriteria.ProcessText(null, QueryCriteriaTextType.PrefixStar));
        }

        [Fact]
        public void QueryCriteriaCollectionCopyCloneAndDispose()
        {
            var first = new QueryCriteria();
            first.SetProperty(0x0010, 0x0020, "PID1");
            var collection = new QueryCriteriaCollection();
            collection.AddRange(new[] { first, new QueryCriteria() });

            // Copy is shallow. The new collection holds the same criteria objects, so identity and
            // IndexOf both match the original.
            var copy = collection.Copy();
            Assert.Same(first, copy[0]);
            Assert.Equal(1, copy.IndexOf(collection[1]));

            // Clone is deep. Each criteria object is duplicated, so a change to a clone leaves the
            // original untouched.
            var clones = QueryCriteriaCollection.Clone(collection);
            Assert.Equal(2, clones.Count);
            Assert.NotSame(first, clones[0]);
            clones[0].SetString(0x00100020, "PID2");
            Assert.Equal("PID1", first.GetString(0x00100020));

            // Dispose empties the collection, but clones made before it keep their own values.
            collection.Dispose();
            Assert.Empty(collection);
            Assert.Equal("PID2", clones[0].GetString(0x00100020));
        }

        [Fact]
        public void FileNamesFromTheDataSet()
        {
            // Each of the nine characters that file names forbid becomes '_'. Null gives "".
            Assert.Equal("a_b_c_d_e_f_g_h_i_j", ImageFileNameHelper.GetValidFileName("a\\b/c:d*e?f<g>h\"i|j"));
            Assert.Equal("", ImageFileNameHelper.GetValidFileName(null));

            var file = new ImageFile(ExportTests.Single);
            // Each bracketed group and element pair is replaced by that element's value from the
            // file, and the text outside the brackets is kept.
            Assert.Equal("Doe^Jane_7.dcm", ImageFileNameHelper.GetDICOMString(file, "[0010,0010]_[0020,0011].dcm"));
            // A tag the data set lacks, or text that isn't a tag, adds nothing.
            Assert.Equal("x__y", ImageFileNameHelper.GetDICOMString(file, "x_[0010,1010]_[name]y"));
            // An unclosed '[' ends the scan and the rest is kept as it is.
            Assert.Equal("PID12345-[0010", ImageFileNameHelper.GetDICOMString(file, "[0010,0020]-[0010"));
            // With no data set the template yields "", not the template text.
            Assert.Equal("", ImageFileNameHelper.GetDICOMString(null, "[0010,0010]"));
        }

        [Fact]
        public void TransferSyntaxesAndImageFormats()
        {
            // The lookup returns the shared static instances, which Assert.Same checks by
            // identity. A UID it doesn't know maps to the Unknown instance rather than null.
            Assert.Same(TransferSyntax.ExplicitLosslessJPEG70, TransferSyntax.GetSupportedTransferSyntax("1.2.840.10008.1.2.4.70"));
            Assert.Same(TransferSyntax.Unknown, TransferSyntax.GetSupportedTransferSyntax("1.2.3"));
            Assert.Equal("JPEG2000 Lossy", TransferSyntax.TransferSyntaxSupported.Last().ToString());

            // Parsing trims the input and ignores case. "tif" is accepted for Tiff, and null falls
            // back to Unknown.
            Assert.Equal(ImageFormats.Jpeg, ImageFormatsHelper.String2ImageFormats(" JPEG "));
            Assert.Equal(ImageFormats.Tiff, ImageFormatsHelper.String2ImageFormats("tif"));
            Assert.Equal(ImageFormats.Unknown, ImageFormatsHelper.String2ImageFormats(null));
            Assert.Equal(ImageFormat.Png, ImageFormatsHelper.ImageFormats2SystemImageFormat(ImageFormats.Png));
            // A format with no System.Drawing counterpart maps to null.
            Assert.Null(ImageFormatsHelper.ImageFormats2SystemImageFormat(ImageFormats.Xml));
        }
    }
}
