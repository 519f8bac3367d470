/*
 * Holds LoginNode items. Exist and Get accept a general ZeroConfigNode and match on ServiceName
 * only, with ordinal, case-sensitive equality, and give false or null for a null argument or no
 * match.
 */
using XMLConfigLibrary;

namespace BELROREL.DICOMSDK.ZeroConfig
{
  public class LoginZeroConfigNodeCollection : ConfigItemCollection
  {
    public LoginZeroConfigNodeCollection()
      : base(typeof (LoginNode))
    {
    }

    public bool Exist(ZeroConfigNode zeroConfigNode)
    {
      if (zeroConfigNode == null)
      {
        return false;
      }
      foreach (LoginNode node in this)
      {
        if (node.ServiceName == zeroConfigNode.ServiceName)
        {
          return true;
        }
      }
      return false;
    }

    public LoginNode Get(ZeroConfigNode zeroConfigNode)
    {
      if (zeroConfigNode == null)
      {
        return null;
      }
      foreach (LoginNode node in this)
      {
        // Returns the first stored match, so duplicate names resolve to the earliest item in
        // enumeration order.
        if (node.ServiceName == zeroConfigNode.ServiceName)
        {
          return node;
        }
      }

      return null;
    }
  }
}
