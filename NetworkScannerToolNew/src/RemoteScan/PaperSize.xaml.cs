/*
 * Builds a pop-up list of choices for one scan setting, chosen by the integer passed to the
 * constructor: 0 for original paper size (device sizes, fixed extras and saved custom sizes), 1
 * for send size, 2 for exposure mode. The constructor builds a key-to-label map and picks the key
 * to highlight from a static buffer, the session or the device default. It then binds one SizeItem
 * per entry. A selection writes the key or label back to the shared RemoteScanSession and to the
 * static buffers. CloseWin then collapses the host panel in OriginalSettings and selectionClosed
 * is raised.
 */
namespace NetworkScannerToolNew.RemoteScan
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using global::RemoteScan.ScanSettings;
    using SerializeManager;

    /// <summary>
    /// Interaction logic for PaperSize.xaml
    /// </summary>
    public partial class PaperSize : UserControl
    {
        /// <summary>
        /// These static buffers outlive each pop-up instance, so the last pick made here is
        /// highlighted the next time a PaperSize is built in this process. The constructor checks
        /// them before the session values.
        /// </summary>
        public static string OriginalSizeDisplayBuf = string.Empty;
        public static string OriginalSizeBuf = string.Empty;
        public static string SendSizeDisplayBuf = string.Empty;
        public static string SendSizeBuf = string.Empty;
        /// <summary>
        /// Maps each option key (SizeItem.Name) to its display label (SizeItem.sizeName); its
        /// enumeration order becomes the list order.
        /// </summary>
        Dictionary<string, string> ListItemsMap;
        /// <summary>
        /// 0 is original size, 1 send size and 2 exposure mode. It is fixed for the instance, and
        /// every handler reads it to decide which session field to write.
        /// </summary>
        private int _controlType;
        /// <summary>
        /// The row highlighted at construction, or null when no key matched; SelectIndex holds its
        /// position and stays 0 when nothing matched.
        /// </summary>
        SizeItem _selectedItem;
        int SelectIndex;

        private ObservableCollection<CustomSizeItem> _listItems { get; set; }
        private CustomSizeItemsList _customSizeItemsList;

        /// <summary>
        /// The host settings view whose GdChild and PolyShape are collapsed on close. CloseWin
        /// needs it, so only an instance built with the two-argument constructor can close.
        /// </summary>
        private OriginalSettings _Orgin;
        private RemoteScanSession ins = RemoteScanSession.GetInstance();

        /// <summary>
        /// Raised after the host panel is collapsed, with the sender and arguments the closing path
        /// passed in; every call made in this class passes null for both.
        /// </summary>
        public event EventHandler selectionClosed;

        /// <summary>
        /// Initializes a new instance of the <see cref="PaperSize"/> class.
        /// </summary>
        public PaperSize()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PaperSize"/> class.
        /// </summary>
        /// <param name="ControlType">Parameter required to know the calling control</param>
        public PaperSize(int ControlType, OriginalSettings Orgin)
        {
            _Orgin = Orgin;
            this.InitializeComponent();
            string KeyValue = string.Empty;
            this._controlType = ControlType;
            if (ControlType == 0)
            {
                // Starts from the sizes the connected device reports; "manual" is removed, so it
                // is never offered in this list.
                this.ListItemsMap = ins.Options.OriginalSizeOption.GetCapableOptions();

                if (ListItemsMap.Keys.Contains("manual"))
                {
                    this.ListItemsMap.Remove("manual");
                }

                // Local business card and L size entries are added only when the device does not
                // report its own "business_card" and "photo_l" keys, so each size appears once.
                // "2lsize" and "card" are always added, and Dictionary.Add throws if the map
                // already holds either key.
                if (!ListItemsMap.Keys.Contains("business_card"))
                {
                    ListItemsMap.Add("businesscard", NetworkScannerToolNew.Localization.Resources.businesscard);
                }

                if (!ListItemsMap.Keys.Contains("photo_l"))
                {
                    ListItemsMap.Add("lsize", NetworkScannerToolNew.Localization.Resources.lsize);
                }

                ListItemsMap.Add("2lsize", NetworkScannerToolNew.Localization.Resources.Size2lText);
                ListItemsMap.Add("card", NetworkScannerToolNew.Localization.Resources.card);
                _listItems = new ObservableCollection<CustomSizeItem>();
                // Saved custom sizes come from the registration XML file. A null result leaves
                // _listItems empty, and the session list below then becomes empty as well.
                object obj = XmlHelper.DeserializeFromFile(App.CustomSizeRegistrationXML, typeof(CustomSizeItemsList));

                if (obj != null)
                {
                    _customSizeItemsList = obj as CustomSizeItemsList;

                    for (int loop = 0; loop < _customSizeItemsList.Count; loop++)
                    {
                        _listItems.Add(_customSizeItemsList[loop]);
                    }
                }

                // List all the Custom Size Items.
                if (_listItems != null)
                {
                    this.ins.CustomSizeItemsList = new List<CustomSizeItem>();

                    foreach (var v in _listItems)
                    {
                        this.ins.CustomSizeItemsList.Add(v as CustomSizeItem);
                    }
                }

                if (ins.CustomSizeItemsList != null)
                {
                    foreach (var v in ins.CustomSizeItemsList)
                    {
                        var keyvalue = v.SizeName;
                        // Long names are shortened for display only: a 25-character name becomes
                        // its first 20 characters plus "...", 23 in all. The key stays v.Id, and
                        // an Id equal to an existing key makes Add throw.
                        if (keyvalue.Length > 20)
                        {
                            keyvalue = keyvalue.Substring(0, 20) + "...";
                        }

                        this.ListItemsMap.Add(v.Id, keyvalue);
                    }
                }

                // The key to highlight is chosen in this order: the static buffer from an earlier
                // pick, then the session's OriginalSize. The device default key is used only when
                // the session value is null or empty.
                if (!string.IsNullOrEmpty(OriginalSizeBuf))
                {
                    KeyValue = OriginalSizeBuf;
                }
                else if (string.IsNullOrEmpty(ins.OriginalSize))
                {
                    KeyValue = this.ins.Options.OriginalSizeOption.GetDefaultKey();
                }
                else
                {
                    KeyValue = ins.OriginalSize;
                }
            }
            else if (ControlType == 1)
            {
                this.ListItemsMap = this.ins.Options.SendSizeOption.GetCapableOptions();
                // For send size the buffer holds the display label, not the key, and the session or
                // default key is turned into its label, to match the label comparison made below.
                if (!string.IsNullOrEmpty(SendSizeDisplayBuf))
                {
                    KeyValue = SendSizeDisplayBuf;
                }
                else if (string.IsNullOrEmpty(this.ins.SendSize))
                {
                    this.ListItemsMap.TryGetValue(this.ins.Options.SendSizeOption.GetDefaultKey(), out KeyValue);
                }
                else
                {
                    this.ListItemsMap.TryGetValue(this.ins.SendSize, out KeyValue);
                }
            }
            else if (ControlType == 2)
            {
                // Exposure choices always start with "auto", followed by the device modes whose
                // labels are non-empty. No static buffer is consulted here, only the session value
                // or the default.
                this.ListItemsMap = new Dictionary<string, string>();
                this.ListItemsMap.Add("auto", NetworkScannerToolNew.Localization.Resources.auto);
                var listTempmap = this.ins.Options.ExposureModeOption.GetCapableOptions();
                foreach (var key in listTempmap.Keys)
                {
                    string value = string.Empty;
                    listTempmap.TryGetValue(key, out value);
                    if (!string.IsNullOrEmpty(value))
                    {
                        this.ListItemsMap.Add(key, value);
                    }
                }

                if (string.IsNullOrEmpty(this.ins.ExposureMode))
                {
                    KeyValue = this.ins.Options.ExposureModeOption.GetDefaultKey();
                }
                else
                {
                    KeyValue = this.ins.ExposureMode;
                }
            }

            List<SizeItem> listitems = new List<SizeItem>();
            // The highlight background is parsed from a hex colour string. Unselected rows get no
            // background brush and black text.
            SolidColorBrush isSelectedColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF01476F");
            // Keys and Values of one Dictionary enumerate in the same order, so the i-th key and
            // the i-th label belong together.
            for (int count = 0; count < this.ListItemsMap.Count; count++)
            {
                SizeItem objItem = new SizeItem();
                objItem.Name = this.ListItemsMap.Keys.ElementAt(count);
                objItem.sizeName = this.ListItemsMap.Values.ElementAt(count);
                string keyvalue = string.Empty;
                // Send size rows are matched by label and all other rows by key. If nothing
                // matches, no row is highlighted and _selectedItem stays null.
                if (ControlType == 1)
                {
                    keyvalue = objItem.sizeName;
                }
                else
                {
                    keyvalue = objItem.Name;
                }

                // Labels can repeat, so for send size more than one row can match. Each matching
                // row is highlighted, and the last one is kept in _selectedItem and SelectIndex.
                if (keyvalue.Equals(KeyValue))
                {
                    objItem.isChecked = true;
                    objItem.selectionColor = isSelectedColor;
                    objItem.textColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                    _selectedItem = objItem;
                    SelectIndex = count;
                }
                else
                {
                    objItem.isChecked = false;
                    objItem.textColor = new SolidColorBrush(System.Windows.Media.Colors.Black);
                }

                listitems.Add(objItem);
            }

            lvSizeList.ItemsSource = listitems;

            this.lvSizeList.Margin = new Thickness(0, -1, 0, 0);
            this.lvSizeList.Width = 220;
            this.ContentPanel.Width = 220;
        }

        /// <summary>
        /// Event handler for List View
        /// </summary>
        /// <param name="sender">Object that invokes the event</param>
        /// <param name="args">Args of the event</param>
        public void lvSizeList_Tapped(object sender, RoutedEventArgs args)
        {
            // Clears the check on the row highlighted at construction and paints it with the
            // highlight brush. It then writes the Name of every row still checked to this control
            // type's session field; with several checked rows, the last in list order wins.
            if (this._selectedItem != null)
            {
                this._selectedItem.isChecked = false;
                SolidColorBrush isSelectedColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF01476F");
                this._selectedItem.selectionColor = isSelectedColor;
            }
            foreach (SizeItem sItem in this.lvSizeList.Items)
            {
                if (sItem.isChecked)
                {
                    if (this._controlType == 0)
                    {
                        this.ins.OriginalSize = sItem.Name;
                    }
                    else if (this._controlType == 1)
                    {
                        this.ins.SendSize = sItem.Name;
                    }
                    else
                    {
                        this.ins.ExposureMode = sItem.Name;
                    }
                }
            }

            // Leaves the routed event unhandled so it keeps routing after the selection is
            // committed.
            args.Handled = false;
            this.animation_Completed(null, null);
        }

        /// <summary>
        /// Wired to the ListBox SelectionChanged event and also called by DefaultSelect with null
        /// arguments, so it reads only lvSizeList.SelectedItem and never e. Original size updates
        /// both session fields and both static buffers. Send size updates only the static buffers,
        /// leaving the session SendSize unchanged. Exposure mode stores the key in the session.
        /// </summary>
        public void lvSizeList_ItemClick(object sender, SelectionChangedEventArgs e)
        {
            if (this.lvSizeList.SelectedItem != null)
            {
                SizeItem item = this.lvSizeList.SelectedItem as SizeItem;

                item.isChecked = true;

                if (this._controlType == 0)
                {
                    this.ins.OriginalSizeDisplay = item.sizeName;
                    this.ins.OriginalSize = item.Name;
                    OriginalSizeDisplayBuf = item.sizeName;
                    OriginalSizeBuf = item.Name;
                }
                else if (this._controlType == 1)
                {
                    SendSizeDisplayBuf = item.sizeName;
                    SendSizeBuf = item.Name;
                }
                else
                {
                    this.ins.ExposureMode = item.Name;
                }

                this.animation_Completed(null, null);
            }
        }

        /// <summary>
        /// The shared close path collapses the host first and then notifies listeners, so a
        /// selectionClosed handler sees the panel already hidden.
        /// </summary>
        public void animation_Completed(object sender, EventArgs e)
        {
            this.CloseWin();

            if (this.selectionClosed != null)
            {
                this.selectionClosed.Invoke(sender, e);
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
            // Finds the index of _selectedItem by reference. When it is null or absent, the count
            // runs to the end and is clamped to the last row below; for example, 10 rows give
            // position 10, clamped to 9.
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

            int totalItems = lvSizeList.Items.Count;
            if (totalItems == 0)
            {
                return;
            }

            if (selectedItemPosition >= totalItems)
            {
                selectedItemPosition = totalItems - 1;
            }

            double totalHeight = lvSizeList.Height;
            double actualPos = (totalHeight / totalItems) * selectedItemPosition;

            // Size lists use a fixed height of 450. The exposure list fills the parent Popup less
            // 6, which requires the control to sit directly in a Popup.
            if (this._controlType == 0 || this._controlType == 1)
            {
                this.lvSizeList.Height = 450;
                this.ContentPanel.Height = 450;
            }
            else
            {
                this.lvSizeList.Height = ((this.Parent as Popup).Height) - 6;
                this.ContentPanel.Height = ((this.Parent as Popup).Height) - 6;
            }
        }

        /// <summary>
        /// Searches the visual tree depth-first in pre-order, checking each child before its
        /// subtree. Returns the first descendant of the requested type, or null when none exists.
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
        /// Each row counts as 38 units (40 minus 2), so 5 rows give 190 and 12 rows give 456 before
        /// the MaxHeight cap. Width is capped at 250.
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
            // Above five rows the caller is told to reserve the full MaxHeight and the list
            // scrolls. At five rows or fewer it gets the exact height and the vertical scroll bar
            // is turned off.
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

        private async void PaperSizeDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // The short delay gives the ListBox template time to produce its visual children
            // before they are looked up; GetChild at index 0 expects at least one.
            await Task.Delay(50);

            var border = VisualTreeHelper.GetChild(lvSizeList, 0) as Decorator;
            if (border != null)
            {
                var scroll = border.Child as ScrollViewer;
                if (scroll != null)
                {
                    // Scrolling to the bottom first makes ScrollIntoView move upward to reach the
                    // selected row, so the row lands near the top of the view. SelectIndex is 0
                    // when nothing matched, so the first row is shown.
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
            // Commits a choice when the pop-up is dismissed without a click: the current ListBox
            // selection if there is one, else the row highlighted at construction. With neither,
            // nothing is written and the pop-up just closes and raises selectionClosed.
            if (this.lvSizeList.SelectedItem != null)
            {
                this.lvSizeList_ItemClick(null, null);
            }
            else if (this._selectedItem != null && this.lvSizeList.SelectedItem == null)
            {
                this.lvSizeList.SelectedItem = this._selectedItem;
                this.lvSizeList_ItemClick(null, null);
            }
            else
            {
                this.animation_Completed(null, null);
            }
        }

        private void CloseWin()
        {
            this._Orgin.GdChild.Visibility = System.Windows.Visibility.Collapsed;
            this._Orgin.GdChild.Children.Clear();
            this._Orgin.PolyShape.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Repeats the CloseWin steps so the host panel is collapsed however this control leaves
        /// the visual tree, not only through a selection.
        /// </summary>
        private void PaperSizeDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            this._Orgin.GdChild.Visibility = System.Windows.Visibility.Collapsed;
            this._Orgin.GdChild.Children.Clear();
            this._Orgin.PolyShape.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
