// Stands in for ObjectSyntax, the SNMP value type of the native SharpSnmp library that the
// SNMPInvoker.VarBind structs of NetworkScannerToolNew and NstWizardNew declare as a field (never marshalled).
public struct ObjectSyntax
{
}
