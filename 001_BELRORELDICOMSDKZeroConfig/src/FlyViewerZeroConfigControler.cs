/*
 * Finds FlyViewerServer services with the static BELROREL.ZeroConfig.ZeroConfig lookups and wraps
 * each resulting ServiceNode in a FlyViewerNode, whose constructor decodes the JSON payload.
 * Query, QueryLocal and QueryRemote each call the matching ZeroConfig lookup, filtered by TypeID,
 * after first calling ZeroConfig.Confirm. The public methods return a fresh collection per call,
 * so results are never merged with earlier queries.
 */
using System.Collections.Generic;
using BELROREL.ZeroConfig;

namespace BELROREL.DICOMSDK.ZeroConfig
{
  public class FlyViewerZeroConfigControler
  {
    public FlyViewerZeroConfigControler()
    {
      // This identifier is what the lookups filter on, and it differs from the values used by the
      // Login and FlyCopy controllers.
      TypeID = "belrorel,FlyViewerServer";
    }

    public string TypeID { get; private set; }

    public FlyViewerZeroConfigNodeCollection Query()
    {
      var results = new FlyViewerZeroConfigNodeCollection();

      var result = new List<ServiceNode>();

      Query(result);

      foreach (ServiceNode item in result)
      {
        var info = new FlyViewerNode(item);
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

    public FlyViewerZeroConfigNodeCollection QueryLocal()
    {
      var results = new FlyViewerZeroConfigNodeCollection();

      var result = new List<ServiceNode>();

      QueryLocal(result);

      foreach (var item in result)
      {
        var info = new FlyViewerNode(item);
        results.Add(info);
      }
      return results;
    }

    private int QueryLocal(List<ServiceNode> arName)
    {
      return QueryLocal(TypeID, arName);
    }

    /// <summary>
    /// The typeID parameter would let this overload query another kind, but the class only ever
    /// passes its own TypeID.
    /// </summary>
    private int QueryLocal(string typeID, List<ServiceNode> arName)
    {
      BELROREL.ZeroConfig.ZeroConfig.Confirm();
      return BELROREL.ZeroConfig.ZeroConfig.QueryLocal(typeID, arName);
    }

    public FlyViewerZeroConfigNodeCollection QueryRemote()
    {
      var results = new FlyViewerZeroConfigNodeCollection();

      var result = new List<ServiceNode>();

      QueryRemote(result);

      foreach (var item in result)
      {
        var info = new FlyViewerNode(item);
        results.Add(info);
      }
      return results;
    }

    public int QueryRemote(List<ServiceNode> arName)
    {
      BELROREL.ZeroConfig.ZeroConfig.Confirm();
      return BELROREL.ZeroConfig.ZeroConfig.QueryRemote(TypeID, arName);
    }
  }
}
