// Stand-in for the BELROREL.ZeroConfig discovery service (a server, not rebuilt): its table of
// announcements is a JSON file, from the environment variable ZEROCONFIG_SERVICES, else
// ZeroConfigServices.json in the application's base folder. It connects to no address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BELROREL.ZeroConfig
{
    public class ServiceNode
    {
        public string HostName { get; set; }
        public string IPAddress { get; set; }
        public string ServiceName { get; set; }
        public string ServiceType { get; set; }
        /// <summary>The announcement text.</summary>
        public string JSON { get; set; }
        public int TCPPort { get; set; }
        public bool IsLocal { get; set; }
        public bool IsOnline { get; set; }
    }

    public static class ZeroConfig
    {
        private static string TablePath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("ZEROCONFIG_SERVICES");
                return string.IsNullOrEmpty(path)
                    ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZeroConfigServices.json")
                    : path;
            }
        }

        /// <summary>The announcements, or null where the table can't be read.</summary>
        private static List<ServiceNode> ReadTable()
        {
            try
            {
                var reader = new JsonTextReader(new StringReader(File.ReadAllText(TablePath)))
                {
                    DateParseHandling = DateParseHandling.None
                };
                var local = NetworkInterface.GetAllNetworkInterfaces()
                    .SelectMany(nic => nic.GetIPProperties().UnicastAddresses)
                    .Select(address => address.Address).ToList();
                var nodes = new List<ServiceNode>();
                foreach (JObject entry in JArray.Load(reader))
                {
                    var json = entry["JSON"];
                    entry.Remove("JSON");
                    var node = entry.ToObject<ServiceNode>();
                    node.JSON = json == null || json.Type == JTokenType.String
                        ? (string)json
                        : json.ToString(Formatting.None);
                    System.Net.IPAddress address;
                    node.IsLocal = System.Net.IPAddress.TryParse(node.IPAddress, out address) &&
                                   (System.Net.IPAddress.IsLoopback(address) || local.Contains(address));
                    nodes.Add(node);
                }
                return nodes;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool Confirm()
        {
            return ReadTable() != null;
        }

        public static int Query(string typeID, List<ServiceNode> nodes)
        {
            return Select(typeID, nodes, node => true);
        }

        public static int QueryLocal(string typeID, List<ServiceNode> nodes)
        {
            return Select(typeID, nodes, node => node.IsLocal);
        }

        public static int QueryRemote(string typeID, List<ServiceNode> nodes)
        {
            return Select(typeID, nodes, node => !node.IsLocal);
        }

        private static int Select(string typeID, List<ServiceNode> nodes, Func<ServiceNode, bool> where)
        {
            var found = (ReadTable() ?? new List<ServiceNode>())
                .Where(node => node.ServiceType == typeID && where(node)).ToList();
            nodes.AddRange(found);
            return found.Count;
        }
    }
}
