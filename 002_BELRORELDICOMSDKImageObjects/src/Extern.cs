namespace BELROREL.DICOMSDK.ImageObjects
{
    /// <summary>
    /// 存储图像的编码方式
    /// </summary>
    public interface IImage
    {
        /// <summary>
        /// 数据包对象
        /// </summary>
        BELROREL.DICOM.DicomDataSetHolder DataSetHolder { get; }
        /// <summary>
        /// 图像的本地名称。对读文件全路径而言，存储的类存储时，此数据为存储文件的名称
        /// </summary>
        string LocalFileName { get; }
        /// <summary>
        /// 图像文件大小，如果是整卷就是一个文件的大小
        /// </summary>
        long LocalFileSize { get; }
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="targetFilename">目标文件</param>
        /// <returns>成功true 失败 false</returns>
        bool SaveToFile(string targetFilename);

        /// <summary>
        /// Overload that also takes the transfer syntax to write the file in.
        /// </summary>
        bool SaveToFile(string targetFilename, TransferSyntax tfsyntax);
    }

    /// <summary>
    /// Flags can be combined: PrefixStar | PostfixStar = 3 asks for a star on both sides.
    /// </summary>
    [System.Flags]
    public enum QueryCriteriaTextType
    {
        None = 0,
        PrefixStar = 1,
        PostfixStar = 2
    }
}
