/*
 * Stores FlyViewerNode items and finds them by the pair of IP address and ServiceName through
 * Compare, which Exist, Update and Get all share.
 */
using XMLConfigLibrary;

namespace BELROREL.DICOMSDK.ZeroConfig
{
  public class FlyViewerZeroConfigNodeCollection : ConfigItemCollection
  {
    public FlyViewerZeroConfigNodeCollection()
      : base(typeof (FlyViewerNode))
    {
    }

    public bool Exist(FlyViewerNode zeroConfigNode)
    {
      if (zeroConfigNode == null)
      {
        return false;
      }

      foreach (FlyViewerNode node in this)
      {
        if (Compare(zeroConfigNode, node))
        {
          return true;
        }
      }
      return false;
    }

    public bool Update(FlyViewerNode flyViewerNode)
    {
      if (flyViewerNode == null)
      {
        return false;
      }

      foreach (FlyViewerNode node in this)
      {
        // The first match is swapped for the argument and the method returns at once, so
        // enumeration never resumes after Remove and Add; with no match nothing is added.
        if (Compare(node, flyViewerNode))
        {
          Remove(node);
          Add(flyViewerNode);
          return true;
        }
      }
      return false;
    }

    private static bool Compare(FlyViewerNode node1, FlyViewerNode node2)
    {
      if (node1 == null || node2 == null)
      {
        return false;
      }

      // A node with an empty IP address or ServiceName never matches, so Exist gives false, Update
      // does nothing and Get gives null for it.
      if (string.IsNullOrEmpty(node1.IPAddress) ||
          string.IsNullOrEmpty(node2.IPAddress) ||
          string.IsNullOrEmpty(node1.ServiceName) ||
          string.IsNullOrEmpty(node2.ServiceName))
      {
        return false;
      }
      return node1.IPAddress.Trim() == node2.IPAddress.Trim() &&
             node1.ServiceName.Trim() == node2.ServiceName.Trim();
    }

    public FlyViewerNode Get(FlyViewerNode zeroConfigNode)
    {
      if (zeroConfigNode == null)
      {
        return null;
      }
      foreach (FlyViewerNode node in this)
      {
        if (Compare(zeroConfigNode, node))
        {
          return node;
        }
      }
      return null;
    }
  }
}
