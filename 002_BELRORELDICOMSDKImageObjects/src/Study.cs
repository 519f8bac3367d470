/*
 * Adds study-level fields on top of Patient, reading each one by tag from the copied data set.
 * StudyDate and StudyTime reformat converter output as yyyy-MM-dd and HH:mm:ss. They return an
 * empty string when the converter yields DateTime.MinValue.
 */
using System;
using BELROREL.DICOM;
using BELROREL.DICOMSDK.Common;

namespace BELROREL.DICOMSDK.ImageObjects
{
	/// <summary>
	/// Base class for Series and Images, which reach Patient's data copy through this constructor.
	/// </summary>
	public class Study : Patient 
    {
        /// <summary>
        /// 研究实例唯一编号
        /// </summary>
        public string StudyInstanceUID { get { return GetString(0x20000D); } }
        /// <summary>
        /// 检查方式
        /// </summary>
        public string ModalitiesinStudy { get { return GetString(0x080061); } }
        /// <summary>
        /// RIS给定的编号
        /// </summary>
        public string AccessionNumber { get { return GetString(0x080050); } }
        /// <summary>
        /// 检查日期
        /// </summary>
        public string StudyDate { get { var temp = DateTimeConverter.ToDate(GetString(0x080020)); if (temp == DateTime.MinValue) { return ""; } return temp.ToString("yyyy-MM-dd"); } }
        /// <summary>
        /// 检查时间
        /// </summary>
        public string StudyTime { get { var temp= DateTimeConverter.ToTime(GetString(0x080030)); if(temp==DateTime.MinValue){return "";}return temp.ToString("HH:mm:ss"); } }
        /// <summary>
        /// 研究的号码
        /// </summary>
        public string StudyID { get { return GetString(0x200010); } }
        /// <summary>
        /// 与研究相关的实例总数
        /// </summary>
        public string NumberofStudyRelatedInstances { get { return GetString(0x201208); } }

        #region 构造函数

        /// <summary>
        /// Forwards the holder to Patient, which copies its contents; nothing study-specific is
        /// initialised.
        /// </summary>
        public Study(DicomDataSetHolder dicomDataSetHolder)
            : base(dicomDataSetHolder)
        {

        }

        #endregion
    }
}
