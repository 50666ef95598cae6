/*
 * Translates C strftime-style date patterns such as "%m-%d-%Y" into .NET custom date format
 * strings such as "MM-dd-yyyy" through a fixed table of 23 pairs. ConvertDateFormattoNST50 scans
 * every row and returns the mapped pattern when the input matches exactly, otherwise an empty
 * string.
 */
using System;
using LogUtility;

namespace NSTProfileUpgrader
{
    class ScanFileDateFormatConversion
    {
        /// <summary>
        /// Pairs one source pattern with its target pattern; %b, %B and %a map to MMM, MMMM and
        /// ddd, that is abbreviated month, full month and abbreviated weekday name.
        /// </summary>
        public struct DATEFORMAT_TBL
        {
            public string nst35DateFormat;
            public string nst50DateFormat;

            public DATEFORMAT_TBL(string nst35Format, string nst50Format)
            {
                this.nst35DateFormat = nst35Format;
                this.nst50DateFormat = nst50Format;
            }
        }

        /*Table for converting nst3.5 date format to nst5.0 date format*/
        public static DATEFORMAT_TBL[] g_DateFormatTbl =
            {
	      new DATEFORMAT_TBL("%m-%d-%Y","MM-dd-yyyy"),
	      new DATEFORMAT_TBL("%m-%d-%y","MM-dd-yy"),
	      new DATEFORMAT_TBL("%Y-%m-%d","yyyy-MM-dd"),
	      new DATEFORMAT_TBL("%Y-%d-%m","yyyy-dd-MM"),
	      new DATEFORMAT_TBL("%y-%m-%d","yy-MM-dd"),
	      new DATEFORMAT_TBL("%y-%d-%m","yy-dd-MM"),
	      new DATEFORMAT_TBL("%d-%m-%Y","dd-MM-yyyy"),
	      new DATEFORMAT_TBL("%d-%m-%y","dd-MM-yy"),
	      new DATEFORMAT_TBL("%b-%d-%Y","MMM-dd-yyyy"),
	      new DATEFORMAT_TBL("%b-%d-%y","MMM-dd-yy"),
	      new DATEFORMAT_TBL("%d-%b-%y","dd-MMM-yy"),
	      new DATEFORMAT_TBL("%B-%d-%Y","MMMM-dd-yyyy"),
	      new DATEFORMAT_TBL("%B-%d-%y","MMMM-dd-yy"),
	      new DATEFORMAT_TBL("%d-%B-%y","dd-MMMM-yy"),
	      new DATEFORMAT_TBL("%Y-%b-%d","yyyy-MMM-dd"),
	      new DATEFORMAT_TBL("%y-%b-%d","yy-MMM-dd"),
	      new DATEFORMAT_TBL("%y-%d-%b","yy-dd-MMM"),
	      new DATEFORMAT_TBL("%Y-%B-%d","yyyy-MMMM-dd"),
	      new DATEFORMAT_TBL("%y-%B-%d","yy-MMMM-dd"),
	      new DATEFORMAT_TBL("%y-%d-%B","yy-dd-MMMM"),
	      new DATEFORMAT_TBL("%a-%b-%d-%Y","ddd-MMM-dd-yyyy"),
	      new DATEFORMAT_TBL("%a-%b-%d-%y","ddd-MMM-dd-yy"),
	      new DATEFORMAT_TBL("%a-%d-%b-%y","ddd-dd-MMM-yy")
	    };

        public static int DateFormatTblSize = g_DateFormatTbl.Length;

        /// <summary>
        /// Matching is whole-string and case-sensitive, so "%d-%m-%Y" yields "dd-MM-yyyy" but
        /// "%D-%M-%Y" or "%d/%m/%Y" yields "".
        /// </summary>
        public static string ConvertDateFormattoNST50(string inputDate)
        {
            string retStr = string.Empty;

            try
            {
                for (int count = 0; count < DateFormatTblSize; count++)
                {
                    string nst35format = g_DateFormatTbl[count].nst35DateFormat;
                    // Equals is called on the table value, so a null inputDate simply fails to
                    // match and "" is returned.
                    if (nst35format.Equals(inputDate))
                    {
                        retStr = g_DateFormatTbl[count].nst50DateFormat;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "ConvertDateFormattoNST50()");
            }

            return retStr;
        }
    }
}
