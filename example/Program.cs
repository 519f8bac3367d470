/*
 * A two-command console tool. discover asks each of the three zero-config controllers for its
 * nodes and prints them; export picks an ExportTools routine from the output file's extension and
 * prints the result with the error text. Main returns 0 on success, 1 on a failed export, and 2
 * after printing usage for any other argument list.
 */
using System;
using System.Collections;
using System.IO;
using BELROREL.DICOMSDK.Common;
using BELROREL.DICOMSDK.ImageObjects;
using BELROREL.DICOMSDK.ImageObjects.Commons;
using BELROREL.DICOMSDK.ZeroConfig;

namespace BELROREL.DICOMSDK.Example
{
    /// <summary>
    /// discover: lists the FlyViewer, FlyCopy and login servers that the zero-config service knows.
    /// export &lt;in.dcm&gt; &lt;out&gt; [transferSyntaxUid] [anonymous] [private]: exports by the out name's extension.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// These are checked only after the image formats fail to match, and the extension is
        /// lowercased first, so "MP4" counts too.
        /// </summary>
        private static readonly string[] MovieExtensions = { "avi", "mp4", "mov" };

        public static int Main(string[] args)
        {
            // discover must be the only argument; any extra word falls through to the usage text.
            if (args.Length == 1 && args[0] == "discover")
            {
                Discover();
                return 0;
            }
            // export needs at least the input and output names; fewer arguments also reach the
            // usage text.
            if (args.Length >= 3 && args[0] == "export")
                return Export(args) ? 0 : 1;
            Console.WriteLine("usage: discover | export <in.dcm> <out> [transferSyntaxUid] [anonymous] [private]");
            return 2;
        }

        private static void Discover()
        {
            var flyViewer = new FlyViewerZeroConfigControler();
            // Arguments are evaluated left to right, so all four controller calls run before
            // anything for this kind is printed.
            Print("FlyViewer", flyViewer.Confirm(), flyViewer.Query(), flyViewer.QueryLocal(), flyViewer.QueryRemote());
            var flyCopy = new FlyCopyNodeZeroConfigControler();
            Print("FlyCopy", flyCopy.Confirm(), flyCopy.Query(), flyCopy.QueryLocal(), flyCopy.QueryRemote());
            var login = new LoginZeroConfigControler();
            Print("Login", login.Confirm(), login.Query(), login.QueryLocal(), login.QueryRemote());
        }

        private static void Print(string kind, bool confirm, IEnumerable query, IEnumerable local, IEnumerable remote)
        {
            Console.WriteLine("{0} Confirm: {1}", kind, confirm);
            Print("Query", query);
            Print("QueryLocal", local);
            Print("QueryRemote", remote);
        }

        private static void Print(string name, IEnumerable nodes)
        {
            // foreach casts each item to IZeroConfigNode; the as-tests below then add a detail
            // line for each node kind that has one.
            foreach (IZeroConfigNode node in nodes)
            {
                Console.WriteLine("  {0}: {1} [{2} {3}:{4} bus {5}]", name, node, node.ServiceName, node.IPAddress,
                    node.TCPPort, node.BUSID);
                var flyViewer = node as FlyViewerNode;
                // The line breaks of ToDescriptionString become " / " so each node keeps to one
                // detail line.
                if (flyViewer != null)
                    Console.WriteLine("    {0} | version {1}, started {2}, path {3}, access code {4}",
                        flyViewer.ToDescriptionString().Replace("\r\n", " / "), flyViewer.Version,
                        flyViewer.StartupTime, flyViewer.SystemPath, flyViewer.AccessCode);
                var flyCopy = node as FlyCopyNode;
                if (flyCopy != null)
                    Console.WriteLine("    {0} | version {1}, started {2}, path {3}, access code {4}",
                        flyCopy.ToDescriptionString().Replace("\r\n", " / "), flyCopy.Version,
                        flyCopy.StartupTime, flyCopy.SystemPath, flyCopy.AccessCode);
                var login = node as LoginNode;
                if (login != null)
                    Console.WriteLine("    version {0}, started {1}, path {2}", login.Version, login.StartupDate,
                        login.SystemPath);
            }
        }

        private static bool Export(string[] args)
        {
            // Image formats go to ExportToImage and movies to ExportToMove, which refuse the ones
            // they can't write; anything else is written as DICOM.
            var extension = Path.GetExtension(args[2]).TrimStart('.');
            bool result;
            // Passing -1, -1 keeps the image's own size, as the tests get 64x48 that way. The 1
            // given to ExportToMove is frames per second, one second a frame.
            if (ImageFormatsHelper.String2ImageFormats(extension) != ImageFormats.Unknown)
                result = ExportTools.ExportToImage(args[1], args[2], -1, -1);
            else if (Array.IndexOf(MovieExtensions, extension.ToLowerInvariant()) >= 0)
                result = ExportTools.ExportToMove(args[1], args[2], 1, -1, -1);
            else
                result = ExportTools.ExportToDicom(args[1], args[2], args.Length > 3 ? args[3] : "",
                    Array.IndexOf(args, "anonymous") > 2, Array.IndexOf(args, "private") > 2);
            // ErrorDescription is printed whether or not the export succeeded.
            Console.WriteLine("Result: {0} {1}", result ? "success" : "failure", ExportTools.ErrorDescription);
            return result;
        }
    }
}
