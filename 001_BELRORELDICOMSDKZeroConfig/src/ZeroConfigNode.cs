/*
 * Serves as the plain node type, filled only from ServiceNode fields. It also supplies the static
 * JSON helpers GetDateTimeValue and GetPathValue that the other node types use when decoding
 * payloads.
 */
using XMLConfigLibrary;
using System;
using BELROREL.ZeroConfig;
using BELROREL.DICOMSDK.ServiceBusMessage.Json;
using BELROREL.ServiceBus.Controller;

namespace BELROREL.DICOMSDK.ZeroConfig
{
  public class ZeroConfigNode : ConfigItem, IZeroConfigNode
  {
    public ZeroConfigNode()
    {
      Actived = false;
      TCPPort = BUSClient.GetDefCommandPort();
      BUSID = "ZeroConfig";
    }

    /// <summary>
    /// The parameterless constructor's defaults apply first; FromServiceNode then overwrites
    /// TCPPort, while BUSID and Actived keep their defaults.
    /// </summary>
    public ZeroConfigNode(ServiceNode node)
      : this()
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
    }

    public static DateTime GetDateTimeValue(JsonData jsonData, string key)
    {
      DateTime dateTime;
      // Backslashes are stripped so escaped slashes such as "\/" parse; on failure TryParse leaves
      // DateTime.MinValue, which is returned.
      DateTime.TryParse(jsonData[key].ToString().Replace("\\", ""), out dateTime);
      return dateTime;
    }

    public static string GetPathValue(JsonData jsonData, string key)
    {
      var value = jsonData[key].ToString();

      // The loop is needed because one Replace pass only halves a run: four backslashes become
      // two, then one.
      while (value.IndexOf("\\\\", StringComparison.Ordinal) >= 0)
      {
        value = value.Replace("\\\\", "\\");
      }

      return value;
    }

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
