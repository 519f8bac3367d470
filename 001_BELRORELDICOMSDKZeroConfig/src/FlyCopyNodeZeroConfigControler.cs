/*
 * Discovers FlyCopy services through the static BELROREL.ZeroConfig.ZeroConfig API and wraps each
 * returned ServiceNode in a FlyCopyNode. The wrappers go into a new
 * FlyCopyZeroConfigNodeCollection on every call. Each of the three public query methods fills a
 * raw list through a helper that first calls ZeroConfig.Confirm. The helper then calls the
 * matching Query, QueryLocal or QueryRemote lookup, filtered by TypeID.
 */
using System.Collections.Generic;
using BELROREL.ZeroConfig;

namespace BELROREL.DICOMSDK.ZeroConfig
{
  public class FlyCopyNodeZeroConfigControler
  {
    public FlyCopyNodeZeroConfigControler()
    {
        // TypeID is fixed here and is the type argument passed to every lookup.
        TypeID = "belrorel,FlyCopy";
    }

    public string TypeID { get; private set; }

    public FlyCopyZeroConfigNodeCollection Query()
    {
      var results = new FlyCopyZeroConfigNodeCollection();

      var result = new List<ServiceNode>();

      Query(result);

      foreach (ServiceNode item in result)
      {
        var info = new FlyCopyNode(item);
        results.Add(info);
      }
      return results;
    }

    private int Query(List<ServiceNode> arName)
    {
      BELROREL.ZeroConfig.ZeroConfig.Confirm();
      return BELROREL.ZeroConfig.ZeroConfig.Query(TypeID, arName);
    }

    public bool Confirm()
    {
      return BELROREL.ZeroConfig.ZeroConfig.Confirm();
    }

    public FlyCopyZeroConfigNodeCollection QueryLocal()
    {
      var results = new FlyCopyZeroConfigNodeCollection();

      var result = new List<ServiceNode>();

      QueryLocal(result);

      foreach (var item in result)
      {
        var info = new FlyCopyNode(item);
        results.Add(info);
      }
      return results;
    }

    private int QueryLocal(List<ServiceNode> arName)
    {
      return QueryLocal(TypeID, arName);
    }

    private int QueryLocal(string typeID, List<ServiceNode> arName)
    {
      BELROREL.ZeroConfig.ZeroConfig.Confirm();
      return BELROREL.ZeroConfig.ZeroConfig.QueryLocal(typeID, arName);
    }

    public FlyCopyZeroConfigNodeCollection QueryRemote()
    {
      var results = new FlyCopyZeroConfigNodeCollection();

      var result = new List<ServiceNode>();

      QueryRemote(result);

      foreach (var item in result)
      {
        var info = new FlyCopyNode(item);
        results.Add(info);
      }
      return results;
    }

    /// <summary>
    /// This list overload is public, unlike the Query and QueryLocal ones, so callers can fill
    /// their own list with raw ServiceNode results instead of wrappers.
    /// </summary>
    public int QueryRemote(List<ServiceNode> arName)
    {
      BELROREL.ZeroConfig.ZeroConfig.Confirm();
      return BELROREL.ZeroConfig.ZeroConfig.QueryRemote(TypeID, arName);
    }
  }
}
