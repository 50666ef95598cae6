using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Windows;

namespace Microsoft.Shell
{
    /// <summary>
    /// Keeps one instance per user: the first holds a named mutex, a later one hands its
    /// command-line arguments to the first through an IPC channel and ends.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : class, ISingleInstanceApp
    {
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            return SingleInstance.Initialize(uniqueName);
        }

        public static void Cleanup()
        {
            SingleInstance.Cleanup();
        }
    }

    public static class SingleInstance
    {
        private const string RemoteServiceName = "SingleInstanceApplicationService";
        private static Mutex singleInstanceMutex;
        private static string channelName;
        private static IpcServerChannel channel;

        internal static bool Initialize(string uniqueName)
        {
            channelName = uniqueName + "_" + Environment.UserName;
            bool firstInstance;
            Mutex mutex = new Mutex(true, channelName, out firstInstance);
            if (firstInstance)
            {
                singleInstanceMutex = mutex;
            }
            else
            {
                mutex.Close();
                SignalFirstInstance(Environment.GetCommandLineArgs());
            }
            return firstInstance;
        }

        /// <summary>
        /// Opens the channel on which the first instance receives the arguments of later ones.
        /// </summary>
        public static void Make()
        {
            if (channel != null || singleInstanceMutex == null)
            {
                return;
            }
            channel = new IpcServerChannel(channelName, channelName);
            ChannelServices.RegisterChannel(channel, false);
            RemotingServices.Marshal(new IPCRemoteService(), RemoteServiceName);
        }

        internal static void Cleanup()
        {
            if (channel != null)
            {
                ChannelServices.UnregisterChannel(channel);
                channel = null;
            }
            if (singleInstanceMutex != null)
            {
                singleInstanceMutex.ReleaseMutex();
                singleInstanceMutex.Close();
                singleInstanceMutex = null;
            }
        }

        private static void SignalFirstInstance(IList<string> args)
        {
            try
            {
                if (ChannelServices.GetChannel("ipc client") == null)
                {
                    ChannelServices.RegisterChannel(new IpcClientChannel(), false);
                }
                IPCRemoteService firstInstance = (IPCRemoteService)RemotingServices.Connect(typeof(IPCRemoteService),
                    "ipc://" + channelName + "/" + RemoteServiceName);
                firstInstance.InvokeFirstInstance(args);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SignalFirstInstance()");
            }
        }

        private static void ActivateFirstInstance(IList<string> args)
        {
            Application application = Application.Current;
            if (application is ISingleInstanceApp)
            {
                application.Dispatcher.BeginInvoke(new Action(() => ((ISingleInstanceApp)application).SignalExternalCommandLineArgs(args)));
            }
        }

        private class IPCRemoteService : MarshalByRefObject
        {
            public void InvokeFirstInstance(IList<string> args)
            {
                ActivateFirstInstance(args);
            }

            public override object InitializeLifetimeService()
            {
                return null;
            }
        }
    }
}
