/*
 * Lets the user pick a destination folder and choose how subfolders are named, then hands control
 * back to the host through two events. The folder path lives in SaveInTxtBox, which starts at
 * App.GetDefaultPath() and changes only when the browse dialog returns OK. Two expanders,
 * date/time and hierarchical, act as alternatives: the expanded handlers and the rule handlers
 * close one expander when they open the other, and the constructor opens one of them based on the
 * date/time radio button. Check boxes and radio buttons enable or dim their panels, with opacity
 * 0.5 marking a greyed-out panel. They also pick a single example panel to show, always by first
 * collapsing every example panel through DisableAllPanels.
 */
using LogUtility;
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Controls.Primitives;

namespace NetworkScannerToolNew
{
    /// <summary>
    /// Interaction logic for SendToFolder.xaml
    /// </summary>
    public partial class SendToFolder : UserControl
    {
        /// <summary>
        /// Raised by the OK button with the clicked button as the only argument; no folder or rule
        /// values are passed, so a subscriber has to read them from this control.
        /// </summary>
        public event SendToFolderOKSelectedEvent SendToFolderOKSelected;
        /// <summary>
        /// Raised by the Cancel button in the same way; nothing in this control resets its fields
        /// on cancel.
        /// </summary>
        public event SendToFolderCancelSelectedEvent SendToFolderCancelSelected;
        /// <summary>
        /// Constructor for class SendToFolder
        /// </summary>
        public SendToFolder()
        {
            // Must run first: it builds the named controls from the XAML, and every later line and
            // handler reads them.
            InitializeComponent();
            // Starts the destination at the application default; the browse button replaces it
            // only after an OK.
            SaveInTxtBox.Text = App.GetDefaultPath();
            // Opens one expander to match the radio button state set by InitializeComponent.
            ShowExpanderControls();
        }

        /// <summary>
        /// this function is for OK button event. This will raise the OK selected event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            //passing the values to main window
            SendToFolderOKSelected(sender);

        }

