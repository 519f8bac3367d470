/*
 * Holds one DICOM file read from disk as a DicomFileHolder whose data set the methods edit in
 * place. It saves the file in a format chosen by the target extension. JPEG and BMP are produced
 * by DICOMToImage from the file on disk named by LocalFileName, and AVI and MP4 go through
 * ExportTools from that same file. Other extensions are written as DICOM from the data set in
 * memory. So edits made by Anonymous or DeletePrivateTags reach only DICOM output. CheckConforming
 * compares identifying values of two files on disk.
 */
using System;
using System.IO;
using BELROREL.DICOM;
using BELROREL.DICOM.Dictionary;
using BELROREL.DICOMSDK.Common;
using BELROREL.DICOMSDK.ImageObjects.Commons;
using System.Diagnostics;

namespace BELROREL.DICOMSDK.ImageObjects
{
    public class ImageFile : DicomFileHolder,IImage
    {
        /// <summary>
        /// Tags are packed as group &lt;&lt; 16 | element. For example, 0x0020000D is group 0x0020,
        /// element 0x000D.
        /// </summary>
        private const uint PatientIDTag = 0x00100020;
        private const uint StudyInstanceUIDTag = 0x0020000D;
        private const uint SeriesInstanceUIDTag = 0x0020000E;
        private const uint SOPInstanceUIDTag = 0x00080018;

