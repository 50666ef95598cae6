/*
 * Declares three profile notification methods with empty bodies, so calling ProfileChecked,
 * ProfileUnchecked or ProfileDeleted has no effect.
 */
using NetworkScannerToolNew;
using NetworkScannerToolNew.Localization;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
namespace NetworkScannerToolNew
{
    internal class ScannerOperationEventHandler
    {
        public void ProfileChecked()
        {
        }

        public void ProfileUnchecked()
        {
        }

        public void ProfileDeleted()
        {
        }
    }
}
