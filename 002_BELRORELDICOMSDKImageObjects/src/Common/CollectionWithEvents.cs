using System.Collections;

namespace BELROREL.DICOMSDK.Common
{
    /// <summary>
    /// Base of the SDK's collections: a plain CollectionBase.
    /// </summary>
    public class CollectionWithEvents : CollectionBase
    {
    }
}
