using System;
using System.Net;
using BELROREL.DICOMSDK.ServiceBusMessage.Json;
using BELROREL.ZeroConfig;
using XMLConfigLibrary;

namespace BELROREL.DICOMSDK.ZeroConfig
{
  /// <summary>
  /// A FlyCopy node
  /// </summary>
  public class FlyCopyNode : ConfigItem, IZeroConfigNode
  {
    /// <summary>
    /// startup time
    /// </summary>
    public DateTime StartupTime { get; set; }

    /// <summary>
    /// MAC address
    /// </summary>
    public string MACAddress { get; set; }

    /// <summary>
    /// Version number
    /// </summary>
    public string Version { get; set; }

    /// <summary>
    /// system path
    /// </summary>
    public string SystemPath { get; set; }

    /// <summary>
    /// Whether the need to access the code
    /// </summary>
    public bool AccessCode { get; set; }

    /// <summary>
    /// access code
    /// </summary>
    public string AccessPassword { get; set; }

    /// <summary>
    /// log port
    /// </summary>
    public string LogPort { get; set; }

    /// <summary>
    /// Is it online?
    /// </summary>
    public bool Actived { get; set; }

    /// <summary>
    /// Create the Node
    /// </summary>
    public FlyCopyNode(ServiceNode node)
    {
      // Does not chain to the default constructor; the "FlyCopyServer" default comes only from the
      // empty-bus-ID fallback.
      FromServiceNode(node);
    }

    /// <summary>
    /// Create the Node
    /// </summary>
    public FlyCopyNode()
    {
      BUSID = "FlyCopyServer";
    }

    /// <summary>
    /// FlyCopy ID 
    /// </summary>
    public string BUSID { get; set; }

    /// <summary>
    /// host name
    /// </summary>
    public string HostName { get; set; }

    /// <summary>
    /// IP address
    /// </summary>
    public string IPAddress { get; set; }

    /// <summary>
    /// Whether the local
    /// </summary>
    public bool IsLocal { get; set; }

    /// <summary>
    /// Is it online state?
    /// </summary>
    public bool IsOnLine { get; set; }

    /// <summary>
    /// Service name
    /// </summary>
    public string ServiceName { get; set; }

    /// <summary>
    /// Service type
    /// </summary>
    public string ServiceType { get; set; }

    /// <summary>
    /// TCP port
    /// </summary>
    public string TCPPort { get; set; }

    /// <summary>
    /// From ServiceNode Get FlyCopy Node
    /// </summary>
    public void FromServiceNode(ServiceNode node)
    {
      HostName = node.HostName;
      TCPPort = node.TCPPort.ToString();
      IsLocal = node.IsLocal;
      IsOnLine = node.IsOnline;
      IPAddress = node.IPAddress;
      ServiceName = node.ServiceName;
      ServiceType = node.ServiceType;

      var jsonData = (JsonData)JsonData.decode(node.JSON);

      BUSID = jsonData["ServiceBusID"].ToString();
      if (String.IsNullOrEmpty(BUSID))
      {
        BUSID = "FlyCopyServer";
      }
      SystemPath = ZeroConfigNode.GetPathValue(jsonData, "SystemPath");
      StartupTime = ZeroConfigNode.GetDateTimeValue(jsonData, "StartupTime");
      MACAddress = jsonData["MACAddress"].ToString();
      Version = jsonData["Version"].ToString();
      // Only the exact text "1" turns the access code on.
      AccessCode = jsonData["AccessCode"].ToString() == "1";
      LogPort = jsonData["LogPort"].ToString();
    }

    /// <summary>
    /// Unlike FlyViewerNode, this falls back to the unmasked address.
    /// </summary>
    public override string ToString()
    {
      if (!String.IsNullOrEmpty(HostName))
      {
        return HostName;
      }

      if (!String.IsNullOrEmpty(ServiceName))
      {
        return ServiceName;
      }
      return IPAddress;
    }

    /// <summary>
    /// At most two lines: host name or bus ID, then the masked address.
    /// </summary>
    public string ToDescriptionString()
    {
      string rtnStr = "";
      
      if (!String.IsNullOrEmpty(HostName))
      {
        if (!String.IsNullOrEmpty(rtnStr))
        {
          rtnStr += "\r\n";
        }
        rtnStr += HostName;
      }
      else if (!String.IsNullOrEmpty(BUSID))
      {
        if (!String.IsNullOrEmpty(rtnStr))
        {
          rtnStr += "\r\n";
        }
        rtnStr += BUSID;
      }
      if (!String.IsNullOrEmpty(IPAddress))
      {
        if (!String.IsNullOrEmpty(rtnStr))
        {
          rtnStr += "\r\n";
        }
        rtnStr += CommonTools.IpAddressMask(IPAddress);
      }

      return rtnStr;
    }
  }

}
