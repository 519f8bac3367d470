/*
 * Represents a discovered login service. It copies network fields from a ServiceNode and reads the
 * bus id, system path, startup date, MAC address and version from its JSON payload.
 */
using System;
using BELROREL.DICOMSDK.ServiceBusMessage.Json;
using BELROREL.ZeroConfig;
using XMLConfigLibrary;

namespace BELROREL.DICOMSDK.ZeroConfig
{
  public class LoginNode : ConfigItem, IZeroConfigNode
  {
    public DateTime StartupDate { get; set; }
    public string MACAddress { get; set; }
    public string Version { get; set; }
    public string SystemPath { get; set; }

    public LoginNode()
    {
      BUSID = "LoginServer";
    }

    /// <summary>
    /// Does not chain to the parameterless constructor, so BUSID comes only from the JSON or from
    /// its fallback below.
    /// </summary>
    public LoginNode(ServiceNode node)
    {
      FromServiceNode(node);
    }

    public string BUSID { get; set; }
    public string HostName { get; set; }
    public string IPAddress { get; set; }
    public bool IsLocal { get; set; }
    public bool IsOnLine { get; set; }

    public string ServiceName { get; set; }
    public string ServiceType { get; set; }
    public string TCPPort { get; set; }
    public bool Actived { get; set; }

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
      // An empty ServiceBusID falls back to "LoginServer", matching the parameterless default.
      if (String.IsNullOrEmpty(BUSID))
      {
        BUSID = "LoginServer";
      }
      SystemPath = ZeroConfigNode.GetPathValue(jsonData, "SystemPath");
      // Reads the "StartupDate" key; an unparsable value leaves DateTime.MinValue, as
      // GetDateTimeValue returns.
      StartupDate = ZeroConfigNode.GetDateTimeValue(jsonData, "StartupDate");
      MACAddress = jsonData["MACAddress"].ToString();
      Version = jsonData["Version"].ToString();
    }

    /// <summary>
    /// Display text prefers HostName, then ServiceName, then the raw, unmasked IP address.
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
  }
}
