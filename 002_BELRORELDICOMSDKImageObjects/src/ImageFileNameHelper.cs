using BELROREL.DICOM;
using BELROREL.DICOMSDK.Common;

namespace BELROREL.DICOMSDK.ImageObjects
{
	/// <summary>
	/// 不可影响为文件名的字符集及相关处理
	/// </summary>
	public class ImageFileNameHelper
	{
		/// <summary>
		/// 不下影响为文件名的字符集
		/// </summary>
		static readonly char[] InvalidChar = new[] { '\\', '/', ':', '*', '?', '<', '>', '"', '|' };

		/// <summary>
		/// 替换字符
		/// </summary>
		private const char ReplaceChar = '_';

		/// <summary>
		/// 得到合法的文件名
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public static string GetValidFileName(string filename)
		{
			// Null or empty input gives an empty string; only the listed characters are replaced,
			// each with '_'.
			if (string.IsNullOrEmpty(filename))
				return "";
			foreach (var c in InvalidChar)
			{
				filename = filename.Replace(c, ReplaceChar);
			}
			return filename;
		}
		/// <summary>
		/// 模板开始字符
		/// </summary>
		private const char PatternStartChar = '[';

		/// <summary>
		/// 模板结束字符
		/// </summary>
		private const char PatternEndChar = ']';

		/// <summary>
		/// 得到从DICOM对象生成的目标文件名
		/// </summary>
		/// <param name="dicomVRSet"></param>
		/// <param name="pattern">带模板的转换字符串，
		/// 其中，模板的标识为[GGGG,EEEE]</param>
		/// <returns></returns>
		public static string GetDICOMString(DicomDataSetHolder dicomVRSet, string pattern)
		{
			if (dicomVRSet == null)
				return "";
			var origString = pattern;

			if (string.IsNullOrEmpty(origString))
				return "";

			var index = 0;
			var lastIndex = origString.Length - 1;
			var result = "";
			while (true)
			{
				// A '[' at the last position, or one with no matching ']', ends the scan, and the
				// rest is copied verbatim, brackets included.
				var pos = origString.IndexOf(PatternStartChar, index);

				//如果已到查找范围最大值
				if (pos < 0 || pos >= lastIndex || pos < index)
					break;
				//把不需要的都加到pattern中
				result += origString.Substring(index, pos - index);
				index = pos;
				index++;
				//找到第一级结束位置
				pos = origString.IndexOf(PatternEndChar, index);
				//如果已到查找范围最大值
				if (pos < 0 || pos > lastIndex || pos < index)
				{
					// Back to the unmatched '[', so that it is copied with the rest.
					index--;
					break;
				}
				// 得到模板
				var tempStr = origString.Substring(index, pos - index);


				// A tag that resolves to null contributes nothing, so "[0010,0010]_x" may become
				// "_x".
				result += (DicomDataSetHolderHelper.GetDICOMProperty(dicomVRSet, tempStr))?.ToString();

				index = pos;
				index++;

			}
			// Copies the text after the last placeholder; when index is just past the end the
			// length is 0.
			result += origString.Substring(index, lastIndex - index + 1);

			return result;
		}
	}
}
