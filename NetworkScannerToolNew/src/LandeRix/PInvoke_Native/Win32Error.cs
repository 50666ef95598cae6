/*
 * Win32 error codes as unsigned values; only success (zero) is defined.
 */
namespace LandeRix.PInvoke_Native
{
    public enum Win32Error : uint
    {
        ERROR_SUCCESS = 0
    }
}
