/*
 * Hosts the FTP server that receives scanned files and hands each finished upload to a scan flow.
 * Main wires the server library to a local file system at the FTP root, logs users in through
 * UserStore, and adds a command middleware and a per-connection event observer. It then starts the
 * host and loops on the periodic profile update. The middleware and the observer share the flow id
 * through each connection's Features under typeof(ScanFlowMiddleware): the middleware stores it
 * from the path, and ScanReceiver reads it when a STOR transfer ends.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Claims;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using DrataVo;
using FTPServer.BusinessLogic;
using FTPServer.EVTEDORBusinessLogic;
using FTPServer.NSTBusinessLogic;
using FubarDev.FtpServer;
using FubarDev.FtpServer.AccountManagement;
using FubarDev.FtpServer.Commands;
using FubarDev.FtpServer.Events;
using FubarDev.FtpServer.FileSystem.DotNet;
using FubarDev.FtpServer.Features;
using Microsoft.Extensions.DependencyInjection;
using SerializeManager;

namespace FTPServer
{
    /// <summary>
    /// The FTP server process that scanners send their scans to.
    /// </summary>
    public static class Program
    {
        internal const string NSTVERSION = "2.0.10";

        [STAThread]
        public static void Main(string[] args)
        {
            NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(FileHelper.GetNstAppDataPath(NSTVERSION, "NSTData.xml", true), typeof(NSTData)) as NSTData;
            // A missing file, or a port of zero or less, falls back to 4687.
            int port = (nstData != null && nstData.Service.Port > 0) ? nstData.Service.Port : 4687;

            ServiceCollection services = new ServiceCollection();
            services.Configure<FtpServerOptions>(opt => opt.Port = port);
            // The lambda runs when the options are first built, not here, so the root folder is
            // looked up during server setup.
            services.Configure<DotNetFileSystemOptions>(opt => opt.RootPath = new EVTEDORUtility().GetFTPRootFolderPathFromSettingsXMLFile());
            services.AddFtpServer(builder => builder.UseDotNetFileSystem());
            services.AddSingleton<IMembershipProvider, UserStoreMembershipProvider>();
            services.AddSingleton<IFtpCommandMiddleware, ScanFlowMiddleware>();
            ServiceProvider provider = services.BuildServiceProvider();
            // This fires once per new connection, so each connection gets its own ScanReceiver and
            // its own pending-file state. The connection must also implement IObservable of
            // connection events, or the cast throws.
            provider.GetRequiredService<IFtpServer>().ConfigureConnection += (sender, e) => ((IObservable<IFtpConnectionEvent>)e.Connection).Subscribe(new ScanReceiver(e.Connection));
            provider.GetRequiredService<IFtpServerHost>().StartAsync(CancellationToken.None).Wait();

            PeriodicProfileUpdateLogic periodicProfileUpdate = new PeriodicProfileUpdateLogic();
            // The interval is read once. A value of zero or less makes the thread sleep forever,
            // so the process keeps serving FTP but never runs a profile update.
            int interval = periodicProfileUpdate.GetTimerForPeriodicProfileUpdate();
            while (true)
            {
                Thread.Sleep(interval > 0 ? interval : Timeout.Infinite);
                periodicProfileUpdate.ExecutePeriodicProfileUpdate();
            }
        }
    }

    /// <summary>
    /// Logs FTP users in through <see cref="UserStore.Validate"/>.
    /// </summary>
    public class UserStoreMembershipProvider : IMembershipProvider
    {
        public Task<MemberValidationResult> ValidateUserAsync(string username, string password)
        {
            BusinessLogic.User user = UserStore.Validate(username, password);
            if (user == null)
            {
                return Task.FromResult(new MemberValidationResult(MemberValidationStatus.InvalidLogin));
            }
            ClaimsIdentity identity = new ClaimsIdentity(new[] { new Claim(ClaimsIdentity.DefaultNameClaimType, user.Username) }, "NST");
            return Task.FromResult(new MemberValidationResult(MemberValidationStatus.AuthenticatedUser, new ClaimsPrincipal(identity)));
        }
    }

    /// <summary>
    /// The scanner sends to the folder its profile names ("uri:scan/nst@@f={FLOW}@h=..."):
    /// remembers the flow for the connection and stores the file in the FTP root instead.
    /// </summary>
    public class ScanFlowMiddleware : IFtpCommandMiddleware
    {
        private static readonly Regex ProcessDir = new Regex(@"^.*@@f=\{?([^}@/]*)\}?[^/]*/?(.*)$");

        public Task InvokeAsync(FtpExecutionContext context, FtpCommandExecutionDelegate next)
        {
            Match match = ProcessDir.Match(context.Command.Argument ?? string.Empty);
            if (match.Success)
            {
                // The latest match overwrites the flow id, and commands without a marker leave it
                // as it was.
                context.Connection.Features[typeof(ScanFlowMiddleware)] = match.Groups[1].Value;
                FtpCommand command = new FtpCommand(context.Command.Name, match.Groups[2].Value.Length > 0 ? match.Groups[2].Value : "/");
                context = new FtpExecutionContext(new FtpContext(command, context.ServerCommandWriter, context.Connection), context.CommandHandler, context.CommandAborted);
            }
            return next(context);
        }
    }

    /// <summary>
    /// Hands each file a scanner has finished sending to the flow of its profile.
    /// </summary>
    public class ScanReceiver : IObserver<IFtpConnectionEvent>
    {
        private readonly IFtpConnection connection;
        private string scannedFile;

        public ScanReceiver(IFtpConnection ftpConnection)
        {
            connection = ftpConnection;
        }

        public void OnNext(IFtpConnectionEvent value)
        {
            FtpConnectionDataTransferStartedEvent started = value as FtpConnectionDataTransferStartedEvent;
            DotNetDirectoryEntry folder = connection.Features.Get<IFileSystemFeature>().CurrentDirectory as DotNetDirectoryEntry;
            if (started != null && started.Command.Name == "STOR" && folder != null)
            {
                // Only the file name of the STOR argument is kept and joined to the current
                // directory, so any path in the argument is dropped.
                scannedFile = Path.Combine(folder.DirectoryInfo.FullName, Path.GetFileName(started.Command.Argument));
            }
            string flowId = connection.Features[typeof(ScanFlowMiddleware)] as string;
            // A file is handed off only when a transfer stops, a STOR path is pending, a flow id
            // has been seen and the file exists on disk.
            if (value is FtpConnectionDataTransferStoppedEvent && scannedFile != null && flowId != null && File.Exists(scannedFile))
            {
                // The path is copied to a local because the field is cleared below, possibly
                // before the task runs, so the lambda must not read the field.
                string file = scannedFile;
                string scannerIP = ((IPEndPoint)connection.Features.Get<IConnectionFeature>().RemoteEndPoint).Address.ToString();
                NstConfigEntry nstConfig = XmlHelper.DeserializeFromFileWithIPSyncObj(FileHelper.GetNstAppDataPath(Program.NSTVERSION, "NstConfig.xml", true), typeof(NstConfigEntry)) as NstConfigEntry;
                // NstConfig.xml is reread for every file, so a change to the keep-original setting
                // applies to the next scan.
                bool keepCopy = nstConfig != null && nstConfig.nstConfig.keepOriginal;
                // The task is not awaited: the event handler returns at once and the flow runs on
                // the thread pool.
                Task.Run(() => new SharpFlowLgcy().Execute(file, string.Empty, flowId, keepCopy, scannerIP, null));
                scannedFile = null;
            }
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }
    }
}
