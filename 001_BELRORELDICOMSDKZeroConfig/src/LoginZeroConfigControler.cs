/*
 * Looks up login services through the static BELROREL.ZeroConfig.ZeroConfig lookups, filtered by
 * TypeID, and turns each ServiceNode found into a LoginNode. The nodes are gathered in a new
 * LoginZeroConfigNodeCollection. Every list-filling helper calls ZeroConfig.Confirm before its
 * Query, QueryLocal or QueryRemote call, and Confirm is also exposed on its own.
 */
using System.Collections.Generic;
using BELROREL.ZeroConfig;

namespace BELROREL.DICOMSDK.ZeroConfig
{
  public class LoginZeroConfigControler
  {
    public LoginZeroConfigControler()
    {
      // Fixed kind identifier passed to each ZeroConfig lookup; it differs from the FlyCopy and
      // FlyViewer values.
      TypeID = "belrorel,Login";
    }

    public string TypeID { get; private set; }

    public LoginZeroConfigNodeCollection Query()
    {
      var results = new LoginZeroConfigNodeCollection();

      var result = new List<ServiceNode>();

      // Only the filled list is read afterwards, so an empty result gives an empty collection.
      Query(result);

      foreach (ServiceNode item in result)
      {
        var info = new LoginNode(item);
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

    public LoginZeroConfigNodeCollection QueryLocal()
    {
      var results = new LoginZeroConfigNodeCollection();

      var result = new List<ServiceNode>();

      QueryLocal(result);

      foreach (var item in result)
      {
        var info = new LoginNode(item);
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

    public LoginZeroConfigNodeCollection QueryRemote()
    {
      var results = new LoginZeroConfigNodeCollection();

      var result = new List<ServiceNode>();

      QueryRemote(result);

      foreach (var item in result)
      {
        var info = new LoginNode(item);
        results.Add(info);
      }
      return results;
    }

    /// <summary>
    /// The only public list overload here, letting callers get raw ServiceNode results instead of
    /// LoginNode wrappers.
    /// </summary>
    public int QueryRemote(List<ServiceNode> arName)
    {
      BELROREL.ZeroConfig.ZeroConfig.Confirm();
      return BELROREL.ZeroConfig.ZeroConfig.QueryRemote(TypeID, arName);
    }
  }
}
