// Stand-in for CefSharp: names the folder that a custom scheme serves. The stand-in browser loads
// no page, so the folder is only kept.
using System.IO;

namespace CefSharp.SchemeHandler
{
    public class FolderSchemeHandlerFactory
    {
        public FolderSchemeHandlerFactory(string rootFolder, string schemeName = null, string hostName = null, string defaultPage = "index.html", FileShare fileShare = FileShare.Read)
        {
            RootFolder = rootFolder;
            SchemeName = schemeName;
            HostName = hostName;
            DefaultPage = defaultPage;
            FileShare = fileShare;
        }

        public string RootFolder { get; }

        public string SchemeName { get; }

        public string HostName { get; }

        public string DefaultPage { get; }

        public FileShare FileShare { get; }
    }
}