        /// <summary>
        /// Errors from reading are traced, not thrown. A missing or unreadable file leaves
        /// LocalFileName null, and ExportToDicom tests for that.
        /// </summary>
        public ImageFile(string fileName)
        {
            try
            {
                if (!File.Exists(fileName))
                    return;
                if (ReadFile(fileName))
                    LocalFileName = fileName;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }
        

        /// <summary>
        /// Returns this object itself, so edits made through DataSetHolder change this file's data
        /// set.
        /// </summary>
        public DicomDataSetHolder DataSetHolder
        {
            get
            {
                return this;
            }
        }

        public string LocalFileName
        {
            get; private set;
        }

        private long _filesize = 0;
        /// <summary>
        /// The size is read from disk on first access and cached. A cached 0, from an empty or
        /// missing file, is looked up again on the next access.
        /// </summary>
        public long LocalFileSize
        {
            get
            {
                if (_filesize <= 0 && File.Exists(LocalFileName))
                {
                    var fi = new FileInfo(LocalFileName);
                    _filesize = fi.Length;
                }
                return _filesize;
            }
        }

        /// <summary>
        /// The extension is upper-cased but not trimmed. Names with an unknown extension or none at
        /// all are written as DICOM. Exceptions are traced and returned as false.
        /// </summary>
        public bool SaveToFile(string targetFilename)
        {
            try
            {
                var ext = Path.GetExtension(targetFilename);
                if (ext != null)
                    switch (ext.ToUpper())
                    {
                        case ".JPG":
                            // Converts the file on disk, not the data set in memory.
                            return DICOMToImage.ToJPEGFileEx(LocalFileName, targetFilename);
                        case ".BMP":
                            return DICOMToImage.ToBitmapFileEx(LocalFileName, targetFilename);
                        case ".DCM":
                        case ".EMI":
                            return WriteFile(targetFilename);
                        case ".AVI":
						case ".MP4":
							return SaveToMove(targetFilename);

						default:
                            return WriteFile(targetFilename);
                    }
                return WriteFile(targetFilename);

            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                return false;
            }
        }

        /// <summary>
        /// Converts the held data set to the syntax's UID first and returns false if that fails. A
        /// DICOM target then goes through the one-argument SaveToFile, which writes the converted
        /// data set.
        /// </summary>
        public bool SaveToFile(string targetFilename, TransferSyntax tfsyntax)
        {
            if (ConvertTo(tfsyntax.UID))
            {
                var ext = Path.GetExtension(targetFilename);
                if (ext != null)
                    switch (ext.ToUpper())
                    {
                        case ".JPG":
                            return DICOMToImage.ToJPEGFileEx(LocalFileName, targetFilename);
                        case ".BMP":
                            return DICOMToImage.ToBitmapFileEx(LocalFileName, targetFilename);
                        case ".DCM":
                        case ".EMI":
                            return SaveToFile(targetFilename);
                        case ".AVI":
						case ".MP4":
							return SaveToMove(targetFilename);

						default:
                            return SaveToFile(targetFilename);
                    }

            }
            return false;

        }

        

        private bool SaveToMove(string targetFilename)
        {
            // Uses one frame per second and -1 size bounds, and always works from the file on
            // disk.
            return ExportTools.ExportToMove(LocalFileName, targetFilename, 1, -1, -1);
        }

        public void Anonymous()
        {

            var dataSetHolder = this.DataSetHolder;
            // GenerateUID sets study and series UIDs from the data set and a new instance UID. The
            // study UID read below is the one it set.
            GenerateUID(dataSetHolder);
            dataSetHolder.SetString(0x0010, 0x0010, "Anonymous");
            // Keeps the part of the study UID after its last dot: "1.2.840.12345" gives "12345",
            // and with no dot the whole string is kept. An empty result falls back to the current
            // tick count. Cut to 16 characters, this value becomes the accession number
            // (0008,0050).
            var uid = dataSetHolder.GetString(0x0020, 0x000D);
            uid = uid.Substring(uid.LastIndexOf(".", StringComparison.Ordinal) + 1, uid.Length - uid.LastIndexOf(".", StringComparison.Ordinal) - 1);
            if (uid.Length <= 0)
                uid = DateTime.Now.Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (uid.Length > 64)
                uid = uid.Substring(0, 64);

            string encryptedValue;
            // The patient ID is replaced by its CryptHelper-encrypted form, passed through
            // CryptHelper.CutData with 32.
            CryptHelper.EncryptData(dataSetHolder.GetString(0x0010, 0x0020), out encryptedValue);
            dataSetHolder.SetString(0x0010, 0x0020, CryptHelper.CutData(encryptedValue, 32));
            // Study, series and instance UIDs are generated afresh here, overwriting what
            // GenerateUID set above. Other patient IDs (0010,1000) are then emptied.
            dataSetHolder.SetString(0x0020, 0x000D, DicomDataSetHolderHelper.GenerateUID(QueryLevels.Study));
            dataSetHolder.SetString(0x0020, 0x000E, DicomDataSetHolderHelper.GenerateUID(QueryLevels.Series));
            dataSetHolder.SetString(0x0008, 0x0018, DicomDataSetHolderHelper.GenerateUID(QueryLevels.Image));
            dataSetHolder.SetString(0x0010, 0x1000, "");
			if (uid.Length > 16)
				uid = uid.Substring(0, 16);
            dataSetHolder.SetString(0x0008, 0x0050, uid);


        }

        /// <summary>
        /// Private elements are those with an odd group number, found by testing the low bit: group
        /// 0x0009 is removed and 0x0008 is kept. Tags are collected into a separate holder and
        /// deleted in a second pass, so the data set is not changed while ForEach walks it.
        /// </summary>
        public void DeletePrivateTags()
        {
            var deleteElementsDateSet = new DicomDataSetHolder();
            DicomDataSetHolder.EnumDelegate enumPrivateTags = delegate(ushort group, ushort element)
            {
                if ((group & 0x1) == 1)
                {
                    deleteElementsDateSet.Add(group, element);
                }
            };
            DataSetHolder.ForEach(enumPrivateTags);
            DicomDataSetHolder.EnumDelegate deletePrivateTags = delegate(ushort group, ushort element)
            {
                DataSetHolder.Delete(group, element);
            };
            deleteElementsDateSet.ForEach(deletePrivateTags);
        }

        private void GenerateUID(DicomDataSetHolder dataSetHolder)
        {
            if (dataSetHolder == null)
                return;
            dataSetHolder.SetString(StudyInstanceUIDTag, DicomDataSetHolderHelper.GetUID(dataSetHolder, QueryLevels.Study));
            dataSetHolder.SetString(SeriesInstanceUIDTag, DicomDataSetHolderHelper.GetUID(dataSetHolder, QueryLevels.Series));
            dataSetHolder.SetString(SOPInstanceUIDTag, DicomDataSetHolderHelper.GenerateUID(QueryLevels.Image));

        }

        /// <summary>
        /// Reads both files without pixel data. Returns true only when patient ID and study, series
        /// and SOP instance UIDs match as strings, and false if either file cannot be read.
        /// </summary>
        public static bool CheckConforming(string fileName1, string fileName2)
        {
            var file1 = new DicomFileHolder();
            if (!file1.ReadFileNoImage(fileName1))
                return false;
            var file2 = new DicomFileHolder();
            if (!file2.ReadFileNoImage(fileName2))
                return false;
            if (file1.GetString(PatientIDTag) == file2.GetString(PatientIDTag) &&
                file1.GetString(StudyInstanceUIDTag) == file2.GetString(StudyInstanceUIDTag) &&
                file1.GetString(SeriesInstanceUIDTag) == file2.GetString(SeriesInstanceUIDTag) &&
                file1.GetString(SOPInstanceUIDTag) == file2.GetString(SOPInstanceUIDTag))
                return true;
            return false;
        }
    }
}
