/*
 * Data types for reporting the outcome of saving a profile. A value struct carries the profile
 * name, IP address, status code, URL and op code. ProfileSaveEvnt holds one such struct plus a
 * separate save-status string that defaults to empty.
 */
using System.Windows;
using System.Windows.Controls;


using NSTEvents;

namespace NSTEvents
{
   public struct ProfileSaveStatusInfo
    {
        public string ProfileName;
        public string IpAddress;
        public string StatusCode;
        public string Url;
        public string Opcode;

        public ProfileSaveStatusInfo(string profileName, string ipAddress, string status, string url, string opcode)
        {
            ProfileName = profileName;
            IpAddress = ipAddress;
            StatusCode = status;
            Url = url;
            Opcode = opcode;
        }
       
    }
    class Events
    {
        public Events()
        {
               
        }

      
    }
   public class ProfileSaveEvnt
   {

        /// <summary>
        /// Since this is a struct, it is copied on get and set, so changing a field of the returned
        /// value does not alter the stored one.
        /// </summary>
        ProfileSaveStatusInfo SavestatusInfoStruct;

        public ProfileSaveStatusInfo savestatusInfoStruct
        {
            get
            {
                return SavestatusInfoStruct;
            }
            set
            {
                SavestatusInfoStruct = value;
            }
        }

       public string ESaveStatus
       {
           get
           {
               return _eSaveStatus;
           }
           set
           {
               _eSaveStatus = value;
           }
       }

       private string _eSaveStatus = string.Empty;

       public ProfileSaveEvnt()
       {

       }
       public ProfileSaveEvnt(ProfileSaveStatusInfo savestatus)
       {
           savestatusInfoStruct = savestatus;
       }
   }
   
}
