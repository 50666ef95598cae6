/*
 * Builds the same kind of pop-up choice list as PaperSize, for original size (0), send size (1) or
 * exposure mode (2), hosted in OtherSettings. The constructor builds a key-to-label map,
 * highlights the current key and binds one SizeItem per entry. Custom sizes come only from the
 * session list, and exposure labels are mapped from device codes through GetExposureValue. A
 * selection fires lvSizeList_Tapped, which stores the key, collapses the host panel and raises
 * selectionClosed.
 */
namespace NetworkScannerToolNew.RemoteScan
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using global::RemoteScan.ScanSettings;
    using NetworkScannerToolNew.Common;

    /// <summary>
    /// Interaction logic for exposureModeCtrl.xaml
    /// </summary>
    public sealed partial class ExposureModeCtrl : UserControl
    {
        /// <summary>
        /// Static, so the last exposure key chosen in any instance is highlighted when the next one
        /// opens. Exposure picks are stored only here, not in the session.
        /// </summary>
        public static string ExposureSelection = string.Empty;
        private GeneralFunctions GeneralFunObject = new GeneralFunctions();
        Dictionary<string, string> ListItemsMap;
        /// <summary>
        /// Holds 0, 1 or 2 as above; it chooses which map is built and which field a selection
        /// writes.
        /// </summary>
        private int _controlType;
        SizeItem _selectedItem;
        /// <summary>
        /// Position of the highlighted row; it stays 0 when no key matched.
        /// </summary>
        int SelectIndex;

        private OtherSettings _OtherSet;
        private RemoteScanSession ins = RemoteScanSession.GetInstance();

        public event EventHandler selectionClosed;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExposureModeCtrl"/> class.
        /// </summary>
        public ExposureModeCtrl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExposureModeCtrl"/> class.
        /// </summary>
        /// <param name="ControlType">Parameter required to know the calling control</param>
        public ExposureModeCtrl(int ControlType, OtherSettings OtherSet)
        {
            _OtherSet = OtherSet;
            this.InitializeComponent();
            string KeyValue = string.Empty;
            this._controlType = ControlType;
            if (ControlType == 0)
            {
                // Makes the same adjustments as PaperSize's original-size list, but the added
                // sizes use fixed English labels. "2lsize" and "card" are always added, and Add
                // throws if either key already exists.
                this.ListItemsMap = this.ins.Options.OriginalSizeOption.GetCapableOptions();

                if (ListItemsMap.Keys.Contains("manual"))
                {
                    this.ListItemsMap.Remove("manual");
                }

                if (!ListItemsMap.Keys.Contains("business_card"))
                {
                    ListItemsMap.Add("businesscard", "Business Card");
                }

                if (!ListItemsMap.Keys.Contains("photo_l"))
                {
                    ListItemsMap.Add("lsize", "L Size");
                }

                ListItemsMap.Add("2lsize", "2L Size");
                ListItemsMap.Add("card", "Card");

                // Custom sizes are read from the session list, which PaperSize fills from the
                // registration file; when the list is null none are added. Names over 20
                // characters show their first 20 plus "...".
                if (ins.CustomSizeItemsList != null)
                {
                    foreach (var v in ins.CustomSizeItemsList)
                    {
                        var keyvalue = v.SizeName;
                        if (keyvalue.Length > 20)
                        {
                            keyvalue = keyvalue.Substring(0, 20) + "...";
                        }

                        this.ListItemsMap.Add(v.Id, keyvalue);
                    }
                }

                // No static buffer is used for sizes: the session value wins, and the device
                // default key is used only when that value is null or empty.
                if (string.IsNullOrEmpty(this.ins.OriginalSize))
                {
                    KeyValue = this.ins.Options.OriginalSizeOption.GetDefaultKey();
                }
                else
                {
                    KeyValue = this.ins.OriginalSize;
                }
            }
            else if (ControlType == 1)
            {
                this.ListItemsMap = this.ins.Options.SendSizeOption.GetCapableOptions();
                if (string.IsNullOrEmpty(this.ins.SendSize))
                {
                    KeyValue = this.ins.Options.SendSizeOption.GetDefaultKey();
                }
                else
                {
                    KeyValue = this.ins.SendSize;
                }
            }
            else if (ControlType == 2)
            {
                this.ListItemsMap = new Dictionary<string, string>();
                // "auto" always comes first. Each device mode's code is turned into a label by
                // GetExposureValue, and the entry is kept only if that label is non-empty.
                this.ListItemsMap.Add("auto", NetworkScannerToolNew.Localization.Resources.auto);
                var listTempmap = this.ins.Options.ExposureModeOption.GetCapableOptions();
                foreach (var key in listTempmap.Keys)
                {
                    string value = string.Empty;
                    listTempmap.TryGetValue(key, out value);
                    string value1 = GetExposureValue(value);
                    if (!string.IsNullOrEmpty(value1))
                    {
                        this.ListItemsMap.Add(key, value1);
                    }
                }

                // The key to highlight is chosen in this order: the static ExposureSelection from
                // an earlier pick, then the session ExposureMode, then the device default key.
                if (!string.IsNullOrEmpty(ExposureSelection))
                {
                    KeyValue = ExposureSelection;
                }
                else if (string.IsNullOrEmpty(this.ins.ExposureMode))
                {
                    KeyValue = this.ins.Options.ExposureModeOption.GetDefaultKey();
                }
                else
                {
                    KeyValue = this.ins.ExposureMode;
                }
            }

            List<SizeItem> listitems = new List<SizeItem>();
            // The highlighted row gets a white background with black text, and other rows have no
            // background and black text. Every control type matches by key here, including send
            // size.
            SolidColorBrush isSelectedColor = new SolidColorBrush(System.Windows.Media.Colors.White);
            SolidColorBrush color = new SolidColorBrush(System.Windows.Media.Colors.White);
            for (int count = 0; count < this.ListItemsMap.Count; count++)
            {
                SizeItem objItem = new SizeItem();
                objItem.Name = this.ListItemsMap.Keys.ElementAt(count);
                objItem.sizeName = this.ListItemsMap.Values.ElementAt(count);
                if (objItem.Name.Equals(KeyValue))
                {
                    objItem.isChecked = true;
                    objItem.selectionColor = color;
                    objItem.textColor = new SolidColorBrush(System.Windows.Media.Colors.Black);
                    SelectIndex = count;
                    this._selectedItem = objItem;
                }
                else
                {
                    objItem.isChecked = false;
                    objItem.textColor = new SolidColorBrush(System.Windows.Media.Colors.Black);
                }

                listitems.Add(objItem);
            }

            lvSizeList.ItemsSource = listitems;

            this.lvSizeList.IsEnabled = true;
        }

        /// <summary>
        /// Maps a device exposure code to its localized label; for example, "print_photo" gives
        /// TextPrintedPhoto. Any unrecognised code, including null, falls back to the same label as
        /// "text".
        /// </summary>
        private string GetExposureValue(string value)
        {
            string sValue = string.Empty;
            switch (value)
            {
                case "text":
                    sValue = NetworkScannerToolNew.Localization.Resources.cmdTextText;
                    break;
                case "text_print_photo":
                    sValue = NetworkScannerToolNew.Localization.Resources.TextPrintedOrPhoto;
                    break;
                case "print_photo":
                    sValue = NetworkScannerToolNew.Localization.Resources.TextPrintedPhoto;
                    break;
                case "text_photo":
                    sValue = NetworkScannerToolNew.Localization.Resources.TextPhotoOrtext;
                    break;
                case "photo":
                    sValue = NetworkScannerToolNew.Localization.Resources.TextPhoto;
                    break;
                case "map":
                    sValue = NetworkScannerToolNew.Localization.Resources.TextMap;
                    break;
                default:
                    sValue = NetworkScannerToolNew.Localization.Resources.cmdTextText;
                    break;
            }

            return sValue;
        }

        /// <summary>
        /// Event handler for List View
        /// </summary>
        /// <param name="sender">Object that invokes the event</param>
        /// <param name="args">Args of the event</param>
        public void lvSizeList_Tapped(object sender, RoutedEventArgs args)
        {
            // Wired to SelectionChanged and also called by DefaultSelect; it expects a SizeItem to
            // be selected. Size choices go to the session by key. The exposure choice goes only to
            // the static ExposureSelection, so the session ExposureMode is not changed here.
            SizeItem item = this.lvSizeList.SelectedItem as SizeItem;

            item.isChecked = true;

            if (this._controlType == 0)
            {
                this.ins.OriginalSize = item.Name;
            }
            else if (this._controlType == 1)
            {
                this.ins.SendSize = item.Name;
            }
            else
            {
                ExposureSelection = item.Name;
            }

            // The host is collapsed before listeners are notified, so they see the panel already
            // hidden. The event arguments passed on are always null.
            this.CloseWin();
            if (this.selectionClosed != null)
            {
                this.selectionClosed.Invoke(sender, null);
            }
        }

        /// <summary>
        /// Event to control the loaded Paper size
        /// </summary>
        /// <param name="sender">Object that invokes the event</param>
        /// <param name="args">Args of the event</param>
        private void ItemListView_Loaded(object sender, RoutedEventArgs args)
        {
            // To get the Vertical ScollViewer Behind the Listview.
            ScrollViewer viewer = this.FindVisualChild<ScrollViewer>(this.lvSizeList);
            // Counts rows until it reaches the highlighted one by reference; with no match, the
            // count equals the number of rows.
            int selectedItemPosition = 0;

            // Identify the position of selected Item. To Scroll the List and Highlight the Choosen Item.
            foreach (SizeItem item in lvSizeList.Items)
            {
                if (this._selectedItem == item)
                {
                    break;
                }

                selectedItemPosition++;
            }
        }

        /// <summary>
        /// Searches the visual tree depth-first in pre-order. Returns the first descendant of the
        /// requested type, or null.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = this.FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Each row counts as 38 units (40 minus 2), so 4 rows give 152; width is capped at 250.
        /// </summary>
        public Size Adjustsize(double MaxHeight)
        {
            this.ContentPanel.MaxHeight = MaxHeight;
            this.ContentPanel.MaxWidth = 250;
            this.lvSizeList.MaxHeight = MaxHeight;
            this.lvSizeList.MaxWidth = 250;
            int count = this.lvSizeList.Items.Count;
            this.ContentPanel.Height = (count * 40) - (2 * count);
            this.lvSizeList.Height = (count * 40) - (2 * count);
            Size returnsize;
            // With more than five rows, the full MaxHeight is reported and the list scrolls.
            // Otherwise the exact height is reported and the vertical scroll bar is hidden.
            if (count > 5)
            {
                returnsize = new Size(this.ContentPanel.MaxWidth, this.ContentPanel.MaxHeight);
            }
            else
            {
                returnsize = new Size(this.ContentPanel.MaxWidth, this.ContentPanel.Height);

                ScrollViewer.SetVerticalScrollBarVisibility(this.lvSizeList, ScrollBarVisibility.Disabled);
            }

            return returnsize;
        }

        private async void ExposureType_Loaded(object sender, RoutedEventArgs e)
        {
            // Waits briefly so the ListView template has built its visual children. Scrolling to
            // the bottom first makes ScrollIntoView move up to the selected row, leaving it near
            // the top of the view.
            await Task.Delay(50);

            var border = VisualTreeHelper.GetChild(lvSizeList, 0) as Decorator;
            if (border != null)
            {
                var scroll = border.Child as ScrollViewer;
                if (scroll != null)
                {
                    scroll.ScrollToBottom();
                }
            }

            lvSizeList.ScrollIntoView(lvSizeList.Items.GetItemAt(SelectIndex));
        }

        /// <summary>
        /// To select another item
        /// </summary>
        public void DefaultSelect()
        {
            // Commits a choice when the pop-up is dismissed: the current selection, else the row
            // highlighted at construction. With neither, the panel is collapsed without raising
            // selectionClosed, unlike the selection paths.
            if (this.lvSizeList.SelectedItem != null)
            {
                this.lvSizeList_Tapped(null, null);
            }
            else if (this._selectedItem != null && this.lvSizeList.SelectedItem == null)
            {
                this.lvSizeList.SelectedItem = this._selectedItem;
                this.lvSizeList_Tapped(null, null);
            }
            else
            {
                this.CloseWin();
            }
        }

        /// <summary>
        /// Hides and empties the host's GdChild and hides its PolyShape. ExposureType_Unloaded
        /// repeats these steps so the panel is collapsed however the control leaves the tree.
        /// </summary>
        private void CloseWin()
        {
            _OtherSet.GdChild.Visibility = System.Windows.Visibility.Collapsed;
            _OtherSet.GdChild.Children.Clear();
            _OtherSet.PolyShape.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void ExposureType_Unloaded(object sender, RoutedEventArgs e)
        {
            _OtherSet.GdChild.Visibility = System.Windows.Visibility.Collapsed;
            _OtherSet.GdChild.Children.Clear();
            _OtherSet.PolyShape.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
