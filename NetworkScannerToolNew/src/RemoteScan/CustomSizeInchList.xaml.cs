/*
 * Shows the eight inch fractions as a radio-button list, marks the one passed in as current, and
 * reports the user's pick through selectedInch and the selectionClosed event. A pick arrives
 * either as a ListView selection change or as a radio-button click that is turned into a
 * selection. Both paths then raise selectionClosed and hide and empty _CustomSize.GdChild.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using RemoteScan.ScanSettings;

namespace NetworkScannerToolNew.RemoteScan
{
    /// <summary>
    /// Interaction logic for CustomSizeInchList.xaml
    /// </summary>
    public sealed partial class CustomSizeInchList : UserControl
    {
        /// <summary>
        /// Raised after selectedInch is set and before GdChild is cleared, so handlers can still
        /// read the chosen fraction.
        /// </summary>
        public event EventHandler selectionClosed;

        SizeItem _selectedItem;
        RemoteScanSession ins = RemoteScanSession.GetInstance();
        public string selectedInch = NetworkScannerToolNew.Localization.Resources.Hyphen;
        CustomSize _CustomSize;

        /// <summary>
        /// Each fraction string serves as both display text and name. The item whose text equals
        /// selInch starts checked, so a selInch outside the list leaves none checked, and a null
        /// selInch throws at Equals.
        /// </summary>
        public CustomSizeInchList(CustomSize CustomSize,string selInch, bool IsWidth)
        {
            _CustomSize = CustomSize;

            InitializeComponent();

            List<SizeItem> lstValue = new List<SizeItem>();
            String[] inch = new String[] { "-", "1/8", "1/4", "3/8", "1/2", "5/8", "3/4", "7/8" };
            foreach (String in1 in inch)
            {
                SizeItem val = new SizeItem();
                val.Name = in1;
                val.sizeName = in1;
                if (selInch.Equals(in1))
                {
                    val.isChecked = true;
                    _selectedItem = val;
                }
                else
                {
                    val.isChecked = false;
                }
                lstValue.Add(val);
            }

            lvSizeList.ItemsSource = lstValue;
            selectedInch = selInch;
        }
        private void lvSizeList_ItemClick(object sender, SelectionChangedEventArgs e)
        {
            //get the selected item
            var changedData = (sender as ListView).SelectedItem as SizeItem;
            changedData.isChecked = true;
            selectedInch = changedData.Name;
            if (selectionClosed != null)
            {
                selectionClosed(sender, e);
            }
            animation_Completed(null, null);
        }

        private void CustomSizeInchDialog_Loaded(object sender, RoutedEventArgs e)
        {
            double scrWidth = SystemParameters.PrimaryScreenWidth;
            double scrheight = SystemParameters.PrimaryScreenHeight;
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            ListViewItem item = GetVisualAncestor<ListViewItem>((DependencyObject)sender);
            // Setting SelectedValue to the clicked row's data item raises SelectionChanged, and so
            // runs lvSizeList_ItemClick, only when the selection actually changes. The lines below
            // also close the list when the already selected row is clicked again.
            lvSizeList.SelectedValue = lvSizeList.ItemContainerGenerator.ItemFromContainer(item);
            if (selectionClosed != null)
            {
                selectionClosed(sender, e);
            }
            animation_Completed(null, null);
        }

        /// <summary>
        /// Walks up the visual tree starting at o's parent and returns the first element assignable
        /// to T, or null if the root is passed without a match.
        /// </summary>
        private static T GetVisualAncestor<T>(DependencyObject o) where T : DependencyObject
        {
            do
            {
                o = VisualTreeHelper.GetParent(o);
            } while (o != null && !typeof(T).IsAssignableFrom(o.GetType()));
            return (T)o;
        }

        private void animation_Completed(object sender, EventArgs e)
        {
            _CustomSize.GdChild.Visibility = Visibility.Collapsed;
            _CustomSize.GdChild.Children.Clear();
        }
    }
}
