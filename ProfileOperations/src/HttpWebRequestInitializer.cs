/*
 * Builds a GET HttpWebRequest to a device, choosing the page path from the model number (1 or 2)
 * and the requested profile operation. The timeout is read from configuration once, in the
 * constructor, and applied to every request this instance builds. If building fails, the exception
 * message is logged and null is returned, so callers must check for null.
 */
using System;
using System.Net;

namespace ProfileOperations
{
	internal class HttpWebRequestInitializer
	{
		/// <summary>
		/// Timeout in milliseconds, the unit HttpWebRequest.Timeout uses.
		/// </summary>
		private int TimeOutValue;

		public HttpWebRequestInitializer()
		{
			this.TimeOutValue = GenUtilsInternal.QueryConfigValue(GenUtilsInternal.NSTTimeOutSettingsNode.HTTP, GenUtilsInternal.NSTTimeoutSettingsDefault.HTTPVal);
		}

		public HttpWebRequest SetHttpRequestProperties(ProfileOpCode SelectedOperation, string SelectedIPAddress, bool IsHttpsRequest, int MfpModel)
		{
			HttpWebRequest result;
			try
			{
				string text;
				if (!IsHttpsRequest)
				{
					text = "http://";
				}
				else
				{
					text = "https://";
				}
				// For a model other than 1 or 2, or an operation not listed, the path stays empty
				// and the URL is just the scheme plus the host.
				string val = "";
				if (MfpModel == 1)
				{
					switch (SelectedOperation)
					{
					case ProfileOpCode.Add:
						val = "/addressentry_desktop_nst.html";
						break;
					case ProfileOpCode.Update:
						val = "/addressentry_desktop_nst_edit.html";
						break;
					case ProfileOpCode.Delete:
						val = "/addressdelete_nst.html";
						break;
					case ProfileOpCode.Validate:
						val = "/mfpif.xml";
						break;
					}
				}
				else if (MfpModel == 2)
				{
					switch (SelectedOperation)
					{
					case ProfileOpCode.Add:
						val = "/scan_desktop_nst.html";
						break;
					case ProfileOpCode.Update:
						val = "/scan_desktop_nst_edit.html";
						break;
					case ProfileOpCode.Delete:
						val = "/delete_nst.html";
						break;
					case ProfileOpCode.Validate:
						val = "/copier_xml.html";
						break;
					}
				}
				string text2 = string.Empty;
				if (SelectedIPAddress.Contains(":"))
				{
					text2 = text + "[" + SelectedIPAddress + "]" + val;
				}
				else
				{
					text2 = text + SelectedIPAddress + val;
				}
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(text2);
				httpWebRequest.Method = "GET";
				httpWebRequest.ContentType = "application/x-www-form-urlencoded";
				httpWebRequest.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
				httpWebRequest.Headers.Add("X-SC-PROFILE", "NO-ALERT");
				httpWebRequest.KeepAlive = false;
				httpWebRequest.Timeout = this.TimeOutValue;
				result = httpWebRequest;
			}
			catch (Exception ex)
			{
				LogUtility.Logger.WriteLog(ex.Message, "SetHttpClientProperties");
				result = null;
			}
			return result;
		}
	}
}