        /// <summary>
        /// this function is for cancel button event. this will raise the cancel selected event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Both OK and Cancel raise their event without a null check, so the host has to
            // subscribe before the user can click either button.
            SendToFolderCancelSelected(sender);
        }          
       
        /// <summary>
        /// this will open a folder browser to choose the destination folder
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BrowseBtn_Click(object sender, RoutedEventArgs e)
        {
            string SelectedPath;
            System.Windows.Forms.FolderBrowserDialog FBD = new System.Windows.Forms.FolderBrowserDialog();
            FBD.Tag = "\\Images\\NST.ico";
            string InitialPath;
            // The dialog starts in the folder currently typed in the box when that folder exists
            // on disk; an empty or missing path falls back to the application default.
            InitialPath = SaveInTxtBox.Text;
            if (System.IO.Directory.Exists(InitialPath))
            {
                FBD.SelectedPath = InitialPath;
            }
            else
            {
                FBD.SelectedPath = App.GetDefaultPath();
            }
            // This is the Windows Forms dialog, so it returns a Forms DialogResult; only OK copies
            // the choice back, and Cancel leaves the typed path as it was.
            System.Windows.Forms.DialogResult RESULT = FBD.ShowDialog();
            if (RESULT == System.Windows.Forms.DialogResult.OK)
            {
                SelectedPath = FBD.SelectedPath;
                SaveInTxtBox.Text = SelectedPath;
            }
            // Frees the dialog's native resources once the chosen path has been read.
            FBD.Dispose();
        }

        /// <summary>
        /// this function is is to enable or disable the input fields for sendtofolder dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CreateSubFolder_Clicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsChecked is a nullable bool, so comparing with true treats an indeterminate box
                // like an unchecked one. The three groups share one state: full opacity when
                // enabled, half opacity when greyed out.
                if (CreateSubFolderChkBox.IsChecked == true)
                {
                    SubFolderNamePanel.IsEnabled = true;
                    SubFolderNamePanel.Opacity = 1.0;
                    SubFolderNamePanel1.IsEnabled = true;
                    SubFolderNamePanel1.Opacity = 1.0;
                    SampleSetOfFolderGrpBx.IsEnabled = true;
                    SampleSetOfFolderGrpBx.Opacity = 1.0;
                }
                else
                {
                    SubFolderNamePanel.IsEnabled = false;
                    SubFolderNamePanel.Opacity = 0.5;
                    SubFolderNamePanel1.IsEnabled = false;
                    SubFolderNamePanel1.Opacity = 0.5;
                    SampleSetOfFolderGrpBx.IsEnabled = false;
                    SampleSetOfFolderGrpBx.Opacity = 0.5;
                }
            }
            catch (Exception ex)
            {
                // On failure the error is logged and the two name panels are left disabled, while
                // the example group box keeps whatever state it had.
                LogUtility.Logger.WriteLog(ex.Message, "CreateSubFolder_Clicked()");
                SubFolderNamePanel.IsEnabled = false;
                SubFolderNamePanel.Opacity = 0.5;
                SubFolderNamePanel1.IsEnabled = false;
                SubFolderNamePanel1.Opacity = 0.5;
            }
        }

        /// <summary>
        /// Date time folder expander expanded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DateTimeExpander_Expanded(object sender, RoutedEventArgs e)
        {
            // Setting the other expander's IsExpanded raises its Collapsed event when the value
            // changes, so opening this expander closes the hierarchical one. Setting this
            // expander's own state again has no effect because the value is already true.
            DateTimeExpander.IsExpanded = true;
            HierarchicalExpander.IsExpanded = false;
            // Unlike the == true tests elsewhere, this negated test enables the panel for both
            // true and an indeterminate null; only an explicit false dims it.
            if (!(CreateDateTimeFolderRadioBtn.IsChecked == false))
            {
                DateFolderPanel.IsEnabled = true;
                DateFolderPanel.Opacity = 1;
            }
            else
            {
                DateFolderPanel.IsEnabled = false;
                DateFolderPanel.Opacity = 0.5;
            }
        }

        /// <summary>
        /// Date time folder expander collapsed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DateTimeExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            // Closing the date/time expander opens the hierarchical one, which keeps one of the
            // two open. Among the handlers, only the two Collapsed ones change the Visibility of
            // DateFolderPanel and FolderHierarchicalPanel; the Expanded handlers change only
            // IsEnabled and Opacity.
            FolderHierarchicalPanel.Visibility = Visibility.Visible;
            HierarchicalExpander.IsExpanded = true;
            DateFolderPanel.Visibility = Visibility.Collapsed;
            
        }

        /// <summary>
        /// Hierarchical folder expander expanded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HierarchicalExpander_Expanded(object sender, RoutedEventArgs e)
        {
            // Mirrors the date/time handler: it closes the other expander and enables the
            // hierarchy panel unless its radio button is explicitly unchecked.
            DateTimeExpander.IsExpanded = false;
            HierarchicalExpander.IsExpanded = true;
            if (!(CreateHierarchicalRadioBtn.IsChecked == false))
            {
                FolderHierarchicalPanel.IsEnabled = true;
                FolderHierarchicalPanel.Opacity = 1;
            }
            else
            {
                FolderHierarchicalPanel.IsEnabled = false;
                FolderHierarchicalPanel.Opacity = 0.5;
            }
        }

        /// <summary>
        /// Hierarchical folder expander collapsed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HierarchicalExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            // Mirrors the date/time collapsed handler: it hides the hierarchy panel, shows the
            // date panel and reopens the date/time expander.
            FolderHierarchicalPanel.Visibility = Visibility.Collapsed;
            DateFolderPanel.Visibility = Visibility.Visible;
            DateTimeExpander.IsExpanded = true;
        }

        /// <summary>
        /// Check box event for enable/disable the saved date time creation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CreateFoldrSavedDateChkBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the date-time sub-panel's enabled state is set here; the example shown also
                // depends on this box, so it is refreshed right after.
                if (CreateFoldrSavedDateChkBox.IsChecked == true)
                {
                    this.SubFolderDateTimePanel.IsEnabled = true;
                    this.SubFolderDateTimePanel.Opacity = 1;
                }
                else
                {
                    this.SubFolderDateTimePanel.IsEnabled = false;
                    this.SubFolderDateTimePanel.Opacity = 0.5;
                }
                // FolderLevelRule_Checked ignores both arguments, so passing null is enough to
                // recompute which example panel is visible; this call also forces the hierarchical
                // expander open.
                FolderLevelRule_Checked(null, null);
            }
            catch (Exception ex)
            {
                // On failure the error is logged and the name panels are disabled, the same
                // fallback as the sub-folder check box handler.
                LogUtility.Logger.WriteLog(ex.Message, "CreateSubFolder_Clicked()");
                SubFolderNamePanel.IsEnabled = false;
                SubFolderNamePanel.Opacity = 0.5;
                SubFolderNamePanel1.IsEnabled = false;
                SubFolderNamePanel1.Opacity = 0.5;
            }
        }

        /// <summary>
        /// radiobutton checked event for time/date/month rule
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Expects sender to be a RadioButton named TimeRule, DateRule or MonthRule. The name
            // is read from sender rather than from each button's IsChecked, because in the Checked
            // event the sender is the button just chosen. Any other name leaves the current
            // example in place.
            RadioButton rule = sender as RadioButton;
            // The hierarchy check box picks between the layered and flat examples. This mapping
            // must stay in step with MakeHierarchyDateChkBox_StateChanged, which chooses among the
            // same six panels from the buttons' checked state. For example, DateRule with the box
            // checked shows DateHierarchyExamplePanel.
            if (MakeHierarchyDateChkBox.IsChecked == true)
            {
                if (rule.Name == "TimeRule")
                {
                    DisableAllPanels();
                    this.TimeHierarchyExamplePanel.Visibility = Visibility.Visible;
                }
                else if (rule.Name == "DateRule")
                {
                    DisableAllPanels();
                    this.DateHierarchyExamplePanel.Visibility = Visibility.Visible;
                }
                else if (rule.Name == "MonthRule")
                {
                    DisableAllPanels();
                    this.MonthHierarchyExamplePanel.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (rule.Name == "TimeRule")
                {
                    DisableAllPanels();
                    this.TimeExamplePanel.Visibility = Visibility.Visible;
                }
                else if (rule.Name == "DateRule")
                {
                    DisableAllPanels();
                    this.DateExamplePanel.Visibility = Visibility.Visible;
                }
                else if (rule.Name == "MonthRule")
                {
                    DisableAllPanels();
                    this.MonthExamplePanel.Visibility = Visibility.Visible;
                }

            }
        }

        /// <summary>
        /// Disabling example panel elements
        /// </summary>
        private void DisableAllPanels()
        {
            // Collapses all 21 example panels so a caller can then make exactly one visible;
            // despite the name, only Visibility changes and IsEnabled is left alone. Any new
            // example panel has to be added here, or it will stay visible next to the one shown
            // next.
            TimeExamplePanel.Visibility = Visibility.Collapsed;
            DateExamplePanel.Visibility = Visibility.Collapsed;
            MonthExamplePanel.Visibility = Visibility.Collapsed;
            TimeHierarchyExamplePanel.Visibility = Visibility.Collapsed;
            DateHierarchyExamplePanel.Visibility = Visibility.Collapsed;
            MonthHierarchyExamplePanel.Visibility = Visibility.Collapsed;
            Level1ExamplePanel.Visibility = Visibility.Collapsed;
            Level2ExamplePanel.Visibility = Visibility.Collapsed;
            Level3ExamplePanel.Visibility = Visibility.Collapsed;
            Level1ExampleBeginPanel.Visibility = Visibility.Collapsed;
            Level2ExampleBeginPanel.Visibility = Visibility.Collapsed;
            Level3ExampleBeginPanel.Visibility = Visibility.Collapsed;
            Level1ExampleEndPanel.Visibility = Visibility.Collapsed;
            Level2ExampleEndPanel.Visibility = Visibility.Collapsed;
            Level3ExampleEndPanel.Visibility = Visibility.Collapsed;
            Level1ExampleBeginThreeLayeredPanel.Visibility = Visibility.Collapsed;
            Level2ExampleBeginThreeLayeredPanel.Visibility = Visibility.Collapsed;
            Level3ExampleBeginThreeLayeredPanel.Visibility = Visibility.Collapsed;
            Level1ExampleEndThreeLayeredPanel.Visibility = Visibility.Collapsed;
            Level2ExampleEndThreeLayeredPanel.Visibility = Visibility.Collapsed;
            Level3ExampleEndThreeLayeredPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Example panels visibility based on hierarchical folder rule
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FolderLevelRule_Checked(object sender, RoutedEventArgs e)
        {
            // Any change to the folder-level rules forces the hierarchical expander open and its
            // panel enabled, whatever the state of its radio button.
            DateTimeExpander.IsExpanded = false;
            HierarchicalExpander.IsExpanded = true;
            FolderHierarchicalPanel.IsEnabled = true;
            FolderHierarchicalPanel.Opacity = 1;
            // Chooses one of 15 examples. With the saved-date box checked, begin or end rule,
            // layered or flat, and level 1 to 3 give 12 panels; without it, the level alone picks
            // from three. For example, saved-date checked, CreateEndRule checked, the layered box
            // unchecked and FolderLevel2Rule checked shows Level2ExampleEndPanel.
            if (CreateFoldrSavedDateChkBox.IsChecked == true)
            {
                // If neither the begin nor the end rule is checked, no branch runs and the
                // previous example stays visible.
                if (CreateBeginRule.IsChecked == true)
                {
                    if (MakeSavedDateHierarhyChkBox.IsChecked == true)
                    {
                        if (FolderLevel1Rule.IsChecked == true)
                        {
                            DisableAllPanels();
                            Level1ExampleBeginThreeLayeredPanel.Visibility = Visibility.Visible;
                        }
                        else if (FolderLevel2Rule.IsChecked == true)
                        {
                            DisableAllPanels();
                            Level2ExampleBeginThreeLayeredPanel.Visibility = Visibility.Visible;
                        }
                        else if (FolderLevel3Rule.IsChecked == true)
                        {
                            DisableAllPanels();
                            Level3ExampleBeginThreeLayeredPanel.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        if (FolderLevel1Rule.IsChecked == true)
                        {
                            DisableAllPanels();
                            Level1ExampleBeginPanel.Visibility = Visibility.Visible;
                        }
                        else if (FolderLevel2Rule.IsChecked == true)
                        {
                            DisableAllPanels();
                            Level2ExampleBeginPanel.Visibility = Visibility.Visible;
                        }
                        else if (FolderLevel3Rule.IsChecked == true)
                        {
                            DisableAllPanels();
                            Level3ExampleBeginPanel.Visibility = Visibility.Visible;
                        }
                    }
                }
                else if (CreateEndRule.IsChecked == true)
                {
                    if (MakeSavedDateHierarhyChkBox.IsChecked == true)
                    {
                        if (FolderLevel1Rule.IsChecked == true)
                        {
                            DisableAllPanels();
                            Level1ExampleEndThreeLayeredPanel.Visibility = Visibility.Visible;
                        }
                        else if (FolderLevel2Rule.IsChecked == true)
                        {
                            DisableAllPanels();
                            Level2ExampleEndThreeLayeredPanel.Visibility = Visibility.Visible;
                        }
                        else if (FolderLevel3Rule.IsChecked == true)
                        {
                            DisableAllPanels();
                            Level3ExampleEndThreeLayeredPanel.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        if (FolderLevel1Rule.IsChecked == true)
                        {
                            DisableAllPanels();
                            Level1ExampleEndPanel.Visibility = Visibility.Visible;
                        }
                        else if (FolderLevel2Rule.IsChecked == true)
                        {
                            DisableAllPanels();
                            Level2ExampleEndPanel.Visibility = Visibility.Visible;
                        }
                        else if (FolderLevel3Rule.IsChecked == true)
                        {
                            DisableAllPanels();
                            Level3ExampleEndPanel.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
            else
            {
                // Likewise, when no level rule is checked, DisableAllPanels is not called and the
                // current example is kept.
                if (FolderLevel1Rule.IsChecked == true)
                {
                    DisableAllPanels();
                    Level1ExamplePanel.Visibility = Visibility.Visible;
                }
                else if (FolderLevel2Rule.IsChecked == true)
                {
                    DisableAllPanels();
                    Level2ExamplePanel.Visibility = Visibility.Visible;
                }
                else if (FolderLevel3Rule.IsChecked == true)
                {
                    DisableAllPanels();
                    Level3ExamplePanel.Visibility = Visibility.Visible;
                }
            }
            
            
        }

        /// <summary>
        /// check box event to make the level 3 hierarchy for time date month option
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void MakeHierarchyDateChkBox_StateChanged(object sender, RoutedEventArgs e)
        {
            try
            {
            // Changing the hierarchy box forces the date/time expander open and its panel enabled,
            // the reverse of what FolderLevelRule_Checked does for the hierarchical side.
            DateTimeExpander.IsExpanded = true;
            HierarchicalExpander.IsExpanded = false;
            DateFolderPanel.IsEnabled = true;
            DateFolderPanel.Opacity = 1;
                // Makes the same six-way choice as RadioButton_Checked, but reads each rule
                // button's IsChecked because the sender here is the check box; with no rule
                // checked, nothing changes.
                if (MakeHierarchyDateChkBox.IsChecked == true)
                {
                    if (TimeRule.IsChecked == true)
                    {
                        DisableAllPanels();
                        this.TimeHierarchyExamplePanel.Visibility = Visibility.Visible;
                    }
                    else if (DateRule.IsChecked == true)
                    {
                        DisableAllPanels();
                        this.DateHierarchyExamplePanel.Visibility = Visibility.Visible;
                    }
                    else if (MonthRule.IsChecked == true)
                    {
                        DisableAllPanels();
                        this.MonthHierarchyExamplePanel.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    if (TimeRule.IsChecked == true)
                    {
                        DisableAllPanels();
                        this.TimeExamplePanel.Visibility = Visibility.Visible;
                    }
                    else if (DateRule.IsChecked == true)
                    {
                        DisableAllPanels();
                        this.DateExamplePanel.Visibility = Visibility.Visible;
                    }
                    else if (MonthRule.IsChecked == true)
                    {
                        DisableAllPanels();
                        this.MonthExamplePanel.Visibility = Visibility.Visible;
                    }
                  
                }
            }
            catch(Exception ex)
            {
                // Errors are only logged; panels keep whatever state they reached before the
                // exception.
                LogUtility.Logger.WriteLog(ex.Message, "MakeHierarchyDateChkBox");
            }
        }
    
        /// <summary>
        /// Show expander controls
        /// </summary>
        private void ShowExpanderControls()
        {
            // Runs once from the constructor, so it only opens an expander and never closes the
            // other one; a null or false date/time radio button opens the hierarchical one.
            if (CreateDateTimeFolderRadioBtn.IsChecked == true)
            {
                DateTimeExpander.IsExpanded = true;
            }
            else
            {
                HierarchicalExpander.IsExpanded = true;
            }
        }

    }
}
