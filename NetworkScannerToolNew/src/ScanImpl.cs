/*
 * Runs a single-session FTP server that receives scanned files. StartScan binds a listener on the
 * host address and begins one asynchronous accept. AcceptReceiveDataCallback greets the client and
 * hands the control socket to WaitForData, which reads one command per Receive, replies, and calls
 * itself for the next. PORT stores the peer's data address in mfpIPAddress and mfpPort; a later
 * STOR sets mfpFileName, and GetBinary connects out to that address and writes the file. QUIT or
 * any failure ends the session, setting the flags and the status field that StartScan checks
 * before listening again.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Timers;
using ProfileOperations;
using EncodingUtils;
using LogUtility;
using System.Threading;
using System.Threading.Tasks;



namespace NetworkScannerToolNew
{
    public class ScanImpl
    {
        #region Fields
        /// <summary>
        /// Static port for the listener. With 0 the system picks a free port, and StartScan writes
        /// the bound port back here, so later starts bind that same port.
        /// </summary>
        public static int FTPPort;
        /// <summary>
        /// Gates StartScan, which only binds while stopped. QUIT, a closed or failed session and
        /// StopFtpServer set it back to stopped.
        /// </summary>
        private status FTPstaus = status.stopped;
        int ftpTimeOut;
        private Socket _listener;
        private IAsyncResult currentAynchResult;
        #endregion

        #region Properties
        public event ScanStatusEventHandler ReceiveStarted;
        public event ScanStatusEventHandler ReceiveCompleted;
        int mfpPort;
        int iFileCount;
        public string mfpIPAddress = "";
        public string mfpFileName = "";
        string MfpCodePage;
        Socket PassiveDataSocketListner = null;
        /// <summary>
        /// Read after ReceiveCompleted. Completed is set on QUIT; failed is set on a socket error
        /// in StartScan or on any failure during the session.
        /// </summary>
        public bool IsFileReceivingCommpleted;
        public bool IsFileReceivingFailed;
        public bool IsRendering;
        private bool bPassiveMode;
        #endregion Properties

        #region Constructors

        public ScanImpl()
        {
            // Falls back to 180000 when the settings map is absent or has no FTP entry.
            if (App.NSTTimeoutSettingsMap == null || !App.NSTTimeoutSettingsMap.TryGetValue(App.NSTTimeOutSettingsNode.FTP, out ftpTimeOut))
            {
                ftpTimeOut = 180000;
            }
        }

        #endregion Constructors

        #region Methods

        #region ServerMethods
        CancellationTokenSource ctsScanCancelled;
        /// <summary>
        /// Resets the session flags and code page, then listens only if the server is stopped and a
        /// host address is found. It returns true even when no listener was started.
        /// </summary>
        public async Task<bool> StartScan()
        {
            LogUtility.Logger.WriteLog("Start of StartScan", "StartScan");
            ctsScanCancelled = new CancellationTokenSource();
            MfpCodePage = "windows-1252";
            IsFileReceivingCommpleted = false;
            IsFileReceivingFailed = false;
            bPassiveMode = false;
            if (PassiveDataSocketListner != null)
            {
                PassiveDataSocketListner.Dispose();
                PassiveDataSocketListner = null;
            }
            try
            {
                if (FTPstaus == status.stopped)
                {
                    string validHostIP = GenUtilsInternal.GetValidHostIP();
                    if (!string.IsNullOrEmpty(validHostIP))
                    {
                        IPEndPoint ep = new IPEndPoint(IPAddress.Parse(validHostIP), FTPPort);
                        _listener = new Socket(ep.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                        _listener.Bind(ep);
                        FTPPort = ((IPEndPoint)_listener.LocalEndPoint).Port;
                        _listener.Listen(100);
                        // Only this one accept is issued, so each StartScan serves a single
                        // control connection.
                        currentAynchResult = _listener.BeginAccept(AcceptReceiveDataCallback, _listener);
                        FTPstaus = status.started;
                        LogUtility.Logger.WriteLog("Start of BeginAccept", "StartScan");
                    }
                }
                return true;
            }
            catch (SocketException e)
            {
                LogUtility.Logger.WriteLog(e.Message, "StartScan");
                // Socket errors dispose the listener, mark the receive as failed, raise
                // ReceiveCompleted and rethrow the error code's name as a plain Exception.
                if (_listener != null)
                {
                    _listener.Dispose();
                }
                IsFileReceivingFailed = true;
                ReceiveCompleted(this, EventArgs.Empty);
                throw new Exception(e.SocketErrorCode.ToString());
            }
        }


        ManualResetEvent allDone = new ManualResetEvent(false);
        byte[] received_ = new byte[1024];

        //read
        async Task<bool> GetBinary(Socket sock)
        {
            // Active-mode transfer: connects to the address and port stored by the last accepted
            // PORT command. It copies every byte to mfpFileName until the peer closes the data
            // connection and Receive returns 0, then confirms with 226 on the control socket. With
            // no PORT yet, the empty address fails to parse and the method returns false.
            try
            {
                int readble = 0;
                Byte[] received = new Byte[sock.ReceiveBufferSize];

                IPEndPoint ep = new IPEndPoint(IPAddress.Parse(mfpIPAddress), mfpPort);
                Socket pasvsock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                pasvsock.Connect(ep);
                BinaryWriter w = new BinaryWriter(File.Create(mfpFileName));
                while ((readble = pasvsock.Receive(received)) > 0)
                {
                    w.Write(received, 0, readble);
                }
                w.Close();
                pasvsock.Close();
                SendMessage(sock, "226 Transfer complete \r\n");
            }
            catch (Exception se)
            {
                LogUtility.Logger.WriteLog(se.Message, "GetBinary");
                return false;
            }

            return true;
        }
        public void AcceptReceiveDataCallback(IAsyncResult ar)
        {
            LogUtility.Logger.WriteLog("Start of AcceptReceiveDataCallback", "AcceptReceiveDataCallback");
            // Ignores any completion other than the accept stored by StartScan.
            if (ar != currentAynchResult)
                return;
            IPEndPoint clientIP = new IPEndPoint(IPAddress.Any, 0);
            EndPoint tempRemoteClient = (EndPoint)clientIP;
            try
            {
                Socket sock = _listener.EndAccept(ar);
                SendMessage(sock, "220 FTP Server Ready\r\n");
                // GetBinary contains no await, so WaitForData runs the whole session here before
                // returning. The listener is closed only after the session ends, and no further
                // connection is accepted.
                WaitForData(sock);
                _listener.Close();
            }
            catch (Exception e)
            {
                LogUtility.Logger.WriteLog(e.Message, "AcceptReceiveDataCallback");
            }
        }

        public void StopFtpServer()
        {
            // Releases the listener and marks the server stopped so the next StartScan binds
            // again. An open control socket is not closed here.
            if (_listener != null)
            {
                _listener.Dispose();
                _listener.Close();
            }
            FTPstaus = status.stopped;
        }

        private string ConvertBytesToString(byte[] bytes,int sizeread)
        {
            var strargs = string.Empty;
            try
            {
                Encoding enc;
                // Trims the buffer to the bytes actually read, so detection and decoding ignore
                // the unused tail.
                Array.Resize(ref bytes, sizeread);
                try
                {
                    enc = EncodingTools.DetectInputCodepage(bytes); 
                    LogUtility.Logger.WriteLog(enc.EncodingName, "ConvertBytesToString");
                }
                catch (COMException)
                {
                    enc = Encoding.Default;
                }

                strargs = enc.GetString(bytes);
                int index = strargs.IndexOf("\r\n");
                // Keeps only the text before the first CRLF, so a buffer holding a USER line, CRLF
                // and then a PASS line yields just the USER line. A CRLF at index 0 is not cut.
                if (index > 0)
                {
                    strargs = strargs.Substring(0, index);
                }

                // Lines starting with PASS are logged with the argument masked.
                string logArgs = strargs.TrimStart().ToUpper().StartsWith("PASS") ? "PASS ****" : strargs;
                LogUtility.Logger.WriteLog("Arguments received:", logArgs);
            }
            catch(Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ConvertBytesToString");
            }
            return strargs;
        }

        private async void WaitForData(Socket socket)
        {
            // Handles one control command per call. A 0-byte Receive means the client closed the
            // connection, which ends the session. Recognized commands get a reply and unrecognized
            // ones get none; the method then calls itself unless QUIT, a failed transfer or an
            // exception returned first.
            try
            {
                int sizeread;
                Byte[] recBytes = new Byte[socket.ReceiveBufferSize];
                sizeread = socket.Receive(recBytes, 0, recBytes.Length, SocketFlags.None);
                if (sizeread == 0)
                {
                    socket.Dispose();
                    FTPstaus = status.stopped;
                    return;
                }
             
                string strargs = string.Empty;
                strargs = ConvertBytesToString(recBytes, sizeread);

                // USER, PASS, TYPE and PORT match at the start of the line; later commands match
                // anywhere in it. Because STOR is tested first, "STOR quit.tif" stores a file
                // rather than quitting.
                if (strargs.ToUpper().StartsWith("USER"))
                {
                    // Replies with 331 to any USER line and 230 to any PASS line.
                    SendMessage(socket, "331 User name ok, need password. \r\n");
                }
                else if (strargs.ToUpper().StartsWith("PASS"))
                {
                    SendMessage(socket, "230 User successfully logged in. \r\n");
                }

                else if (strargs.ToUpper().StartsWith("TYPE"))
                {
                    SendMessage(socket, "200 Type set to I\r\n");
                }

                else if (strargs.ToUpper().StartsWith("PORT"))
                {
                    string[] IPwithPORTcmd = strargs.Split(',');
                    string portIPAddress = IPwithPORTcmd[0].Replace("PORT ", "") + "." + IPwithPORTcmd[1] + "."
                        + IPwithPORTcmd[2] + "." + IPwithPORTcmd[3];
                    int porthi = Convert.ToInt32(IPwithPORTcmd[4]);
                    int portlo = Convert.ToInt32(IPwithPORTcmd[5].Replace("\r\n", ""));
                    int port = (porthi << 8) + portlo;
                    // An address is stored only when it equals the control connection's peer.
                    // Otherwise 501 is sent and the earlier address and port stay in effect.
                    if (IsControlConnectionPeer(socket, portIPAddress))
                    {
                        mfpIPAddress = portIPAddress;
                        mfpPort = port;
                        SendMessage(socket, "200 Port command successful. \r\n");
                    }
                    else
                    {
                        SendMessage(socket, "501 Illegal PORT command. \r\n");
                    }
                }
                else if (strargs.ToUpper().Contains("STOR"))
                {
                    string path = string.Empty;
                    char[] charsToTrim = {'\\', '?', '<', '>', '"', '/', ':', '|', '*' };
                    try
                    {
                        // If the path lookup throws, path stays empty and Path.Combine yields the
                        // bare name, relative to the current directory. If only the directory
                        // creation throws, path keeps its value.
                        path = SerializeManager.FileHelper.GetNstAppDataPath(new string[] { "2.0.10", "RemoteScannnedFiles" }, string.Empty, false);
                        
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                    }
                    catch (System.Exception exe)
                    {
                        LogUtility.Logger.WriteLog(exe.Message, "WaitForData");
                    }
                    System.Text.StringBuilder sbname = new System.Text.StringBuilder();
                    // Strips the verb, the CRLF and the slashes, then drops each character listed
                    // in charsToTrim. For example, "STOR scans/a:b.pdf" becomes scansab.pdf.
                    mfpFileName = strargs.Replace("STOR ", "").Replace("\r\n", "").Replace("/", "");
                    foreach(char c in mfpFileName.ToCharArray())
                    {
                        if (!charsToTrim.Contains(c))
                        {
                            sbname.Append(c);
                        }
                    }
                     mfpFileName = sbname.ToString();
                    mfpFileName = Path.Combine(path, mfpFileName);
                    // The path is recorded before the transfer starts, so it stays listed even if
                    // the transfer fails.
                    App.ReceivedFiles.Add(mfpFileName);
                    SendMessage(socket, "150 Opening BINARY mode data connection for file transfer. \r\n");

                    if (ReceiveStarted != null)
                    {
                        ReceiveStarted(this, EventArgs.Empty);
                    }
                    // A failed transfer disposes the control socket and ends the session without
                    // raising ReceiveCompleted.
                    bool bRecived = await GetBinary(socket);
                    if (bRecived == false)
                    {
                        socket.Dispose();
                        IsFileReceivingFailed = true;
                        FTPstaus = status.stopped;
                        return;
                    }
                    iFileCount++;

                }
                else if (strargs.ToUpper().Contains("CWD"))
                {
                    SendMessage(socket, "250 CWD command successful.\r\n");
                }

                else if (strargs.ToUpper().Contains("XPWD"))
                {
                    SendMessage(socket, "257 \r\n");
                }

                else if (strargs.ToUpper().Contains("PASV"))
                {
                    int PasvPort = 0;
                    bPassiveMode = true;
                    string ip = GenUtilsInternal.GetValidHostIP();
                    ip = ip.Replace(".", ",");
                    string ipplusport = "(" + ip + "," + (PasvPort / 256).ToString() + "," + (PasvPort % 256).ToString() + ").";
                    SendMessage(socket, "227 Entering Passive Mode " + ipplusport + "\r\n");
                }
                else if (strargs.ToUpper().Contains("NLST"))
                {
                    SendMessage(socket, "150 Connection Accepted \r\n");
                }

               

                else if (strargs.ToUpper().Contains("QUIT"))
                {
                    // QUIT closes the control socket and marks the server stopped. When handlers
                    // are attached, it sets the completed and rendering flags before raising
                    // ReceiveCompleted.
                    SendMessage(socket, "220 bye\r\n");
                    /*Disconnect the connected client*/
                    socket.Dispose();
                    FTPstaus = status.stopped;
                    if (bPassiveMode && PassiveDataSocketListner != null)
                    {
                        PassiveDataSocketListner.Dispose();
                        PassiveDataSocketListner = null;
                    }

                    if (ReceiveCompleted != null)
                    {
                        IsFileReceivingCommpleted = true;
                        IsRendering = true;
                        ReceiveCompleted(this, EventArgs.Empty);
                    }
                    return;
                }
            }
            catch (System.Exception exp)
            {
                // Any exception, such as a malformed PORT line, ends the session as failed, and
                // ReceiveCompleted is not raised on this path.
                LogUtility.Logger.WriteLog(exp.Message, "WaitForData");
                FTPstaus = status.stopped;
                if (bPassiveMode && PassiveDataSocketListner != null)
                {
                    PassiveDataSocketListner.Dispose();
                    PassiveDataSocketListner = null;
                }
                bPassiveMode = false;
                socket.Dispose();
                IsFileReceivingFailed = true;
                return;
            }
            // Each command adds one nested call. The chain unwinds when a call returns without
            // reaching this line.
            WaitForData(socket);
        }
        private static bool IsControlConnectionPeer(Socket sock, string address)
        {
            IPEndPoint remote = sock.RemoteEndPoint as IPEndPoint;
            IPAddress requested;
            if (remote == null || !IPAddress.TryParse(address.Trim(), out requested))
            {
                return false;
            }
            IPAddress peer = remote.Address.IsIPv4MappedToIPv6 ? remote.Address.MapToIPv4() : remote.Address;
            return requested.Equals(peer);
        }

        private void SendMessage(Socket sock, string message)
        {
            try
            {
                // Replies are sent as UTF-8. Send errors are only logged, so a dead control
                // connection is left for the next Receive to hit.
                byte[] sendMsg = Encoding.UTF8.GetBytes(message);
                byte[] buffer = new byte[1024];
                sock.Send(sendMsg, 0, sendMsg.Length, SocketFlags.None);
            }
            catch (Exception e)
            {
                LogUtility.Logger.WriteLog(e.Message, "SendMessage");
            }
        }

        #endregion ServerMethods

        #endregion Methods

        /// <summary>
        /// Server state tested by StartScan. It is started from a successful bind until QUIT, a
        /// closed or failed session, or StopFtpServer.
        /// </summary>
        enum status
        {
            started,
            stopped,

        }
    }

}
