/*
 * Event data for one profile operation, carrying profile name, device address, HTTPS response
 * code, help address, Opcode and progress, all as strings.
 */
using System;

namespace ProfileOperations
{
    public class UpdateInformation : EventArgs
    {
        public string ProfileName { get; set; }

        public string IpAddress { get; set; }

        public string HttpsResponseCode { get; set; }

        public string HelpUrl { get; set; }

        public string Opcode { get; set; }

        public string ProgressValue { get; set; }
    }
}
