// Stands in for ObjectSyntax, the SNMP value type of the native SharpSnmp library that the
// SNMPInvoker.VarBind structs of 004 and 007 declare as a field (never marshalled).
public struct ObjectSyntax
{
}
