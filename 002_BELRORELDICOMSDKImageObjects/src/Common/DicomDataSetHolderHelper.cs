using System;
using System.Globalization;
using System.Numerics;
using BELROREL.DICOM;

namespace BELROREL.DICOMSDK.Common
{
    public class DicomDataSetHolderHelper
    {
        /// <summary>
        /// A new unique UID in the "2.25." form: the decimal value of a new Guid, at most 64 characters.
        /// </summary>
        public static string GenerateUID(QueryLevels level)
        {
            var bytes = Guid.NewGuid().ToByteArray();
            Array.Resize(ref bytes, bytes.Length + 1);
            return "2.25." + new BigInteger(bytes).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The holder's own UID of that level, or a new one where it has none.
        /// </summary>
        public static string GetUID(DicomDataSetHolder holder, QueryLevels level)
        {
            var uid = holder.GetString(UIDTag(level));
            return string.IsNullOrEmpty(uid) ? GenerateUID(level) : uid;
        }

        private static uint UIDTag(QueryLevels level)
        {
            switch (level)
            {
                case QueryLevels.Study:
                    return 0x0020000D;
                case QueryLevels.Series:
                    return 0x0020000E;
                default:
                    return 0x00080018;
            }
        }

        public static DicomDataSetHolder Clone(DicomDataSetHolder holder)
        {
            var result = new DicomDataSetHolder();
            result.CopyFrom(holder);
            return result;
        }

        /// <summary>
        /// tag is group &lt;&lt; 16 | element.
        /// </summary>
        public static bool SetDICOMProperty(DicomDataSetHolder holder, int tag, string value)
        {
            return SetDICOMProperty(holder, (tag >> 16) & 0xFFFF, tag & 0xFFFF, value);
        }

        /// <summary>
        /// False, creating nothing, where the tag doesn't fit or the data set refuses it. An empty
        /// value makes an empty element, which asks a query to return that field.
        /// </summary>
        public static bool SetDICOMProperty(DicomDataSetHolder holder, int group, int element, string value)
        {
            if (group < 0 || group > 0xFFFF || element < 0 || element > 0xFFFF)
                return false;
            if (string.IsNullOrEmpty(value))
                return holder.Add((ushort)group, (ushort)element);
            return holder.SetString((ushort)group, (ushort)element, value);
        }

        /// <summary>
        /// text is "GGGG,EEEE" in hex; null where it isn't a tag in that form or the data set lacks it.
        /// </summary>
        public static string GetDICOMProperty(DicomDataSetHolder holder, string text)
        {
            var parts = (text ?? "").Split(',');
            ushort group, element;
            if (parts.Length != 2 ||
                !ushort.TryParse(parts[0].Trim(), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out group) ||
                !ushort.TryParse(parts[1].Trim(), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out element))
                return null;
            return holder.GetString(group, element);
        }
    }
}
