/*
 * Provides a typed list of QueryCriteria on top of DicomDataSetCollection. Adding, removing,
 * inserting, searching and indexing all work on the inherited List, and disposing the collection
 * disposes its items. Copy returns a new collection holding the same QueryCriteria objects. Clone
 * returns a plain List holding, for each item, what DicomDataSetHolderHelper.Clone returns.
 */
using System.Collections.Generic;
using BELROREL.DICOM;
using BELROREL.DICOMSDK.Common;
namespace BELROREL.DICOMSDK.ImageObjects
{
    /// <summary>
    /// QueryCriteria的集合
    /// </summary>
    public class QueryCriteriaCollection : DicomDataSetCollection
    {
        /// <summary>
        /// 添加Criteria
        /// </summary>
        /// <param name="value"></param>
        public QueryCriteria Add(QueryCriteria value)
        {
            // Returns the argument itself, so the caller can keep or chain the reference.
            List.Add(value);
            return value;
        }
        /// <summary>
        /// 添加一组Criteria
        /// </summary>
        /// <param name="values"></param>

        public void AddRange(QueryCriteria[] values)
        {
            // Items are appended in array order. A null array throws when it is enumerated.
            foreach (var value in values)
                Add(value);
        }

        /// <summary>
        /// 删除指定的对象
        /// </summary>
        /// <param name="value"></param>
        public void Remove(QueryCriteria value)
        {
            List.Remove(value);
        }

        /// <summary>
        /// 向指定位置插入对象
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public void Insert(int index, QueryCriteria value)
        {
             List.Insert(index, value);
        }

        /// <summary>
        /// 是否包含该值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Contains(QueryCriteria value)
        {
            return List.Contains(value);
        }
        /// <summary>
        /// 返回指定索引位置的对象
        /// </summary>
        public QueryCriteria this[int index] { get { return List[index] as QueryCriteria; } }
        /// <summary>
        /// 返回指定对象的索引
        /// </summary>
        public int IndexOf(QueryCriteria value) { return List.IndexOf(value); }

        /// <summary>
        /// 复制对象
        /// </summary>
        /// <returns></returns>
        public QueryCriteriaCollection Copy()
        {
            // The copy shares the criteria objects with this collection, so a change to one
            // criteria shows in both collections.
            var result = new QueryCriteriaCollection();
            foreach (var criteria in List)
            {
                // The explicit cast throws InvalidCastException for an item that is not a
                // QueryCriteria, unlike the indexer's "as", which yields null.
                result.Add((QueryCriteria)criteria);
            }
            return result;
        }
        /// <summary>
        /// 复制对象到另外一个对象
        /// </summary>
        /// <param name="sourceDicomDataSetHolders"></param>
        /// <returns></returns>
        public static List<DicomDataSetHolder> Clone(QueryCriteriaCollection sourceDicomDataSetHolders)
        {
            var result = new List<DicomDataSetHolder>();
            // The foreach casts each item to DicomDataSetHolder. The returned list is separate
            // from the collection and from its items.
            foreach (DicomDataSetHolder holder in sourceDicomDataSetHolders)
            {
                result.Add(DicomDataSetHolderHelper.Clone(holder));
            }
            return result;
        }
    }
}
