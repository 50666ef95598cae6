/*
 * Shows three blank-page choices in a list inside the host OtherSettings panel and keeps the
 * current choice in the static BlankPageOption, so each new instance starts on the last choice.
 * Picking an item stores its name, then CloseWin collapses and empties the host's GdChild and
 * collapses its PolyShape, then selectionClosed is raised. Unloading the control runs CloseWin as
 * well.
 */
namespace NetworkScannerToolNew.RemoteScan
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SkipBlkPageCtrl.xaml: the blank-page choice of OtherSettings.
    /// </summary>
    public partial class SkipBlkPageCtrl : UserControl
    {
        /// <summary>
        /// The last choice ("none", "blank_page_skip" or "blank_and_back_shadow_skip"); OtherSettings saves it on OK.
        /// </summary>
        public static string BlankPageOption = string.Empty;

        public event EventHandler selectionClosed;

        private OtherSettings _OtherSet;

        public SkipBlkPageCtrl(OtherSettings OtherSet)
        {
            _OtherSet = OtherSet;
            InitializeComponent();
            List<SizeItem> items = new List<SizeItem>
            {
                new SizeItem { Name = "none", sizeName = NetworkScannerToolNew.Localization.Resources.OffText },
                new SizeItem { Name = "blank_page_skip", sizeName = NetworkScannerToolNew.Localization.Resources.SkipBlankPageText },
                new SizeItem { Name = "blank_and_back_shadow_skip", sizeName = NetworkScannerToolNew.Localization.Resources.SkipBlankPageBackShadowText }
            };
            lvBlankPage.ItemsSource = items;
            // If BlankPageOption matches none of the three names, for example while it is still
            // empty, FirstOrDefault gives null and no item is selected.
            lvBlankPage.SelectedItem = items.FirstOrDefault(i => i.Name == BlankPageOption);
            // The handler is attached only after the preselection, so setting SelectedItem in the
            // constructor does not store a value, close the host panel or raise selectionClosed.
            lvBlankPage.SelectionChanged += lvBlankPage_SelectionChanged;
        }

        private void lvBlankPage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SizeItem item = lvBlankPage.SelectedItem as SizeItem;
            // A cleared selection returns here without storing a value or closing the panel.
            if (item == null)
            {
                return;
            }

            BlankPageOption = item.Name;
            CloseWin();
            if (selectionClosed != null)
            {
                // This is raised after CloseWin, so subscribers see the host panel already
                // collapsed; the event arguments are passed as null.
                selectionClosed.Invoke(sender, null);
            }
        }

        /// <summary>
        /// Hides and empties the host's GdChild and hides its PolyShape.
        /// </summary>
        public void CloseWin()
        {
            _OtherSet.GdChild.Visibility = Visibility.Collapsed;
            _OtherSet.GdChild.Children.Clear();
            _OtherSet.PolyShape.Visibility = Visibility.Collapsed;
        }

        private void SkipBlkPageCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            CloseWin();
        }
    }
}
