/*
 * Holds one discovered FlyViewer service: network fields copied from a ServiceNode plus values
 * decoded from its JSON payload. It also carries compression settings and an edit flag that
 * discovery never sets. ToString and ToDescriptionString build display text and mask the address
 * through CommonTools.IpAddressMask.
 */
using System;
using BELROREL.DICOMSDK.ServiceBusMessage.Json;
using BELROREL.ZeroConfig;
using XMLConfigLibrary;

namespace BELROREL.DICOMSDK.ZeroConfig
{
  public class FlyViewerNode : ConfigItem, IZeroConfigNode
  {
    private bool _canEdit;

    private string _serviceName;
    public static int[] PosToRatio = {100, 50, 40, 30, 20, 15, 10, 8, 6, 4, 2};

    public DateTime StartupTime { get; set; }
    public string MACAddress { get; set; }
    public string Version { get; set; }
    public string SystemPath { get; set; }
    public bool AccessCode { get; set; }
    public string AccessPassword { get; set; }
    public string LogPort { get; set; }
    public bool Actived { get; set; }
    public CompressType CompressType { get; set; }
    public int CompressRatio { get; set; }

    public string ApplicationID { get; set; }

    /// <summary>
    /// Runs the parameterless constructor first, so CompressType and CompressRatio keep their
    /// defaults because FromServiceNode never assigns them.
    /// </summary>
    public FlyViewerNode(ServiceNode node)
      : this()
    {
      FromServiceNode(node);
    }

    public FlyViewerNode()
    {
      AccessCode = true;
      BUSID = "FlyViewerServer";
      IPAddress = "127.0.0.1";
      CompressType = CompressType.LosslessCompress;
      CompressRatio = 8;
    }

    public string BUSID { get; set; }
    public string HostName { get; set; }
    public string IPAddress { get; set; }
    public bool IsLocal { get; set; }
    public bool IsOnLine { get; set; }

    public string ServiceName
    {
      get { return String.IsNullOrEmpty(_serviceName) ? (BUSID + " " + IPAddress) : _serviceName; }
      set { _serviceName = value; }
    }

    public string ServiceType { get; set; }

    public string TCPPort { get; set; }

    public bool GetEditSign()
    {
      return _canEdit;
    }

    public void SetEditSign(bool value)
    {
      _canEdit = value;
    }

    public void FromServiceNode(ServiceNode node)
    {
      HostName = node.HostName;
      TCPPort = node.TCPPort.ToString();
      IsLocal = node.IsLocal;
      IsOnLine = node.IsOnline;
      IPAddress = node.IPAddress;
      ServiceName = node.ServiceName;
      ServiceType = node.ServiceType;

      var jsonData = (JsonData) JsonData.decode(node.JSON);

      ApplicationID = jsonData["ApplicationID"].ToString();
      BUSID = jsonData["ServiceBusID"].ToString();
      // An empty ServiceBusID in the JSON restores the same default bus id the parameterless
      // constructor sets.
      if (String.IsNullOrEmpty(BUSID))
      {
        BUSID = "FlyViewerServer";
      }
      SystemPath = ZeroConfigNode.GetPathValue(jsonData, "SystemPath");
      StartupTime = ZeroConfigNode.GetDateTimeValue(jsonData, "StartupTime");
      MACAddress = jsonData["MACAddress"].ToString();
      Version = jsonData["Version"].ToString();
      // Only the exact text "1" keeps AccessCode on; any other value turns off the true default.
      AccessCode = jsonData["AccessCode"].ToString() == "1";
      LogPort = jsonData["LogPort"].ToString();
    }

    /// <summary>
    /// Prefers HostName, then the masked IP, then ServiceName. With neither host nor address set,
    /// ServiceName's fallback becomes BUSID followed by a trailing space.
    /// </summary>
    public override string ToString()
    {
      if (!String.IsNullOrEmpty(HostName))
      {
        return HostName;
      }

      else if (!String.IsNullOrEmpty(IPAddress))
      {
        return CommonTools.IpAddressMask(IPAddress);
      }
      return ServiceName;
    }

    public string ToDescriptionString()
    {
      string rtnStr = "";

      if (!String.IsNullOrEmpty(ApplicationID))
      {
        if (!String.IsNullOrEmpty(rtnStr))
        {
          rtnStr += "\r\n";
        }
        rtnStr += ApplicationID;
      }
      else if (!String.IsNullOrEmpty(HostName))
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
