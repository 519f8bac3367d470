/*
 * Holds DICOM data sets in the list inherited from CollectionWithEvents. The array constructor
 * appends elements in order and ignores a null array. Dispose disposes every item that implements
 * IDisposable, then clears the list.
 */
using System;
using BELROREL.DICOM;
using BELROREL.DICOMSDK.Common;

namespace BELROREL.DICOMSDK.ImageObjects
{
    public class DicomDataSetCollection : CollectionWithEvents, IDisposable
    {
        public DicomDataSetCollection()
        {
        }

        public DicomDataSetCollection(DicomDataSet[] list)
        {
            if (list == null)
                return;
            foreach (var dataSet in list)
                List.Add(dataSet);
        }

        #region Disposable

        public void Dispose()
        {
            foreach (var obj in List)
            {
                var dispose = obj as IDisposable;
                dispose?.Dispose();
            }
            Clear();
        }

        #endregion
    }
}
