/*
 * Common members of the discovered node types; FromServiceNode copies a ServiceNode's host, port,
 * flags, address, name and type into the implementing node.
 */
using BELROREL.ZeroConfig;

namespace BELROREL.DICOMSDK.ZeroConfig
{
  public interface IZeroConfigNode
  {
    string BUSID { get; set; }
    string HostName { get; set; }
    string IPAddress { get; set; }
    bool IsLocal { get; set; }
    bool IsOnLine { get; set; }
    string ServiceName { get; set; }
    string ServiceType { get; set; }
    string TCPPort { get; set; }
    bool Actived { get; set; }

    void FromServiceNode(ServiceNode node);
  }
}
