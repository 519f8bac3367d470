/*
 * Checks service discovery over a JSON announcement table that each test writes to a temp file and
 * names through the ZEROCONFIG_SERVICES environment variable. Each controller reads that table,
 * keeps only the entries of its own service type, and builds typed nodes from the fields and the
 * nested JSON object. QueryLocal and QueryRemote split the same entries by address, and the
 * returned lists match nodes by service name, in some kinds together with the address. Parallel
 * runs are turned off because the environment variable is shared by the whole process, and two
 * tests running at once would point it at each other's files.
 */
using System;
using System.IO;
using System.Linq;
using BELROREL.DICOMSDK.ZeroConfig;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BELROREL.DICOMSDK.Tests
{
    /// <summary>
    /// Discovery through the zero-config stand-in, over an announcement table that the tests write.
    /// </summary>
    public class ZeroConfigTests : IDisposable
    {
        /// <summary>
        /// The table has five entries: two viewers, one copy server and two login servers. The
        /// second viewer is remote and offline, with an empty host name, an empty bus ID and access
        /// code "true". The copy server gives its access code as a number. The first login uses the
        /// key StartupDate rather than StartupTime. In this verbatim string each doubled quote is
        /// one quote, and each path separator is eight backslashes that JSON decoding halves to
        /// four. The path assertions still expect single separators, so the reader removes the
        /// remaining escaping.
        /// </summary>
        private const string Table = @"[
  { ""HostName"": ""viewer-a"", ""IPAddress"": ""127.0.0.1"", ""TCPPort"": 6201, ""IsOnline"": true,
    ""ServiceName"": ""Viewer A"", ""ServiceType"": ""belrorel,FlyViewerServer"",
    ""JSON"": { ""ApplicationID"": ""Reading Room"", ""ServiceBusID"": ""FV-1"", ""SystemPath"": ""C:\\\\\\\\FlyViewer\\\\\\\\bin"",
      ""StartupTime"": ""2026-12-01 08:30:00"", ""MACAddress"": ""02:00:00:00:00:01"", ""Version"": ""3.2"",
      ""AccessCode"": ""1"", ""LogPort"": ""6202"" } },
  { ""HostName"": """", ""IPAddress"": ""198.51.100.7"", ""TCPPort"": 6201, ""IsOnline"": false,
    ""ServiceName"": ""Viewer B"", ""ServiceType"": ""belrorel,FlyViewerServer"",
    ""JSON"": { ""ServiceBusID"": """", ""AccessCode"": ""true"" } },
  { ""HostName"": ""copy-a"", ""IPAddress"": ""127.0.0.1"", ""TCPPort"": 6301, ""IsOnline"": true,
    ""ServiceName"": ""Copy A"", ""ServiceType"": ""belrorel,FlyCopy"",
    ""JSON"": { ""ServiceBusID"": """", ""AccessCode"": 1, ""StartupTime"": ""2026-12-03 07:00:00"", ""Version"": ""2.0"" } },
  { ""HostName"": ""login-a"", ""IPAddress"": ""127.0.0.1"", ""TCPPort"": 6401, ""IsOnline"": true,
    ""ServiceName"": ""Login A"", ""ServiceType"": ""belrorel,Login"",
    ""JSON"": { ""ServiceBusID"": """", ""StartupDate"": ""2026-12-04 06:45:00"", ""SystemPath"": ""D:\\\\\\\\Login"" } },
  { ""HostName"": ""login-b"", ""IPAddress"": ""198.51.100.8"", ""TCPPort"": 6401, ""IsOnline"": true,
    ""ServiceName"": ""Login B"", ""ServiceType"": ""belrorel,Login"", ""JSON"": { ""ServiceBusID"": ""LS-2"" } }
]";

        /// <summary>
        /// A GUID name keeps each test's table apart from the others and from leftover files.
        /// </summary>
        private readonly string _tablePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

        /// <summary>
        /// xUnit builds a new instance for every test, so each test writes a fresh table and points
        /// the variable at it before it runs.
        /// </summary>
        public ZeroConfigTests()
        {
            File.WriteAllText(_tablePath, Table);
            Environment.SetEnvironmentVariable("ZEROCONFIG_SERVICES", _tablePath);
        }

        public void Dispose()
        {
            // The variable is cleared before the file is deleted, so no controller is left
            // pointing at a missing path.
            Environment.SetEnvironmentVariable("ZEROCONFIG_SERVICES", null);
            File.Delete(_tablePath);
        }

        [Fact]
        public void FlyViewerServersAreFoundAndFilledFromTheirAnnouncements()
        {
            var controler = new FlyViewerZeroConfigControler();
            Assert.True(controler.Confirm());
            // The order asserted below is the table order, and the entries of other service types
            // are left out.
            var nodes = controler.Query().Cast<FlyViewerNode>().ToList();

            Assert.Equal(new[] { "Viewer A", "Viewer B" }, nodes.Select(n => n.ServiceName));
            var a = nodes[0];
            Assert.Equal("viewer-a", a.HostName);
            // The port is kept as text, not as a number.
            Assert.Equal("6201", a.TCPPort);
            Assert.Equal("Reading Room", a.ApplicationID);
            Assert.Equal("FV-1", a.BUSID);
            Assert.Equal(@"C:\FlyViewer\bin", a.SystemPath);
            // StartupTime is parsed from the date-and-time text in the nested object.
            Assert.Equal(new DateTime(2026, 12, 1, 8, 30, 0), a.StartupTime);
            Assert.Equal("3.2", a.Version);
            Assert.Equal("6202", a.LogPort);
            Assert.True(a.AccessCode);
            Assert.True(a.IsLocal);
            Assert.True(a.IsOnLine);
            Assert.Equal("belrorel,FlyViewerServer", a.ServiceType);
        }

        [Fact]
        public void LocalAndRemoteQueriesSplitByAddress()
        {
            var flyViewer = new FlyViewerZeroConfigControler();
            Assert.Equal(new[] { "Viewer A" }, flyViewer.QueryLocal().Cast<FlyViewerNode>().Select(n => n.ServiceName));
            var remote = flyViewer.QueryRemote().Cast<FlyViewerNode>().Single();
            Assert.Equal("Viewer B", remote.ServiceName);
            Assert.False(remote.IsLocal);
            Assert.False(remote.IsOnLine);

            var login = new LoginZeroConfigControler();
            Assert.Equal("Login A", login.QueryLocal().Cast<LoginNode>().Single().ServiceName);
            Assert.Equal("Login B", login.QueryRemote().Cast<LoginNode>().Single().ServiceName);
            // The only copy server is local, so the remote query comes back empty.
            Assert.Empty(new FlyCopyNodeZeroConfigControler().QueryRemote());
        }

        [Fact]
        public void FlyCopyServersAreFoundAndFilledFromTheirAnnouncements()
        {
            var controler = new FlyCopyNodeZeroConfigControler();
            Assert.True(controler.Confirm());
            var node = controler.Query().Cast<FlyCopyNode>().Single();

            Assert.Equal("Copy A", node.ServiceName);
            Assert.Equal("6301", node.TCPPort);
            Assert.Equal("2.0", node.Version);
            Assert.Equal(new DateTime(2026, 12, 3, 7, 0, 0), node.StartupTime);
            // A number 1 reads as the text "1".
            Assert.True(node.AccessCode);
            Assert.Equal("copy-a", controler.QueryLocal().Cast<FlyCopyNode>().Single().HostName);
        }

        [Fact]
        public void LoginServersComeAsLoginNodesFromEveryQuery()
        {
            var controler = new LoginZeroConfigControler();
            Assert.True(controler.Confirm());
            var nodes = controler.Query().Cast<LoginNode>().ToList();

            Assert.Equal(new[] { "Login A", "Login B" }, nodes.Select(n => n.ServiceName));
            // Login nodes read their start from the StartupDate key, which the viewer and copy
            // entries don't use.
            Assert.Equal(new DateTime(2026, 12, 4, 6, 45, 0), nodes[0].StartupDate);
            Assert.Equal(@"D:\Login", nodes[0].SystemPath);
            Assert.Equal("LS-2", nodes[1].BUSID);

            // The local and remote lists are filled from the announcements too, and can be searched.
            var local = controler.QueryLocal();
            // A plain ZeroConfigNode with only a service name is enough to search a login list,
            // since the name is the only thing matched.
            var probe = new ZeroConfigNode { ServiceName = "Login A" };
            Assert.True(local.Exist(probe));
            Assert.Equal(@"D:\Login", local.Get(probe).SystemPath);
            Assert.Equal("6401", local.Get(probe).TCPPort);
            Assert.Equal("LS-2", controler.QueryRemote().Get(new ZeroConfigNode { ServiceName = "Login B" }).BUSID);
        }

        [Fact]
        public void AnEmptyBusIdFallsBackToTheServerKind()
        {
            // The remote viewer, the copy server and the first login all have an empty bus ID.
            // Each falls back to the name of its server kind.
            Assert.Equal("FlyViewerServer", new FlyViewerZeroConfigControler().QueryRemote().Cast<FlyViewerNode>().Single().BUSID);
            Assert.Equal("FlyCopyServer", new FlyCopyNodeZeroConfigControler().Query().Cast<FlyCopyNode>().Single().BUSID);
            Assert.Equal("LoginServer", new LoginZeroConfigControler().Query().Cast<LoginNode>().First().BUSID);
        }

        [Fact]
        public void OnlyTheText1TurnsTheAccessCodeOn()
        {
            var remote = new FlyViewerZeroConfigControler().QueryRemote().Cast<FlyViewerNode>().Single();
            // "true" turns it off, and so does a missing key.
            Assert.False(remote.AccessCode);
            // A missing start time reads as DateTime.MinValue, and a missing path reads as "".
            Assert.Equal(DateTime.MinValue, remote.StartupTime);
            Assert.Equal("", remote.SystemPath);
        }

        [Fact]
        public void NodesShowTheirHostNameAndAMaskedAddress()
        {
            var viewers = new FlyViewerZeroConfigControler().Query().Cast<FlyViewerNode>().ToList();
            Assert.Equal("viewer-a", viewers[0].ToString());
            // The first line is the application ID when there is one, and the kind name otherwise.
            // After "\r\n" comes the address, with each character of its first two dotted parts
            // replaced by '*'.
            Assert.Equal("Reading Room\r\n***.*.0.1", viewers[0].ToDescriptionString());
            // Without a host name the FlyViewer node shows the masked address.
            Assert.Equal("***.**.100.7", viewers[1].ToString());
            Assert.Equal("FlyViewerServer\r\n***.**.100.7", viewers[1].ToDescriptionString());

            var copy = new FlyCopyNodeZeroConfigControler().Query().Cast<FlyCopyNode>().Single();
            Assert.Equal("copy-a", copy.ToString());
            // The copy description starts with the host name. Once the host name is emptied,
            // ToString falls back to the service name and the description falls back to the kind
            // name.
            Assert.Equal("copy-a\r\n***.*.0.1", copy.ToDescriptionString());
            copy.HostName = "";
            Assert.Equal("Copy A", copy.ToString());
            Assert.Equal("FlyCopyServer\r\n***.*.0.1", copy.ToDescriptionString());

            Assert.Equal("login-a", new LoginZeroConfigControler().Query().Cast<LoginNode>().First().ToString());

            // An address without dots, such as IPv6, is masked whole.
            Assert.Equal("*******", new FlyViewerNode { IPAddress = "fe80::1" }.ToString());
        }

        [Fact]
        public void FlyViewerListsMatchOnTrimmedAddressAndServiceName()
        {
            var list = new FlyViewerZeroConfigControler().Query();
            // Viewer lists trim both the address and the service name before comparing, so the
            // padded probe still matches.
            var probe = new FlyViewerNode { IPAddress = " 127.0.0.1 ", ServiceName = "Viewer A " };
            Assert.True(list.Exist(probe));
            Assert.Equal("viewer-a", list.Get(probe).HostName);
            // A different address with the same name does not match, so viewers match on address
            // and name together.
            Assert.False(list.Exist(new FlyViewerNode { IPAddress = "127.0.0.2", ServiceName = "Viewer A" }));
            Assert.Null(list.Get(null));

            // Update swaps in the probe for the entry it matches. The count stays 2, and Get then
            // returns the probe object itself.
            Assert.True(list.Update(probe));
            Assert.Equal(2, list.Count);
            Assert.Same(probe, list.Get(probe));
            // A node that matches no entry makes Update return false.
            Assert.False(list.Update(new FlyViewerNode { ServiceName = "Other" }));
        }

        [Fact]
        public void FlyCopyAndLoginListsMatchOnTheExactServiceName()
        {
            var copies = new FlyCopyNodeZeroConfigControler().Query();
            // Copy lists match on the service name alone, so a different address still matches,
            // but a trailing space does not.
            var probe = new FlyCopyNode { ServiceName = "Copy A", IPAddress = "10.0.0.1" };
            Assert.True(copies.Exist(probe));
            Assert.False(copies.Exist(new FlyCopyNode { ServiceName = "Copy A " }));
            // The matched entry is replaced, not added, so the list still holds a single node.
            Assert.True(copies.Update(probe));
            Assert.Same(probe, copies.Get(probe));
            Assert.Single(copies);

            var logins = new LoginZeroConfigControler().Query();
            Assert.True(logins.Exist(new ZeroConfigNode { ServiceName = "Login B" }));
            Assert.Equal("login-b", logins.Get(new ZeroConfigNode { ServiceName = "Login B" }).HostName);
            // Name matching is case-sensitive, so a lower-case name finds nothing.
            Assert.Null(logins.Get(new ZeroConfigNode { ServiceName = "login b" }));
        }

        [Fact]
        public void AMissingTableIsNotConfirmedAndFindsNothing()
        {
            // Pointing the variable at a path with no file makes Confirm false, and every query
            // from any controller comes back empty rather than failing.
            Environment.SetEnvironmentVariable("ZEROCONFIG_SERVICES", _tablePath + ".missing");
            var controler = new FlyViewerZeroConfigControler();
            Assert.False(controler.Confirm());
            Assert.Empty(controler.Query());
            Assert.Empty(controler.QueryLocal());
            Assert.Empty(new LoginZeroConfigControler().QueryRemote());
        }
    }
}
