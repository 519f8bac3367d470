/*
 * Adds series-level fields on top of Study, so a Series also answers every study and patient
 * property from the same data set. Values are read by tag through Patient.GetString. Date and time
 * fields are reformatted, and blanked when conversion gives DateTime.MinValue.
 */
using System;
using BELROREL.DICOM;
using BELROREL.DICOMSDK.Common;

namespace BELROREL.DICOMSDK.ImageObjects
{
	/// <summary>
	/// Images derives from this class and adds image-level fields on the same data.
	/// </summary>
	public class Series : Study 
    {
        /// <summary>
        /// 系列描述
        /// </summary>
        public string SeriesDescription { get { return GetString(0x08103E); } }
        /// <summary>
        /// 系列实例唯一编号
        /// </summary>
        public string SeriesInstanceUID { get { return GetString(0x20000E); } }
        /// <summary>
        /// 检查的部位
        /// </summary>
        public string BodyPartExamined { get { return GetString(0x180015); } }
        /// <summary>
        /// 检查方式
        /// </summary>
        public string Modality { get { return GetString(0x080060); } }
        /// <summary>
        /// 系列图像的日期
        /// </summary>
        public string SeriesDate { get { var temp = DateTimeConverter.ToDate(GetString(0x080021)); if (temp == DateTime.MinValue) { return ""; } return temp.ToString("yyyy-MM-dd"); } }
        /// <summary>
        /// 系列图像的时间
        /// </summary>
        public string SeriesTime { get { var temp = DateTimeConverter.ToTime(GetString(0x080031)); if (temp == DateTime.MinValue) { return ""; } return temp.ToString("HH:mm:ss"); } }
        /// <summary>
        /// 与系列相关的实例总数
        /// </summary>
        public string NumberofSeriesRelatedInstances { get { return GetString(0x201209); } }
        /// <summary>
        /// 系列图像的编码
        /// </summary>
        public string SeriesNumber { get { return GetString(0x200011); } }

        #region 构造函数

        /// <summary>
        /// Forwards the holder to Study and on to Patient, where the data is copied; nothing
        /// series-specific is set up.
        /// </summary>
        public Series(DicomDataSetHolder dicomDataSetHolder) : base(dicomDataSetHolder)
        {

        }

        #endregion
    }
}
