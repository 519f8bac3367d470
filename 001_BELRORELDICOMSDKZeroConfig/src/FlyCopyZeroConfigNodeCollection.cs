/*
 * Keeps FlyCopyNode items and looks them up by ServiceName alone, with ordinal, case-sensitive
 * string equality. A null argument gives false or null.
 */
using XMLConfigLibrary;

namespace BELROREL.DICOMSDK.ZeroConfig
{
  public class FlyCopyZeroConfigNodeCollection : ConfigItemCollection
  {
    public FlyCopyZeroConfigNodeCollection()
      : base(typeof (FlyCopyNode))
    {
    }

    /// <summary>
    /// zero configuration node
    /// </summary>
    public bool Exist(FlyCopyNode zeroConfigNode)
    {
      if (zeroConfigNode == null)
      {
        return false;
      }
      foreach (FlyCopyNode node in this)
      {
        if (node.ServiceName == zeroConfigNode.ServiceName)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Update
    /// </summary>
    public bool Update(FlyCopyNode FlyCopyNode)
    {
      if (FlyCopyNode == null)
      {
        return false;
      }

      // Replaces the first item whose ServiceName matches and returns at once, so the loop never
      // continues over the changed collection. With no match, nothing changes and the result is
      // false.
      foreach (FlyCopyNode node in this)
      {
        if (node.ServiceName == FlyCopyNode.ServiceName)
        {
          Remove(node);
          Add(FlyCopyNode);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns the stored instance, not the argument, so callers get the item held in the
    /// collection.
    /// </summary>
    public FlyCopyNode Get(FlyCopyNode zeroConfigNode)
    {
      if (zeroConfigNode == null)
      {
        return null;
      }
      foreach (FlyCopyNode node in this)
      {
        if (node.ServiceName == zeroConfigNode.ServiceName)
        {
          return node;
        }
      }

      return null;
    }
  }
}
