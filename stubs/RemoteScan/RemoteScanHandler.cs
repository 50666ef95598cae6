// Stands in for the scanner's remote-scan protocol (RemoteScan.RemoteScanHandler): it keeps the
// connection data and answers from the session's options; it sends nothing to a device.
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using RemoteScan.ScanSettings;

namespace RemoteScan
{
    public class RemoteScanHandler
    {
        public enum EXECUTE_MODE { NONE, SCAN_OK, SCAN_CANCEL }

        public static EXECUTE_MODE RemoteScanClickedBtn = EXECUTE_MODE.NONE;

        // Raised by a device job (paper jam, cancel, blank pages); no job runs here.
        public event Action<int, int> MFPErrorNotifier;

        private readonly string _ip;
        private readonly int _osaPort;
        private bool _deviceContext;

        public RemoteScanHandler(string ip, int osaPort, bool useHttps, int ftpPort, string previousMfpIp)
        {
            _ip = ip;
            _osaPort = osaPort;
        }

        /// <summary>
        /// True when the scanner's OSA port answers. No paper detection: the detected sizes stay as they are.
        /// </summary>
        public async Task<bool> GetDeviceStatus()
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    Task connect = client.ConnectAsync(_ip, _osaPort);
                    _deviceContext = await Task.WhenAny(connect, Task.Delay(2000)) == connect && client.Connected;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetDeviceStatus()");
                _deviceContext = false;
            }
            return _deviceContext;
        }

        public bool IsPaperCombinationValid(string originalSize, string sendSize, string rotation)
        {
            RemoteScanOptions options = RemoteScanSession.GetInstance().Options;
            return options.OriginalSizeOption.GetCapableOptions().ContainsKey(originalSize)
                && options.SendSizeOption.GetCapableOptions().ContainsKey(sendSize)
                && options.RotationOption.GetCapableOptions().ContainsKey(rotation);
        }

        /// <summary>
        /// No job runs on a device here, so there is none to resume.
        /// </summary>
        public Task<bool> DoResumeJob()
        {
            return Task.FromResult(false);
        }

        public Task<bool> DoCancelJob()
        {
            _deviceContext = false;
            return Task.FromResult(true);
        }

        public void SetDeviceContextFalseForce()
        {
            _deviceContext = false;
        }

        public void ReleaseUiSessionId()
        {
            RemoteScanClickedBtn = EXECUTE_MODE.NONE;
        }
    }
}
