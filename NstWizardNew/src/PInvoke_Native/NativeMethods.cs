/*
 * Declares the OLE Automation SysFreeString export, which releases a BSTR.
 */
using System;
using System.Runtime.InteropServices;

namespace NstWizardNew.PInvoke_Native
{
    internal static class NativeMethods
    {
        [DllImport("oleaut32.dll")]
        internal static extern void SysFreeString(IntPtr bstrString);
    }
}
