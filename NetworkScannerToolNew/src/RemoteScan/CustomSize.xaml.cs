/*
 * Lets the user keep up to five named custom paper sizes, entered either in whole millimetres or
 * in whole inches plus an eighth-inch fraction, and stores them in an XML file. A single control
 * switches between two views by toggling panel visibility: a list with New, Edit, Delete and OK,
 * and an editor with Save and Cancel. The list shown on screen (_listItems) and the serialized
 * list (_customSizeItemsList) are loaded together and kept in the same order, so a save can
 * replace an edited item at one index in both. _selectedItem decides whether Save adds or
 * replaces, and EnableEditDeleteButtons refreshes it from the check boxes. Closing copies the list
 * into the scan session, saves the main window's settings and clears the owner's host grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Collections.ObjectModel;
using RemoteScan.ScanSettings;
using System.Windows.Media.Animation;
using SerializeManager;
using LogUtility;
using NetworkScannerToolNew.Localization;
using NetworkScannerToolNew.PInvoke_Native;
using NetworkScannerToolNew.Common;
using NstWizardNew.Model.NetworkScan;

namespace NetworkScannerToolNew.RemoteScan
{
    /// <summary>
    /// Interaction logic for CustomSize.xaml
    /// </summary>
    public sealed partial class CustomSize : UserControl
    {
        /// <summary>
        /// Target of the keypad handlers below; NumberPressedHandler and DeletePressedHandler do
        /// nothing while it is null.
        /// </summary>
        TextBox textTobeOperated = null;
        /// <summary>
        /// Null means Save appends a new item; otherwise Save replaces this item at its index and
        /// keeps its Id. EnableEditDeleteButtons sets it to the single checked item, and ClickNew
        /// clears it.
        /// </summary>
        public CustomSizeItem _selectedItem = null;
        /// <summary>
        /// Serialized copy of the list; its Items must stay in the same order as _listItems,
        /// because BtnSave_Click uses one index for both.
        /// </summary>
        public CustomSizeItemsList _customSizeItemsList = null;
        /// <summary>
        /// Bound as the ListView's ItemsSource, so adds and index replacements show at once. It is
        /// also the source for the five-item cap and for the copy pushed into the session on close.
        /// </summary>
        public ObservableCollection<CustomSizeItem> _listItems { get; set; }
        GeneralFunctions generalFunctionObj = new GeneralFunctions();

        /// <summary>
        /// Custom size for a width which was specified by inch's unit
        /// </summary>
        double dCustomSizeInchWidth = 90; //default 90

        /// <summary>
        /// Fraction picker that is currently open, hosted in GdChild; its selectedInch is read back
        /// when it raises selectionClosed.
        /// </summary>
        public CustomSizeInchList InchListCtrl = null;

        RemoteScanSession ins;

        Popup popup;
        Popup ParentPopupHandle;

        /// <summary>
        /// Raised after the unload storyboard completes, so it is not raised when no
        /// UnloadAnimation resource is found.
        /// </summary>
        public event EventHandler selectionClosed;

        /// <summary>
        /// Owner control that supplies GdChild, PolyShape, popcustomSize and DeleteCustomSize.
        /// Delete, OK and CloseWin all use it, and the parameterless constructor leaves it null.
        /// </summary>
        OriginalSettings _Orgin = null;
        public CustomSize(OriginalSettings Orgin)
        {
            _Orgin = Orgin;
            LoadIniti();
        }

        /// <summary>
        /// Builds the visual tree first so the named controls exist, then loads the saved sizes and
        /// sets the localized button and unit labels.
        /// </summary>
        void LoadIniti()
        {
            InitializeComponent();
            ins = RemoteScanSession.GetInstance();

            _listItems = new ObservableCollection<CustomSizeItem>();

            //xml file contains list of items
            object resultObj = XmlHelper.DeserializeFromFile(App.CustomSizeRegistrationXML, typeof(CustomSizeItemsList));
            // When the file cannot be read into an object, the call returns null and the control
            // starts with an empty list, so the first Save creates the file.
            if (resultObj != null)//already exists
            {
                _customSizeItemsList = resultObj as CustomSizeItemsList;
                if (_customSizeItemsList != null)
                {
                    // Copies the items in order, so index i refers to the same size in both lists.
                    for (int i = 0; i < _customSizeItemsList.Count; i++)
                    {
                        _listItems.Add(_customSizeItemsList[i]);
                    }
                }
            }
            else
            {
                //new list
                _customSizeItemsList = new CustomSizeItemsList();
            }

            lvCustomSizeList.ItemsSource = _listItems;

            rbMm.Content = Localization.Resources.mmText;
            rbInch.Content = Localization.Resources.inText;

            DeleteBtn.Content = Localization.Resources.DeleteText;
            EditBtn.Content = Localization.Resources.EditText;
            NewBtn.Content = Localization.Resources.NewText;
        }
        /// <summary>
        /// Loads the list the same way but without an owner, so paths that use _Orgin need the
        /// other constructor.
        /// </summary>
        public CustomSize()
        {
            LoadIniti();
        }

        private void ClickNew(object sender, RoutedEventArgs e)
        {
            // Clearing _selectedItem makes BtnSave_Click append a new item rather than replace
            // one.
            _selectedItem = null; // not for edit, new custom size

            txtSizeName.Text = "";
            // Setting IsChecked raises Checked only when the button was not already checked, so
            // ShowMmOrInchSettings is also called explicitly below.
            rbMm.IsChecked = true;

            SizeListGrid.Visibility = System.Windows.Visibility.Hidden;
            ListButtonsPanel.Visibility = System.Windows.Visibility.Hidden;

            NewSettingsScrVwr.Visibility = System.Windows.Visibility.Visible;
            NewSettingsGrid.Visibility = System.Windows.Visibility.Visible;
            NewButtonsPanel.Visibility = System.Windows.Visibility.Visible;

            // 25 is the lowest millimetre value ValidateHeightWidth accepts, so saving straight
            // away passes the range check.
            txtWidthMm.Text = "25";
            txtHeightMm.Text = "25";
            ShowMmOrInchSettings(true);

            ScrollViewer.SetVerticalScrollBarVisibility(NewSettingsScrVwr, ScrollBarVisibility.Hidden);
        }

        private void txtWidthMm_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Clamps the whole-inch width to 1..17 as it is typed and turns text that is not a number
        /// into an empty field. For example, "25" becomes "17" and "0" becomes "1". Assigning Text
        /// raises TextChanged again, and the second pass finds the value already in range.
        /// </summary>
        private void txtWidthInch_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;

            int wid = 0;

            if (tb != null && int.TryParse(tb.Text, out wid))
            {
                if (wid > 17)
                {
                    tb.Text = "17";
                }
                else if (wid < 1)
                {
                    tb.Text = "1";
                }
            }
            else if (tb != null)
            {
                tb.Text = "";
            }
        }

        private void txtHeightMm_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Same rule for the whole-inch height, with the range 1..11. The fraction can lift the
        /// total up to 11.625 in ValidateHeightWidth.
        /// </summary>
        private void txtHeightInch_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            int height = 0;
            if (tb != null && int.TryParse(tb.Text, out height))
            {
                if (height > 11)
                {
                    tb.Text = "11";
                }
                else if (height < 1)
                {
                    tb.Text = "1";
                }
            }
            else if (tb != null)
            {
                tb.Text = "";
            }
        }

        /// <summary>
        /// Landscape inch selection
        /// </summary>
        /// <param name="sender"></param>
        private void LsInchTapped(object sender, RoutedEventArgs e)
        {
            // Opens the fraction picker, seeded with the current fraction text. GdChild spans both
            // grid rows, so the picker covers the editor and its buttons until it closes.
            InchListCtrl = new CustomSizeInchList(this, this.txtLandscapeInch.Text,true);
            InchListCtrl.selectionClosed += LandscapeInch_selectionClosed;
            InchListCtrl.Height = 358;
            // Vertical offset of the picker's polyFileType shape. The portrait picker uses 225
            // here instead of 135.
            InchListCtrl.polyFileType.Margin = new Thickness(0, 135, 0, 0);

            this.GdChild.Visibility = Visibility.Visible;
            // Clearing first ensures the overlay holds only one picker at a time.
            this.GdChild.Children.Clear();
            this.GdChild.Children.Add(this.InchListCtrl);
        }
        /// <summary>
        /// Takes over the landscape inch value when the inch list is closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void LandscapeInch_selectionClosed(object sender, EventArgs e)
        {
            // The picked fraction, for example "1/2" or "-" for none, goes into the read-only
            // field, where BtnSave_Click and ValidateHeightWidth read it.
            try
            {
                this.Opacity = 1;
                if (InchListCtrl != null)
                {
                    txtLandscapeInch.Text = InchListCtrl.selectedInch;
                    InchListCtrl = null;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "LsInch_PopupClosed");
            }
        }

        /// <summary>
        /// Popup_Closed callback
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void LsInch_PopupClosed(object sender, object e)
        {
            try
            {
                if (InchListCtrl != null)
                {
                    txtLandscapeInch.Text = InchListCtrl.selectedInch;
                    InchListCtrl = null;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "LsInch_PopupClosed");
            }
        }
        /// <summary>
        /// Portrait inch selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PortInchTapped(object sender, RoutedEventArgs e)
        {
            // Portrait counterpart of LsInchTapped; only the seed text, the closing handler and
            // the 225 offset differ.
            InchListCtrl = new CustomSizeInchList(this, this.txtPortraitInch.Text, true);
            InchListCtrl.selectionClosed += PortraitInch_selectionClosed;
            InchListCtrl.Height = 358;
            InchListCtrl.polyFileType.Margin = new Thickness(0, 225, 0, 0);

            this.GdChild.Visibility = Visibility.Visible;
            this.GdChild.Children.Clear();
            this.GdChild.Children.Add(this.InchListCtrl);
        }
        /// <summary>
        /// Takes over the portrait inch value when the inch list is closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PortraitInch_selectionClosed(object sender, EventArgs e)
        {
            // Copies the picked fraction into txtPortraitInch, which feeds the height check and
            // the size name.
            try
            {
                if (InchListCtrl != null)
                {
                    txtPortraitInch.Text = InchListCtrl.selectedInch;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "LsInch_PopupClosed");
            }
        }
        void PortInch_PopupClosed(object sender, object e)
        {
            try
            {
                if (InchListCtrl != null)
                {
                    txtPortraitInch.Text = InchListCtrl.selectedInch;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "PortInch_PopupClosed");
            }
        }
        /// <summary>
        /// Keypad digit input for textTobeOperated. With text selected, string.Replace swaps every
        /// occurrence of the selected substring for the digit. Otherwise the digit is appended
        /// while the text is shorter than 3 characters, and a leading 0 is refused. Example: ""
        /// plus "0" is ignored, "12" plus "5" gives "125", and "125" plus "6" is ignored.
        /// </summary>
        private void NumberPressedHandler(object sender, string e)
        {
            if (textTobeOperated != null)
            {
                if (!string.IsNullOrEmpty(textTobeOperated.SelectedText))
                {
                    textTobeOperated.Text = textTobeOperated.Text.Replace(textTobeOperated.SelectedText, e);
                }
                else
                {
                    if (textTobeOperated.Text.Length < 3)
                    {
                        if ("0".Equals(e) && string.IsNullOrEmpty(textTobeOperated.Text))
                        {
                            return; // not allowed to start with 0
                        }
                        textTobeOperated.Text += e;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the selected range if there is one, else the last character. Text of one
        /// character or fewer becomes empty; for example, "125" becomes "12".
        /// </summary>
        private void DeletePressedHandler(object sender, string e)
        {
            if (textTobeOperated != null)
            {
                if (!string.IsNullOrEmpty(textTobeOperated.SelectedText))
                {
                    textTobeOperated.Text = textTobeOperated.Text.Remove(textTobeOperated.SelectionStart, textTobeOperated.SelectionLength);
                }
                else if (textTobeOperated.Text.Length > 1)
                {
                    textTobeOperated.Text = textTobeOperated.Text.Substring(0, textTobeOperated.Text.Length - 1);
                }
                else
                {
                    textTobeOperated.Text = "";
                }
            }
        }

        /// <summary>
        /// Clears textTobeOperated whatever it holds.
        /// </summary>
        private void DeleteAllPressedHandler(object sender, string e)
        {
            textTobeOperated.Text = "";
        }

        //save items to the xml file

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // Save runs in a fixed order: the five-item cap for new items, the name length, the
            // numeric ranges, building the item and its full name, the duplicate check, and
            // finally the list update and file write. Each check returns early with the editor
            // still open, so nothing changes until all checks pass. Exceptions are only logged.
            try
            {
                string strLangCode = generalFunctionObj.GetOsLanguage();
                int nCount = _listItems.Count;
                // Editing is still allowed at five items, because _selectedItem is set then; only
                // adding is blocked.
                if (nCount >= 5 && _selectedItem == null)//creating isn't allowed any longer
                {
                    return;
                }
                if (!ValidateCustomSizeName())
                    return;
                if (!ValidateHeightWidth())
                {
                    return;
                }

                CustomSizeItem newItem = new CustomSizeItem(); //save, get detail and add to the last position
                string sizeFullName = txtSizeName.Text;
                newItem.Name = sizeFullName;
                // Millimetre sizes are named like Name(210 X 297 mm), using the localized mm text.
                // "mm." is the unit marker that EditBtn_Click tests for.
                if (rbMm.IsChecked.GetValueOrDefault())
                {
                    newItem.Unit = "mm.";
                    newItem.PortraitValue = txtHeightMm.Text;
                    newItem.LandscapeValue = txtWidthMm.Text;
                    newItem.PortraitInchVal = "";
                    newItem.IsChecked = true;
                    sizeFullName += string.Format("({0} X {1} ", newItem.LandscapeValue, newItem.PortraitValue);
                    sizeFullName += Localization.Resources.mmText + ")";

                }
                else
                {
                    // Inch sizes store the whole inches and the picked fractions separately; "-"
                    // in a fraction field means no fraction.
                    newItem.Unit = "in.";
                    newItem.PortraitValue = txtHeightInch.Text;
                    newItem.LandscapeValue = txtWidthInch.Text;
                    newItem.PortraitInchVal = txtPortraitInch.Text;
                    newItem.LandscapeInchVal = txtLandscapeInch.Text;

                    // The name takes one of four shapes, depending on which fractions are set.
                    // Example: width 8 with "1/2" and height 11 with "-" take the second branch
                    // and give Name(8-1/2 x 11 in), with the localized inch text.
                    if ("-".Equals(newItem.LandscapeInchVal) && "-".Equals(newItem.PortraitInchVal))
                    {
                        sizeFullName += string.Format("({0} x {1} ",
                             newItem.LandscapeValue,
                             newItem.PortraitValue);
                    }
                    else if ("-".Equals(newItem.PortraitInchVal))
                    {
                        sizeFullName += string.Format("({0}-{1} x {2} ",
                            newItem.LandscapeValue,
                            newItem.LandscapeInchVal,
                            newItem.PortraitValue);
                    }
                    else if ("-".Equals(newItem.LandscapeInchVal))
                    {
                        sizeFullName += string.Format("({0} x {1}-{2} ",
                           txtWidthInch.Text,
                             newItem.PortraitValue,
                             newItem.PortraitInchVal);
                    }
                    else
                    {
                        sizeFullName += string.Format("({0}-{1} X {2}-{3} ",
                          newItem.LandscapeValue,
                          newItem.LandscapeInchVal,
                          newItem.PortraitValue,
                          newItem.PortraitInchVal);
                    }
                    sizeFullName += Localization.Resources.inText + ")";
                }
                newItem.SizeFullName = sizeFullName;

                // The check uses the full, untruncated name and ignores case, so "A(25 X 25 mm)"
                // and "a(25 x 25 MM)" count as the same size.
                if (CheckSizeNameDuplicated(sizeFullName))//duplicate check, should be unique list
                {
                    ShowError(Localization.Resources.CustomSizeAlreadyText);
                    return;
                }

                // Only the display name is shortened: 27 characters plus "..." gives at most 30,
                // while SizeFullName keeps the whole text for later duplicate checks.
                if (sizeFullName.Length > 27)
                {
                    sizeFullName = sizeFullName.Substring(0, 27) + "...";
                }

                newItem.SizeName = sizeFullName;

                // The saved item starts unchecked, so EnableEditDeleteButtons does not count it as
                // a selection.
                newItem.IsChecked = false;

                // Replacing at the same index in both lists keeps their order aligned and keeps
                // the edited size's Id.
                if (this._selectedItem != null)
                {
                    newItem.Id = _selectedItem.Id;
                    int selectedIndex = _listItems.IndexOf(_selectedItem);
                    _listItems[selectedIndex] = newItem;

                    _customSizeItemsList.Items[selectedIndex] = newItem;
                }
                else//id should be unique
                {
                    // New Ids count from the list length before the add; with three items, the new
                    // one gets CustomSize4.
                    newItem.Id = string.Format("CustomSize{0}", nCount + 1);
                    _listItems.Add(newItem);

                    _customSizeItemsList.Add(newItem);
                }

                // The whole list is rewritten on every save.
                XmlHelper.SerializeToFile(_customSizeItemsList, App.CustomSizeRegistrationXML);

                NewSettingsScrVwr.Visibility = System.Windows.Visibility.Hidden;
                NewSettingsGrid.Visibility = System.Windows.Visibility.Hidden;
                NewButtonsPanel.Visibility = System.Windows.Visibility.Hidden;

                SizeListGrid.Visibility = System.Windows.Visibility.Visible;
                ListButtonsPanel.Visibility = System.Windows.Visibility.Visible;

                // Same five-item cap as lvCustomSizeList_Loaded.
                if (_listItems.Count >= 5)
                {
                    NewBtn.IsEnabled = false;
                    NewBtn.Opacity = 0.5;
                }
                else
                {
                    NewBtn.IsEnabled = true;
                    NewBtn.Opacity = 1;
                }
                // Recomputes the button states and _selectedItem from the check boxes, because the
                // stored item object has just been replaced.
                EnableEditDeleteButtons();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "CustomSize-BtnSave_Click");
            }
        }

        /// <summary>
        /// Returns true when any listed size has the same full name, ignoring case. When editing,
        /// an unchanged full name is accepted first, otherwise the edited item would match itself.
        /// </summary>
        private bool CheckSizeNameDuplicated(String newName)
        {
            if (_selectedItem != null && newName.Equals(_selectedItem.SizeFullName, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            foreach (CustomSizeItem item in _listItems)
            {
                if (newName.Equals(item.SizeFullName, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns to the list without touching either list or the file. The editor fields keep
        /// their text until the next New or Edit fills them.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            string strLangCode = generalFunctionObj.GetOsLanguage();

            NewSettingsScrVwr.Visibility = System.Windows.Visibility.Hidden;
            NewSettingsGrid.Visibility = System.Windows.Visibility.Hidden;
            NewButtonsPanel.Visibility = System.Windows.Visibility.Hidden;

            SizeListGrid.Visibility = System.Windows.Visibility.Visible;
            ListButtonsPanel.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Sets the first button states once the list exists: Edit needs exactly one checked item,
        /// Delete needs one or more, and New is disabled at five items.
        /// </summary>
        private void lvCustomSizeList_Loaded(object sender, RoutedEventArgs e)
        {
            EnableEditDeleteButtons();

            if (lvCustomSizeList.Items.Count >= 5)
            {
                NewBtn.IsEnabled = false;
                NewBtn.Opacity = 0.5;
            }
            else
            {
                NewBtn.IsEnabled = true;
                NewBtn.Opacity = 1;
            }
        }
        /// <summary>
        /// Counts the checked items through their bound IsChecked values. Exactly one checked item
        /// becomes _selectedItem and enables Edit; any other count clears _selectedItem, so a
        /// following Save adds rather than replaces. Delete is enabled for one or more, and
        /// disabled buttons are drawn at half opacity.
        /// </summary>
        private void EnableEditDeleteButtons()
        {
            List<CustomSizeItem> selectedItems = new List<CustomSizeItem>();
            if (_listItems != null)
            {
                foreach (var item in _listItems)
                {
                    CustomSizeItem obj = item as CustomSizeItem;
                    if (obj.IsChecked)
                    {
                        selectedItems.Add(obj);
                    }
                }
            }

            if (selectedItems.Count == 1)
            {
                EditBtn.IsEnabled = true;
                EditBtn.Opacity = 1;

                _selectedItem = selectedItems[0];
            }
            else
            {
                EditBtn.IsEnabled = false;
                EditBtn.Opacity = 0.5;

                _selectedItem = null;
            }

            if (selectedItems.Count > 0)
            {
                DeleteBtn.IsEnabled = true;
                DeleteBtn.Opacity = 1;
            }
            else
            {
                DeleteBtn.IsEnabled = false;
                DeleteBtn.Opacity = 0.5;
            }
        }
        //setting's unit: Inch, mm.
        private void RadioButton_Tapped(object sender, RoutedEventArgs e)
        {
            // Both radio buttons share this handler, and Checked fires only for the one that
            // becomes checked, so rbMm's state decides the unit.
            ShowMmOrInchSettings(rbMm.IsChecked.GetValueOrDefault());
        }


        /// <summary>
        /// Mm, Inch option Button hanlder
        /// </summary>
        /// <param name="IsMmShow"></param>
        void ShowMmOrInchSettings(bool IsMmShow)
        {
            // The mm and inch boxes overlap in the same 60-wide cell, so each mode hides the other
            // pair. The info texts set here are also the error messages that ValidateHeightWidth
            // shows.
            string strTempUnit;

            if (IsMmShow)
            {
                this.txtWidthInch.Visibility = System.Windows.Visibility.Hidden;
                this.txtHeightInch.Visibility = System.Windows.Visibility.Hidden;

                this.txtLandscapeInch.Visibility = System.Windows.Visibility.Hidden;
                this.txtPortraitInch.Visibility = System.Windows.Visibility.Hidden;

                this.txtWidthMm.Visibility = System.Windows.Visibility.Visible;
                this.txtHeightMm.Visibility = System.Windows.Visibility.Visible;

                strTempUnit = Localization.Resources.mmText;

                WidthInfo.Text = Localization.Resources.WidthMMText;
                HeightInfo.Text = Localization.Resources.HeightMMText;

                HeightInfo.TextWrapping = TextWrapping.Wrap;
                WidthInfo.TextWrapping = TextWrapping.Wrap;

            }
            else
            {
                this.txtWidthMm.Visibility = System.Windows.Visibility.Hidden;
                this.txtHeightMm.Visibility = System.Windows.Visibility.Hidden;

                this.txtWidthInch.Visibility = System.Windows.Visibility.Visible;
                this.txtHeightInch.Visibility = System.Windows.Visibility.Visible;

                this.txtLandscapeInch.Visibility = System.Windows.Visibility.Visible;
                this.txtPortraitInch.Visibility = System.Windows.Visibility.Visible;

                strTempUnit = Localization.Resources.inText;

                WidthInfo.Text = Localization.Resources.Width1to17InchText;
                HeightInfo.Text = Localization.Resources.Height1to11InchText;

                HeightInfo.TextWrapping = TextWrapping.Wrap;
                WidthInfo.TextWrapping = TextWrapping.Wrap;
            }
            tbLscapeUnit.Text = tbPortraitUnit.Text = strTempUnit;
        }

        /// <summary>
        /// The owner's DeleteCustomSize does the deletion. StaysOpen is true during the call so the
        /// owner's popup stays open while it runs, and is set back to false afterwards so a click
        /// outside closes it again.
        /// </summary>
        private async void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            _Orgin.popcustomSize.StaysOpen = true;

            _Orgin.DeleteCustomSize();


            _Orgin.popcustomSize.StaysOpen = false;

        }

        /// <summary>
        /// Falls back to the first checked item when _selectedItem is null, then fills the editor
        /// from it. Any unit other than "mm." is loaded as inches.
        /// </summary>
        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_listItems != null && _selectedItem == null)
                {
                    foreach (var item in _listItems)
                    {
                        CustomSizeItem obj = item as CustomSizeItem;
                        if (obj.IsChecked)
                        {
                            _selectedItem = obj;
                            break;
                        }
                    }
                }
                if (_selectedItem != null)
                {

                    txtSizeName.Text = _selectedItem.Name;

                    if ("mm.".Equals(_selectedItem.Unit))
                    {
                        rbMm.IsChecked = true;
                        txtWidthMm.Text = _selectedItem.LandscapeValue;
                        txtHeightMm.Text = _selectedItem.PortraitValue;

                        // Called even though setting IsChecked may already have raised
                        // RadioButton_Tapped, because Checked does not fire when the button was
                        // already checked.
                        ShowMmOrInchSettings(true);
                        tbLscapeUnit.Text = tbPortraitUnit.Text = Localization.Resources.mmText;
                    }
                    else
                    {
                        rbInch.IsChecked = true;

                        // Setting the inch boxes runs their TextChanged clamps, so stored values
                        // outside 1..17 or 1..11 are pulled into range.
                        txtWidthInch.Text = _selectedItem.LandscapeValue;
                        txtHeightInch.Text = _selectedItem.PortraitValue;
                        txtLandscapeInch.Text = _selectedItem.LandscapeInchVal;
                        txtPortraitInch.Text = _selectedItem.PortraitInchVal;

                        ShowMmOrInchSettings(false);
                        tbLscapeUnit.Text = tbPortraitUnit.Text = Localization.Resources.inText;
                    }

                    NewSettingsScrVwr.Visibility = System.Windows.Visibility.Visible;
                    NewSettingsGrid.Visibility = System.Windows.Visibility.Visible;
                    NewButtonsPanel.Visibility = System.Windows.Visibility.Visible;

                    SizeListGrid.Visibility = System.Windows.Visibility.Hidden;
                    ListButtonsPanel.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "EditBtn_Click");
            }
        }

        /// <summary>
        /// Runs for both the OK button and the Unloaded event. It pushes the list into the session
        /// singleton, has the main window save its scan settings and refresh the original size
        /// text, starts UnloadAnimation if one is found, and hides the owner's host grid and
        /// PolyShape.
        /// </summary>
        private void CustomControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {


                if (_listItems != null)
                {
                    RemoteScanSession instance = RemoteScanSession.GetInstance();
                    // A new List each time replaces the session's previous list, so deletions made
                    // here are reflected there.
                    instance.CustomSizeItemsList = new List<CustomSizeItem>();
                    foreach (var item in this._listItems)
                    {
                        instance.CustomSizeItemsList.Add(item as CustomSizeItem);
                    }
                }

                MainWindow objMainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
                if (objMainWindow != null)
                {
                    objMainWindow.SaveScanSettingsToXmlFile(true);
                    objMainWindow.originalSettings.UpdateOriginalSizeText();
                }


                // When no storyboard named UnloadAnimation is found, animation_Completed never
                // runs and selectionClosed is not raised.
                Storyboard firstStoryboard = this.TryFindResource("UnloadAnimation") as Storyboard;
                if (firstStoryboard != null)
                {
                    firstStoryboard.Completed += animation_Completed;
                    firstStoryboard.Begin(this);
                }
                _Orgin.GdChild.Visibility = Visibility.Hidden;
                _Orgin.GdChild.Children.Clear();
                _Orgin.PolyShape.Visibility = Visibility.Hidden;



            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "CustomControl_Unloaded");
            }
        }

        /// <summary>
        /// CloseWin repeats the hiding done on close, then listeners of selectionClosed are
        /// notified.
        /// </summary>
        void animation_Completed(object sender, EventArgs e)
        {
            CloseWin();
            if (selectionClosed != null)
            {
                selectionClosed(sender, e);
            }
        }

        /// <summary>
        /// Checks the fields of the active unit and shows the matching info text as the error.
        /// Millimetres: whole numbers, width 25..432 and height 25..297. Inches: the whole part
        /// plus the fraction must lie in 1..17 for width and 1..11.625 for height.
        /// </summary>
        private bool ValidateHeightWidth()
        {
            string strValue;
            bool blnResult;
            try
            {
                if (rbMm.IsChecked.GetValueOrDefault())//mm.
                {
                    strValue = txtWidthMm.Text;//Width
                    if (string.IsNullOrEmpty(strValue))
                    {
                        ShowError(WidthInfo.Text);
                        return false;
                    }
                    // Convert.ToInt32 throws on text that is not a number; the catch then logs the
                    // error and returns false without showing a message.
                    int width = Convert.ToInt32(strValue);

                    if (width < 25 || width > 432)
                    {
                        ShowError(WidthInfo.Text);
                        return false;
                    }
                    strValue = txtHeightMm.Text; // Height
                    if (string.IsNullOrEmpty(strValue))
                    {
                        ShowError(HeightInfo.Text);
                        return false;
                    }
                    int height = Convert.ToInt32(strValue);
                    if (height < 25 || height > 297)
                    {
                        ShowError(HeightInfo.Text);
                        return false;
                    }
                }
                else //inch.
                {
                    strValue = txtWidthInch.Text;//Width
                    if (string.IsNullOrEmpty(strValue))
                    {
                        ShowError(WidthInfo.Text);
                        return false;
                    }
                    // Example: "17" with "1/8" gives 17.125 and is rejected, while "16" with "7/8"
                    // gives 16.875 and passes.
                    double wholeLand = GetDoubleValueOfString(txtLandscapeInch.Text);

                    //only the total (width + inch fraction) is validated
                    if ((Convert.ToDouble(strValue) + (wholeLand) < 1) || (Convert.ToDouble(strValue) + (wholeLand) > 17))
                    {
                        ShowError(WidthInfo.Text);
                        return false;
                    }
                    strValue = txtHeightInch.Text;// Height
                    if (string.IsNullOrEmpty(strValue))
                    {
                        ShowError(HeightInfo.Text);
                        return false;
                    }

                    double wholePort = GetDoubleValueOfString(txtPortraitInch.Text);

                    // 11 with "5/8" gives 11.625, the highest height accepted; 11 with "3/4" gives
                    // 11.75 and is rejected.
                    if ((Convert.ToDouble(strValue) + (wholePort) < 1) || (Convert.ToDouble(strValue) + (wholePort) > 11.625))
                    {
                        ShowError(HeightInfo.Text);
                        return false;
                    }
                }
                blnResult = true;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "ValidateHeightWidth()");
                blnResult = false;
            }
            return blnResult;
        }

        /// <summary>
        /// Rejects names longer than 50 characters as counted by string.Length; an empty name
        /// passes.
        /// </summary>
        private bool ValidateCustomSizeName()
        {
            try
            {
                Validator objValidate = new Validator();
                int nNameLength = txtSizeName.Text.Length;
                if (nNameLength > 50)
                {
                    string strMsg = string.Format("Number of characters can be entered in {0} is exceeded.(Single byte {1} characters or less, Double byte {2} characters or less)", "Name", "50", "25");
                    ShowError(strMsg);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "ValidateCustomSizeName()");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Conver inch string to the double value
        /// </summary>
        /// <param name="InputText"></param>
        /// <returns></returns>
        public double GetDoubleValueOfString(string InputText)
        {
            // Maps eighth-inch fraction text to its value, such as "3/8" to 0.375. "-" and any
            // other text give 0, so a size with no fraction is checked by its whole inches alone.
            double dConvertedValue = 0;
            switch (InputText)
            {
                case "1/8":
                    dConvertedValue = 0.125;
                    break;
                case "1/4":
                    dConvertedValue = 0.25;
                    break;
                case "3/8":
                    dConvertedValue = 0.375;
                    break;
                case "1/2":
                    dConvertedValue = 0.5;
                    break;
                case "5/8":
                    dConvertedValue = 0.625;
                    break;
                case "3/4":
                    dConvertedValue = 0.75;
                    break;
                case "7/8":
                    dConvertedValue = 0.875;
                    break;
                default:
                    dConvertedValue = 0;
                    break;
            }
            return dConvertedValue;
        }



        private void ShowError(string errorMsg)
        {
            // Shows the text in a modal OK message window centred on its owner. A failure to show
            // it is only logged, and the caller still returns false.
            try
            {
                MessageWindow.Show(errorMsg, Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.None, false, "", "", "", WindowStartupLocation.CenterOwner, true, 0, 0);

            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "ShowError");
            }
        }

        /// <summary>
        /// Handles both Checked and Unchecked. Button states are updated from the bound IsChecked
        /// values first. The saved file is then reloaded, and the item with the same Id is written
        /// back with IsChecked false, so the file does not keep check marks.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            EnableEditDeleteButtons();

            // The CheckBox sits inside the item template, so the data item is taken from the
            // Content of the enclosing ListViewItem.
            ListViewItem myListViewItem = GetVisualAncestor<ListViewItem>(sender as CheckBox);
            CustomSizeItem item = myListViewItem.Content as CustomSizeItem;

            CustomSizeItemsList customSizeItemsList = XmlHelper.DeserializeFromFile(App.CustomSizeRegistrationXML, typeof(CustomSizeItemsList)) as CustomSizeItemsList;
            if (customSizeItemsList != null)
            {
                // The freshly read list replaces _customSizeItemsList, so later saves work from
                // the file's contents and order.
                _customSizeItemsList = customSizeItemsList;
            }

            CustomSizeItem resultItem = _customSizeItemsList.Items.FirstOrDefault(s => s.Id == item.Id);

            if (resultItem != null)
            {
                resultItem.IsChecked = false;
            }

            XmlHelper.SerializeToFile(customSizeItemsList, App.CustomSizeRegistrationXML);
        }

        /// <summary>
        /// Walks up the visual tree, starting at the parent of o, and returns the first element
        /// assignable to T, or null once the root is passed.
        /// </summary>
        private static T GetVisualAncestor<T>(DependencyObject o) where T : DependencyObject
        {
            do
            {
                o = System.Windows.Media.VisualTreeHelper.GetParent(o);
            }
            while (o != null && !typeof(T).IsAssignableFrom(o.GetType()));
            return (T)o;
        }

        public void AlignmentForLocalization()
        {
            // Matches both culture codes such as "fr-FR" and neutral codes such as "fr". Setting
            // Width to NaN lets WPF size a button to its content, and the default case sets the
            // widths used for all other languages.
            string strLangCode = generalFunctionObj.GetOsLanguage();
            switch (strLangCode)
            {
                case "fr-FR":
                case "el-GR":
                case "fr":
                case "el":
                    DeleteBtn.Width = Double.NaN;
                    EditBtn.Width = Double.NaN;
                    break;
                case "nl-NL":
                case "de-DE":
                case "nl":
                case "de":
                    BtnCancel.Width = Double.NaN;
                    break;
                case "ru-RU":
                case "ru":
                    BtnCancel.Width = Double.NaN;
                    // Russian widens the control to 340 and the list to the same width.
                    this.Width = 340;
                    EditBtn.Width = 136;
                    lvCustomSizeList.Width = 340;
                    break;
                case "es-ES":
                case "ca-ES":
                case "pl-PL":
                case "es":
                case "ca":
                case "pl":
                    BtnCancel.Width = 100;
                    BtnSave.Width = 100;
                    break;
                default:
                    DeleteBtn.Width = 90;
                    BtnCancel.Width = 60;
                    EditBtn.Width = 90;
                    this.Width = 250;
                    EditBtn.Width = 90;
                    lvCustomSizeList.Width = 300;
                    break;
            }
        }

        private void AdjustHeightOfPopup(Double HeightOfPopup)
        {
            // Sets the height of the Popup that directly hosts this control. If the parent is
            // another kind of element, the cast yields null and the resulting exception is only
            // logged.
            try
            {
                if (this.Parent != null)
                {
                    (this.Parent as System.Windows.Controls.Primitives.Popup).Height = HeightOfPopup;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "AdjustHeightOfPopup");
            }
        }

        private void CustomSizeDialog_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void txtWidthMm_Focus(object sender, RoutedEventArgs e)
        {
            // Runs on both GotFocus and LostFocus. It clamps the width to 25..432 and clears text
            // that is not a whole number, so "500" becomes "432" and "7" becomes "25".
            TextBox objTxtbox = sender as TextBox;
            int width = 0;
            if (int.TryParse(objTxtbox.Text, out width))
            {
                if (width > 432)
                {
                    objTxtbox.Text = "432";
                }
                else if (width < 25)
                {
                    objTxtbox.Text = "25";
                }
            }
            else 
            {
                objTxtbox.Text = "";
            }

            // Gives native keyboard focus to the window that hosts the text box, using its
            // HwndSource handle.
            IntPtr popupHandle = ((System.Windows.Interop.HwndSource)System.Windows.PresentationSource.FromVisual(this.txtWidthMm)).Handle;
            NativeMethods.SetFocus(popupHandle);
        }

        private void txtHeightMm_Focus(object sender, RoutedEventArgs e)
        {
            // Same as txtWidthMm_Focus but for the height, with the range 25..297; "300" becomes
            // "297".
            TextBox objTxtbox = sender as TextBox;
            int Height = 0;
            if (int.TryParse(objTxtbox.Text, out Height))
            {
                if (Height > 297)
                {
                    objTxtbox.Text = "297";
                }
                else if (Height < 25)
                {
                    objTxtbox.Text = "25";
                }
            }
            else 
            {
                objTxtbox.Text = "";
            }
            IntPtr popupHandle = ((System.Windows.Interop.HwndSource)System.Windows.PresentationSource.FromVisual(this.txtHeightMm)).Handle;
            NativeMethods.SetFocus(popupHandle);
        }

        private void CloseWin()
        {
            // Hides and empties the owner's GdChild and hides its PolyShape, so it needs the
            // constructor that sets _Orgin.
            _Orgin.GdChild.Visibility = Visibility.Hidden;
            _Orgin.GdChild.Children.Clear();
            _Orgin.PolyShape.Visibility = Visibility.Hidden;
        }

        public void DefaultClose()
        {
            // Closes by simulating a click. While the editor is shown it acts as Cancel and drops
            // unsaved input; otherwise it acts as OK and runs the full save-and-close path in
            // CustomControl_Unloaded.
            if (NewSettingsScrVwr.Visibility == Visibility.Visible)
            {
                BtnCancel.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
            else
            {
                this.OKBtn.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
        }

        private void txtSizeName_Loaded(object sender, RoutedEventArgs e)
        {
            // Gives native focus to the hosting window when the name box loads. An exception, for
            // instance when there is no presentation source, is only logged.
            try
            {
                if (sender != null)
                {
                    IntPtr popupHandle = ((System.Windows.Interop.HwndSource)System.Windows.PresentationSource.FromVisual(this.txtSizeName)).Handle;
                    NativeMethods.SetFocus(popupHandle);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "txtSizeName_Loaded");
            }
        }
    }
}
