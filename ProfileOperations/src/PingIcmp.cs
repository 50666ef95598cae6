/*
 * Checks whether a host answers an ICMP echo within a timeout. The timeout is either given by the
 * caller in milliseconds, as Ping.Send expects, or read from the configured ping setting with its
 * default.
 */
using LogUtility;
using System;
using System.Net.NetworkInformation;

namespace ProfileOperations
{
	public class PingIcmp
	{
		/// <summary>
		/// Milliseconds; stays 0 if reading the configuration fails.
		/// </summary>
		private int icmpTimeOut;

		public PingIcmp()
		{
            this.SetIcmpTimeout();
		}

		public PingIcmp(int Timeout)
		{
			this.icmpTimeOut = Timeout;
		}

		~PingIcmp()
		{
		}

        /// <summary>
        /// Sets Ping timeout
        /// </summary>
        private void SetIcmpTimeout()
        {
            try
            {
                icmpTimeOut = GenUtilsInternal.QueryConfigValue(GenUtilsInternal.NSTTimeOutSettingsNode.Ping, GenUtilsInternal.NSTTimeoutSettingsDefault.PingVal);
            }
            catch (Exception e)
            {
                Logger.WriteLog(e.Message, "SetIcmpTimeout");
            }
        }

		public bool IsReachable(string ipAddress)
		{
			try
			{
				Ping ping = new Ping();
				PingOptions pingOptions = new PingOptions();
				// Sends a single echo with a 64-byte payload and TTL 255, the largest value a TTL
				// can take.
				pingOptions.Ttl = 255;
				byte[] buffer = new byte[64];
				for (int i = 0; i < 64; i++)
				{
					buffer[i] = 170;
				}
				// Any reply status other than Success, such as a timeout, counts as unreachable.
				if (ping.Send(ipAddress, icmpTimeOut, buffer, pingOptions).Status == IPStatus.Success)
				{
					return true;
				}
			}
			catch (PingException pingexcpt)
			{
                // Ping failures, and the SocketException below, are logged and reported as
                // unreachable; other exception types are not caught here.
                Logger.WriteLog(pingexcpt.Message, "ProfileOperation-ICMP");
			}
			catch (System.Net.Sockets.SocketException socketexcpt)
			{
				// Mono reports a name it cannot resolve this way, not wrapped in a PingException.
				Logger.WriteLog(socketexcpt.Message, "ProfileOperation-ICMP");
			}
			return false;
		}
	}
}
