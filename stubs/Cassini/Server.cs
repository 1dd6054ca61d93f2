// Stand-in for Cassini.Server, the local ASP.NET web server that the courseware starts: serves the
// files under the physical path below the virtual path over HTTP on loopback (no ASP.NET: an .aspx
// file is sent as it is). Written from its callers in PritaVik.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace Cassini
{
    public class Server
    {
        private int m_nPort;
        private string m_strVirtualPath;
        private string m_strPhysicalPath;
        private TcpListener m_oListener;

        public Server(int nPort, string strVirtualPath, string strPhysicalPath)
        {
            this.m_nPort = nPort;
            this.m_strVirtualPath = strVirtualPath;
            this.m_strPhysicalPath = Path.GetFullPath(strPhysicalPath);
        }

        public string RootUrl
        {
            get
            {
                return "http://localhost:" + this.m_nPort + this.m_strVirtualPath;
            }
        }

        /// <summary>
        /// Binds the address that Program's port check tries, and answers on background threads
        /// so the program ends when its main window closes.
        /// </summary>
        public void Start()
        {
            this.m_oListener = new TcpListener(Dns.GetHostEntry("localhost").AddressList[0], this.m_nPort);
            this.m_oListener.Start();

            Thread oThread = new Thread(this.Listen);
            oThread.IsBackground = true;
            oThread.Start();
        }

        private void Listen()
        {
            while (true)
            {
                TcpClient oClient = this.m_oListener.AcceptTcpClient();
                ThreadPool.QueueUserWorkItem(this.Answer, oClient);
            }
        }

        private void Answer(object oState)
        {
            using (TcpClient oClient = (TcpClient)oState)
            using (NetworkStream oStream = oClient.GetStream())
            {
                StreamReader oReader = new StreamReader(oStream);
                // Request line, e.g. "GET /DesktopApp/Launch.aspx?bInstallerLaunch=False HTTP/1.1"
                string[] astrRequest = (oReader.ReadLine() ?? "").Split(' ');
                while (!string.IsNullOrEmpty(oReader.ReadLine()))
                {
                }

                string strFile = this.MapPath(astrRequest.Length > 1 ? astrRequest[1] : "");
                byte[] abBody;
                string strHeader;
                if (strFile != null && File.Exists(strFile))
                {
                    abBody = File.ReadAllBytes(strFile);
                    string strType = strFile.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase) ?
                        "text/html" : MimeMapping.GetMimeMapping(strFile);
                    strHeader = "HTTP/1.0 200 OK\r\nContent-Type: " + strType;
                }
                else
                {
                    abBody = Encoding.ASCII.GetBytes("Not Found");
                    strHeader = "HTTP/1.0 404 Not Found\r\nContent-Type: text/plain";
                }
                byte[] abHeader = Encoding.ASCII.GetBytes(strHeader + "\r\nContent-Length: " + abBody.Length +
                    "\r\nConnection: close\r\n\r\n");
                oStream.Write(abHeader, 0, abHeader.Length);
                oStream.Write(abBody, 0, abBody.Length);
            }
        }

        /// <summary>
        /// The file that a request's path names below the virtual path, or null when it names
        /// nothing under the physical path.
        /// </summary>
        private string MapPath(string strUrlPath)
        {
            string strPath = HttpUtility.UrlDecode(strUrlPath.Split('?')[0]);
            if (!strPath.StartsWith(this.m_strVirtualPath))
            {
                return null;
            }
            string strFile = Path.GetFullPath(Path.Combine(this.m_strPhysicalPath,
                strPath.Substring(this.m_strVirtualPath.Length).Replace('/', Path.DirectorySeparatorChar)));
            return strFile.StartsWith(this.m_strPhysicalPath) ? strFile : null;
        }
    }
}
