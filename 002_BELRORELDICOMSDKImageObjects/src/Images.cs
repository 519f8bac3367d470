/*
 * Exposes one image instance's data-set elements as read-only strings. It sits on Series, Study
 * and Patient, so an image object also answers every series, study and patient field. Each
 * property looks up one element by a fixed tag number through Patient.GetString, which turns a
 * missing value into an empty string. Date and time properties pass the raw text through
 * DateTimeConverter and reformat it as yyyy-MM-dd or HH:mm:ss. They return empty when the
 * converter yields DateTime.MinValue. Nothing is cached, so every read calls GetString again.
 */
using System;
using BELROREL.DICOM;
using BELROREL.DICOMSDK.Common;


namespace BELROREL.DICOMSDK.ImageObjects
{
    /// <summary>
    /// Adds image-level and mammography acquisition fields to Series. Every value comes back as raw
    /// text, so numeric elements such as window width, window centre or tube current must be parsed
    /// by the caller.
    /// </summary>
    public class Images : Series
    {
        /// <summary>
        /// 图像实例唯一编号
        /// </summary>
        public string SOPInstanceUID { get { return GetString(0x080018); } }
        /// <summary>
        /// 图像描述
        /// </summary>
        public string ImageComments { get { return GetString(0x204000); } }
        /// <summary>
        /// 图片在片子的顺序
        /// </summary>
        public string InstanceNumber { get { return GetString(0x200013); } }
        /// <summary>
        /// 图像采集日期
        /// </summary>
        public string AcquisitionDate { get { var temp = DateTimeConverter.ToDate(GetString(0x080022)); if (temp == DateTime.MinValue) { return ""; } return temp.ToString("yyyy-MM-dd"); } }
        /// <summary>
        /// 图片采集时间
        /// </summary>
        public string AcquisitionTime { get { var temp = DateTimeConverter.ToTime(GetString(0x080032)); if (temp == DateTime.MinValue) { return ""; } return temp.ToString("HH:mm:ss"); } }
        /// <summary>
        /// 设备机构名称
        /// </summary>
        public string InstitutionName { get { return GetString(0x080080); } }
        /// <summary>
        /// 设备制造商
        /// </summary>
        public string Manufacturer { get { return GetString(0x080070); } }
        /// <summary>
        /// 窗宽
        /// </summary>
        public string WindowWidth { get { return GetString(0x281051); } }
        /// <summary>
        /// 窗位
        /// </summary>
        public string WindowCenter { get { return GetString(0x281050); } }
        /// <summary>
        /// 左右侧标识
        /// </summary>
        public string ImageLaterality { get { return GetString(0x200062); } }
        /// <summary>
        /// 设备制造商型号
        /// </summary>
        public string ManufacturerModelName { get { return GetString(0x081090); } }
        /// <summary>
        /// 管电流
        /// </summary>
        public string XRayTubeCurrent { get { return GetString(0x181151); } }
        /// <summary>
        /// X线层厚
        /// </summary>
        public string SliceThickness { get { return GetString(0x180050); } }
        /// <summary>
        /// Like the other plain properties, returns the element's text unparsed, or an empty string
        /// when the element is absent.
        /// </summary>
        public string SliceLocation { get { return GetString(0x201041); } }

        /// <summary>
        /// λDetectorTilt
        /// </summary>
        public string GantryDetectorTilt { get { return GetString(0x181120); } }


        #region Mammography
        /// <summary>
        /// 扫描协议名称
        /// </summary>
        public string ProtocolName { get { return GetString(0x181030); } }
        /// <summary>
        /// 拍摄位置
        /// </summary>
        public string ViewPosition { get { return GetString(0x185101); } }
        /// <summary>
        /// 操作者的姓名
        /// </summary>
        public string OperatorsName { get { return GetString(0x081070); } }
        /// <summary>
        /// 峰值千伏
        /// </summary>
        public string KVP { get { return GetString(0x180060); } }
        /// <summary>
        /// 曝光量
        /// </summary>
        public string Exposure { get { return GetString(0x181152); } }
        /// <summary>
        /// 曝光时间。由X线拍摄的时间
        /// </summary>
        public string ExposureTime { get { return GetString(0x181150); } }
        /// <summary>
        /// X 线管滤过器类型
        /// </summary>
        public string FilterType { get { return GetString(0x181160); } }

        /// <summary>
        /// 减除X线管阳极靶面材料
        /// </summary>
        public string AnodeTargetMaterial { get { return GetString(0x181191); } }

        /// <summary>
        /// 压迫力
        /// </summary>
        public string CompressionForce { get { return GetString(0x1811A2); } }
        #endregion

        #region 构造函数

        /// <summary>
        /// Passes the holder down the chain to the Patient constructor, which copies its data into
        /// this object. No image-specific setup happens here.
        /// </summary>
        public Images(DicomDataSetHolder dicomDataSetHolder) : base(dicomDataSetHolder)
        {

        }

        #endregion
    }
}
