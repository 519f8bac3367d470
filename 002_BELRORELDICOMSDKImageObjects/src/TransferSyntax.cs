/*
 * Describes a transfer syntax as a UID plus display text and provides a fixed set of predefined
 * instances. TransferSyntaxSupported builds an array of the predefined entries on first use.
 * GetSupportedTransferSyntax searches that array by UID and falls back to Unknown. ToString
 * returns the display text, so an instance shows its label when converted to text.
 */
using BELROREL.DICOM;

namespace BELROREL.DICOMSDK.ImageObjects
{
    public class TransferSyntax
    {
        /// <summary>
        /// Both fields start as empty strings. The one-argument constructor leaves _dispText empty,
        /// so ToString then returns "".
        /// </summary>
        private string  _uid = "";
        private string  _dispText = "";

        public override string ToString()
        {
            return DisplayText;
        }

        #region attributes and properties

        public string UID
        {
            get { return _uid; }
            set { _uid = value; }
        }

        public string DisplayText
        {
            get { return _dispText; }
            set { _dispText = value; }
        }

        #endregion

        #region constructors and initializing

        /// <summary>
        /// Leaves DisplayText empty, so such an instance prints as an empty string.
        /// </summary>
        public TransferSyntax(string uid)
        {
            _uid = uid;
        }

        public TransferSyntax(string uid, string displayText)
        {
            _uid = uid;
            _dispText = displayText;
        }

        #endregion

        #region static members
        /// <summary>
        /// Filled lazily in the getter rather than at declaration. Static fields initialise in
        /// textual order, and this field comes before the predefined instances, so an eagerly built
        /// array would hold nulls.
        /// </summary>
        private static TransferSyntax[] _list = null; 
        public static TransferSyntax[] TransferSyntaxSupported
        {
            get
            {
                if (_list == null)
                {
                     // Unknown is left out of the array, so it is reached only as the lookup
                     // fallback. The same array is handed to every caller, so a change made by one
                     // caller is seen by all.
                     _list = new []
                    {
						ImplicitLittleEndian,
                        ExplicitLittleEndian,
                        ExplicitLossyJPEG50,
						ExplicitLossyJPEG51,
                        ExplicitLosslessJPEG57,
						ExplicitLosslessJPEG70,
                        ExplicitLosslessJPEG2000,
						ExplicitLossyJPEG2000
                    };
                }
                return _list;
            }
        }

        /// <summary>
        /// Linear search using ordinal, case-sensitive string equality. Example:
        /// "1.2.840.10008.1.2.1" returns ExplicitLittleEndian. Any UID not in the list, including
        /// null or empty, returns Unknown.
        /// </summary>
        public static TransferSyntax GetSupportedTransferSyntax(string uid)
        {
            foreach (var ts in TransferSyntaxSupported)
            {
                if (ts.UID == uid)
                {
                    return ts;
                }
            }
            return Unknown;
        }

        /// <summary>
        /// Its empty UID matches no entry in the supported array.
        /// </summary>
        public static readonly TransferSyntax Unknown = new TransferSyntax("", "Unknown");
        public static readonly TransferSyntax ImplicitLittleEndian = new TransferSyntax("1.2.840.10008.1.2", "Implicit Little Endian");
        public static readonly TransferSyntax ExplicitLittleEndian = new TransferSyntax("1.2.840.10008.1.2.1", "Explicit Little Endian");
        public static readonly TransferSyntax ExplicitLossyJPEG50 = new TransferSyntax("1.2.840.10008.1.2.4.50", "JPEG Lossy Proc1(50)");
        public static readonly TransferSyntax ExplicitLossyJPEG51 = new TransferSyntax("1.2.840.10008.1.2.4.51", "JPEG Lossy Proc4(51)");
        public static readonly TransferSyntax ExplicitLosslessJPEG57 = new TransferSyntax("1.2.840.10008.1.2.4.57", "JPEG Lossless (57)");
        public static readonly TransferSyntax ExplicitLosslessJPEG70 = new TransferSyntax("1.2.840.10008.1.2.4.70", "JPEG Lossless FOP(70)");
        public static readonly TransferSyntax ExplicitLosslessJPEG2000 = new TransferSyntax("1.2.840.10008.1.2.4.90", "JPEG2000 Lossless");
        public static readonly TransferSyntax ExplicitLossyJPEG2000 = new TransferSyntax("1.2.840.10008.1.2.4.91", "JPEG2000 Lossy");
  
        #endregion
    }
}
