/*
 * Builds a DICOM data set that serves as query criteria. Every SetProperty overload reduces its
 * arguments to one int tag or a group/element pair and hands them to
 * DicomDataSetHolderHelper.SetDICOMProperty, whose result it returns. The Set...Properties methods
 * add fixed lists of tags with empty values. Add copies another criteria's elements onto this one,
 * and ProcessText wraps a value in '*' wildcards.
 */
using BELROREL.DICOM;
using BELROREL.DICOM.Dictionary;
using BELROREL.DICOMSDK.Common;


namespace BELROREL.DICOMSDK.ImageObjects
{
    /// <summary>
    /// 存放影像对象属性的类
    /// </summary>
    public class QueryCriteria : DicomDataSetHolder
    {
        /// <summary>
        /// 如果无错误，则返回TRUE；把TAG的名字和数值加入Criteria
        /// 否则返回FALSE
        /// </summary>
        /// <param name="tags"></param>
        /// <returns>成功或失败</returns>
        public bool SetProperty(TAGS tags)
        {
            return SetProperty(tags, "");
        }
        public bool SetProperty(TAGS tags, string value )
        {
            // The TAGS value is cast to int and passed to the private one-int overload, so the
            // enum's numbers are used as whole tags.
            return SetProperty((int)tags, value);
        }


        private bool SetProperty(int tags, string value)
        {
            return DicomDataSetHolderHelper.SetDICOMProperty(this, tags, value);
        }

        /// <summary>
        /// 指定TAG的GROUP和ELEMENT，并创建其属性值，非法的TAG不创建
        /// </summary>
        /// <param name="group"></param>
        /// <param name="element"></param>
        /// <returns></returns>
        public bool SetProperty(GROUPS group, ELEMENTS element)
        {
            // Enum group and element values are cast to int and routed through the (int, int,
            // string) overload with an empty value.
            return SetProperty((int)group, (int)element, "");
        }
        public bool SetProperty(int group, int element)
        {
            return SetProperty(group, element, "");
        }

        /// <summary>
        /// 指定TAG的GROUP和ELEMENT，并创建其属性值为value，非法的TAG不创建
        /// </summary>
        /// <param name="group"></param>
        /// <param name="element"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetProperty(GROUPS group, ELEMENTS element, string value)
        {
            return SetProperty((int)group, (int)element, value);
        }


        /// <summary>
        /// 指定TAG的GROUP和ELEMENT，并创建其属性值为value，非法的TAG不创建
        /// </summary>
        /// <param name="group"></param>
        /// <param name="element"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetProperty(int group,int element, string value)
        {
            return DicomDataSetHolderHelper.SetDICOMProperty(this,group, element, value);
        }


        /// <summary>
        /// 合并一个QueryCriteria。会覆盖与自己同名的属性
        /// </summary>
        /// <param name="criteria"></param>
        public void Add(QueryCriteria criteria)
        {
            // Each element of the other criteria is set on this one, with its string value,
            // through SetProperty(int, int, string), in the order ForEach visits them. Tags
            // present only in this criteria are left in place.
            DicomDataSetHolder.EnumStringDelegate enumRepeater = delegate(ushort group, ushort element,
                string value)
            {
                SetProperty(group, element, value);
            };
            criteria.ForEach(enumRepeater);
        }
        public void SetImageSizeProperties()
        {
            // Adds three group-0x0007 tags with empty values. Odd groups like this one are the
            // ones ImageFile.DeletePrivateTags removes.
            SetProperty(0x0007, 0x0006);
            SetProperty(0x0007, 0x0008);
            SetProperty(0x0007, 0x0010);
        }
        public void SetKeyImageProperties()
        {
            // Adds thirteen group-0x0011 tags with empty values. The results of the individual
            // calls are ignored.
            SetProperty(0x0011, 0x3000);
            SetProperty(0x0011, 0x3001);
            SetProperty(0x0011, 0x3002);
            SetProperty(0x0011, 0x3003);
            SetProperty(0x0011, 0x3004);
            SetProperty(0x0011, 0x3005);
            SetProperty(0x0011, 0x3006);
            SetProperty(0x0011, 0x3007);
            SetProperty(0x0011, 0x3008);
            SetProperty(0x0011, 0x3009);
            SetProperty(0x0011, 0x3010);
            SetProperty(0x0011, 0x3013);
            SetProperty(0x0011, 0x3018);
        }

        /// <summary>
        /// 设置标志节点属性
        /// </summary>
        public void SetStudyFlagProperties()
        {
            // Adds fifteen group-0x0007 tags with empty values. The results of the individual
            // calls are ignored.
            SetProperty(0x0007, 0x0029);
            SetProperty(0x0007, 0x0031);
            SetProperty(0x0007, 0x0035);
            SetProperty(0x0007, 0x0037);
            SetProperty(0x0007, 0x0039);
            SetProperty(0x0007, 0x0041);
            SetProperty(0x0007, 0x0042);
            SetProperty(0x0007, 0x0043);
            SetProperty(0x0007, 0x0044);
            SetProperty(0x0007, 0x0047);
            SetProperty(0x0007, 0x0048);
            SetProperty(0x0007, 0x0049);
            SetProperty(0x0007, 0x004A);
            SetProperty(0x0007, 0x004B);
            SetProperty(0x0007, 0x004C);
        }

        /// <summary>
        /// 根据类型处理字符串
        /// </summary>
        /// <param name="str">原始值</param>
        /// <param name="type">操作类型</param>
        /// <returns></returns>
        public static string ProcessText(string str,QueryCriteriaTextType type)
        {
            // Null and empty input give an empty string with no wildcards. The two flags are
            // tested separately, so with both set "abc" becomes "*abc*".
            if (string.IsNullOrEmpty(str))
                return "";
            var result = str;
            if ((type & QueryCriteriaTextType.PrefixStar) != 0)
            {
                result = '*' + result;
            }
            if ((type & QueryCriteriaTextType.PostfixStar) != 0)
            {
                result = result + '*';
            }
            return result;
        }
    }

}
