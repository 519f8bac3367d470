/*
 * Holds typed lists of study, series and image objects. Each list can either adopt objects that
 * were already built or turn a list of raw data-set holders into typed objects, one per holder, in
 * input order.
 */
using System.Collections.Generic;
using BELROREL.DICOM;

namespace BELROREL.DICOMSDK.ImageObjects
{
    #region "Images Collections"

    //=====================================================================
    // 
    //      IMAGES COLLECTIONS
    // 
    //=====================================================================
    public class StudyCollection : List<Study>
    {
        /// <summary>
        /// Adds the given studies in enumeration order, with no filtering or de-duplication.
        /// </summary>
        public StudyCollection(IEnumerable<Study> studies)
        {
            AddRange(studies);
        }

        /// <summary>
        /// Builds one Study per holder, keeping order and duplicates; a null list throws once
        /// enumeration starts. Each new Study loads its holder's data through the Patient
        /// constructor.
        /// </summary>
        public StudyCollection(List<DicomDataSetHolder> dicomDataSetHolders)
        {
            foreach (DicomDataSetHolder holder in dicomDataSetHolders)
            {
                var temp = new Study(holder);
                Add(temp);
            }
        }

    }

    public class SeriesCollection : List<Series>
    {
        public SeriesCollection(IEnumerable<Series> studies)
        {
            AddRange(studies);
        }

        /// <summary>
        /// Builds one Series per holder in list order; a null list throws.
        /// </summary>
        public SeriesCollection(List<DicomDataSetHolder> dicomDataSetHolders)
        {
            foreach (DicomDataSetHolder holder in dicomDataSetHolders)
            {
                var temp = new Series(holder);
                Add(temp);
            }
        }
    }

    public class ImagesCollection : List<Images>
    {
        public ImagesCollection(IEnumerable<Images> imageses)
        {
            AddRange(imageses);
        }

        /// <summary>
        /// Builds one Images object per holder in list order, keeping duplicates; a null list
        /// throws.
        /// </summary>
        public ImagesCollection(List<DicomDataSetHolder> dicomDataSetHolders)
        {
            foreach (var holder in dicomDataSetHolders)
            {
                var temp = new Images(holder);
                Add(temp);
            }
        }
    }

    #endregion
}
