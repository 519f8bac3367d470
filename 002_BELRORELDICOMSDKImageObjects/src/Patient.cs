/*
 * Gives a patient-level view of a data set. The constructor copies a holder's contents into this
 * object, and each property reads one element by tag. The GetString wrapper also serves the Study,
 * Series and Images subclasses and turns missing values into empty strings, so these properties
 * never return null. PatientCollection converts a list of holders into Patient objects one by one.
 */
using System;
using System.Collections.Generic;
using BELROREL.DICOM;
using BELROREL.DICOMSDK.Common;

namespace BELROREL.DICOMSDK.ImageObjects
{
    /// <summary>
    /// Root of the Patient, Study, Series and Images chain. All four share this object's copied
    /// data set and its GetString wrapper.
    /// </summary>
    public class Patient : DicomDataSetHolder
    {
        /// <summary>
        /// 患者姓名
        /// </summary>
        public string PatientName { get { return GetString(0x100010); } }
        /// <summary>
        /// 患者的编号,住院号
        /// </summary>
        public string PatientID { get { return GetString(0x100020); } }
        /// <summary>
        /// 出生日期
        /// </summary>
        public string PatientBirthDate { get { var temp = DateTimeConverter.ToDate(GetString(0x100030)); if (temp == DateTime.MinValue) { return ""; } return temp.ToString("yyyy-MM-dd"); } }
        /// <summary>
        /// 年龄
        /// </summary>
        public string PatientAge { get { return GetString(0x101010); } }
        /// <summary>
        /// 性别
        /// </summary>
        public string PatientSex { get { return GetString(0x100040); } }
        /// <summary>
        /// 医生检查序号
        /// </summary>
        public string OtherPatientIDs { get { return GetString(0x101000); } }
        /// <summary>
        /// 按病人检索所有的研究
        /// </summary>
        public string NumberofPatientRelatedStudies { get { return GetString(0x201200); } }
        /// <summary>
        /// 按病人检索所有的系列
        /// </summary>
        public string NumberofPatientRelatedSeries { get { return GetString(0x201202); } }
        /// <summary>
        /// 按病人检索所有的影像记录
        /// </summary>
        public string NumberofPatientRelatedInstances { get { return GetString(0x201204); } }

        /// <summary>
        /// Hides the base lookup rather than overriding it. Unqualified GetString calls in this
        /// class and its subclasses bind here, but code holding a DicomDataSetHolder reference
        /// still calls the base version and can receive null. Both null and empty base results come
        /// back as "".
        /// </summary>
        public string GetString(uint ge)
        {
            var temp = base.GetString(ge);
            if (string.IsNullOrEmpty(temp))
            {
                return "";
            }
            return temp;
        }

        #region 构造函数

        /// <summary>
        /// Runs the parameterless base constructor, then CopyFrom fills this object from the given
        /// holder. Study, Series and Images all reach this constructor through base(...), so this
        /// is where their data is loaded.
        /// </summary>
        public Patient(DicomDataSetHolder dicomDataSetHolder)
        {
            base.CopyFrom(dicomDataSetHolder);
        }

        #endregion
    }

    public class PatientCollection : List<Patient>
    {
        #region PatientCollection
        /// <summary>
        /// Adds the given patients in order, without de-duplication.
        /// </summary>
        public PatientCollection(IEnumerable<Patient> studies)
        {
            AddRange(studies);
        }

        /// <summary>
        /// Creates one Patient per holder in list order. Duplicates are kept, and a null list
        /// throws.
        /// </summary>
        public PatientCollection(List<DicomDataSetHolder> dicomDataSetHolders)
        {
            foreach (DicomDataSetHolder holder in dicomDataSetHolders)
            {
                var temp = new Patient(holder);
                Add(temp);
            }
        }
        #endregion
    }
}
