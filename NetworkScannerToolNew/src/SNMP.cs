/*
 * Plain data holders for an SNMP protocol data unit: header fields, a community string, and
 * OID/value pairs kept as strings.
 */
using System.Collections.Generic;
namespace NetworkScannerToolNew
{
   public class Pdu
   {
      public byte PduType;
      public int RequestId;
      public int ErrorStatus;
      public int ErrorIndex;
      public string CommunityString;
      public List<VarBinding> vbList;

      public Pdu()
      {
         vbList = new List<VarBinding>();
      }
   }

   public class VarBinding
   {
      public string Oid;
      public string Value;
   }
}
