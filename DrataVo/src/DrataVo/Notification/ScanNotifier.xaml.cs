/*
 * Shows the files listed in the scan record XML in a borderless, draggable list window, newest
 * first, and opens a chosen file's folder in the shell. When the list view loads, entries whose
 * files are at least the configured number of days old are pruned from the XML and saved. The list
 * is then rebuilt from the XML on the UI dispatcher, and a FileSystemWatcher queues the same
 * rebuild on every later change to that file. The bound ObservableCollection is always refilled in
 * place, so ItemsSource keeps pointing at the same instance while rebuilds and header-click sorts
 * reorder it. A static selected path is kept in step by the mouse, key and first-item handlers,
 * and the Open Folder button acts on it. File names are measured in a locale-chosen font and
 * shortened in the middle with an ellipsis so they fit the name column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Microsoft.Win32;
using SerializeManager;
using LogUtility;

namespace DrataVo.Notification
{
    /// <summary>
    /// Interaction logic for ScanNotifier.xaml
    /// </summary>
    public partial class ScanNotifier : System.Windows.Window
    {
        /// <summary>
        /// Full path to the scan record XML, resolved once in the constructor; the loader, the
        /// pruner and the watcher all use it.
        /// </summary>
        private string strScanFileDetailsXmlPath = string.Empty;

        /// <summary>
        /// Root element name used to build the XPath that finds the File nodes.
        /// </summary>
        string rootNode = "ScanFileDetails";

        /// <summary>
        /// Watcher for the scan record XML; kept so it can be stopped when the window closes or
        /// when the list view loads again.
        /// </summary>
        FileSystemWatcher scanXmlWatcher = null;

        /// <summary>
        /// Holds the collection bound to FileListLs; code only clears and refills it and never
        /// replaces it, so the binding stays live.
        /// </summary>
        FileListViewModal fileListOc = new FileListViewModal();
        /// <summary>
        /// Last direction used for each column; the default is Ascending, so the first click on
        /// either header sorts descending.
        /// </summary>
        ListSortDirection PreviousFileSortDirection;
        ListSortDirection PreviousDateSortDirection;

        /// <summary>
        /// When true, BdBlock_SizeChanged still sizes the name TextBlock but skips the centre
        /// trimming.
        /// </summary>
        bool IsColHdrDblClicked = false;

        public FileListViewModal FileListOc
        {
            get { return fileListOc; }
            set { fileListOc = value; }
        }

        public ListSortDirection previousFileSortDirection
        {
            get { return PreviousFileSortDirection; }
            set { PreviousFileSortDirection = value; }
        }

        public ListSortDirection previousDateSortDirection
        {
            get { return PreviousDateSortDirection; }
            set { PreviousDateSortDirection = value; }
        }

        /// <summary>
        /// Static, so the chosen path is shared by every ScanNotifier instance in the process; an
        /// empty value means there is nothing to open.
        /// </summary>
        public static string selectedFilePathInList
        {
            get { return SelectedFilePathInList; }
            set { SelectedFilePathInList = value; }
        }

        public ScanNotifier()
        {
            // The collection is created before InitializeComponent and bound after the theme is
            // merged; no data is read here, because loading waits for the list view's Loaded
            // event.
            strScanFileDetailsXmlPath = FileHelper.GetNstAppDataPath("2.0.10", "ScanFileDetails.xml", true);

            FileListOc.fileList = new System.Collections.ObjectModel.ObservableCollection<FileListObject>();

            InitializeComponent();
            Closed += (s, args) => StopScanXmlWatcher();
            LoadResources();
            try
            {
                FileListLs.ItemsSource = FileListOc.fileList;

            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "scannotifier");
            }
        }
        public void InvokeMethod()
        {
            // Raising Topmost briefly pushes the window above the others, and clearing it right
            // after stops the window from staying pinned on top.
            Activate();
            Topmost = true;
            Thread.Sleep(10);
            Topmost = false;
            Focus();
        }
        #region Set Themes

        private void LoadResources()
        {
            // ThemeIndex "3" merges the black theme, "2" the gray one, and any other non-blank
            // value the blue one. A missing config or a blank index leaves the XAML resources
            // untouched. Read or parse errors are logged, and the window keeps its default look.
            try
            {
                NstConfigEntry nstConfigFile = XmlHelper.DeserializeFromFileWithIPSyncObj(FileHelper.GetNstAppDataPath("2.0.10", "NstConfig.xml", true), typeof(NstConfigEntry)) as NstConfigEntry;

                if (nstConfigFile != null && nstConfigFile.ThemeIndex != null && nstConfigFile.ThemeIndex.Trim() != string.Empty)
                {
                    if (nstConfigFile.ThemeIndex == "3")
                    {
                        // Clearing before adding keeps exactly one theme dictionary merged.
                        this.Resources.MergedDictionaries.Clear();


                        this.Resources.MergedDictionaries.Add(

                            new ResourceDictionary()
                            {

                                Source = new Uri("pack://application:,,,/DrataVo;component/Themes/BlackTheme.xaml", UriKind.Absolute)

                            }

                           );
                    }
                    else if (nstConfigFile.ThemeIndex == "2")
                    {
                        this.Resources.MergedDictionaries.Clear();


                        this.Resources.MergedDictionaries.Add(

                            new ResourceDictionary()
                            {

                                Source = new Uri("pack://application:,,,/DrataVo;component/Themes/GrayTheme.xaml", UriKind.Absolute)

                            }

                           );
                    }
                    else
                    {
                        this.Resources.MergedDictionaries.Clear();


                        this.Resources.MergedDictionaries.Add(

                            new ResourceDictionary()
                            {

                                Source = new Uri("pack://application:,,,/DrataVo;component/Themes/BlueTheme.xaml", UriKind.Absolute)

                            }
                            
                           );
                    }

                }

            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "LoadResources()");
            }


        }

        #endregion
       
        /// <summary>
        /// / Removes the file entry from the ScanFileDetails xml if the file gets older than the given duration. So that it won't be listed
        /// </summary>
        private void removeOldScanFileDetailsFromScanNotifierXML()
        {
            // Stays zero if the config cannot be read, and then every entry is dropped, since the
            // floored age is zero or more for any file not dated in the future.
            int DataTypeMaxDays = 0;
            string currentUserName = WindowsIdentity.GetCurrent().Name;
            ScanFileDetails ScanFileDetailsXmlObject = XmlHelper.DeserializeFromFileWithIPSyncObj(strScanFileDetailsXmlPath, typeof(ScanFileDetails)) as ScanFileDetails;
            NstConfigEntry nstConfigFile = XmlHelper.DeserializeFromFileWithIPSyncObj(FileHelper.GetNstAppDataPath("2.0.10", "NstConfig.xml", true), typeof(NstConfigEntry)) as NstConfigEntry;

            if (nstConfigFile != null)
            {
                DataTypeMaxDays = nstConfigFile.nstConfig.ScanNotifier.DisplayLimitInDays;
            }

            if (ScanFileDetailsXmlObject != null)
            {
                ScanUser scanUser = ScanFileDetailsXmlObject.Users.Items.FirstOrDefault(item => item.Name == currentUserName);
                if (scanUser != null)
                {
                    List<ScannedFile> listOfFiles = scanUser.Files.Items;
                    List<ScannedFile> fileinfoToRemove = new List<ScannedFile>();

                    for (int i = 0; i < listOfFiles.Count; i++)
                    {
                        ScannedFile currentfile = listOfFiles[i];
                        // Age is measured from the file's creation time on disk, not from anything
                        // stored in the XML. For a missing file the API returns a fixed early
                        // default time, so its age is huge and the entry is always removed.
                        TimeSpan timeOld = DateTime.Now.Subtract(File.GetCreationTime(currentfile.Name));

                        // Whole days are compared. With a 7-day limit, an age of 6.9 days floors
                        // to 6 and the entry stays; 7.2 floors to 7 and it goes.
                        if (Math.Floor(timeOld.TotalDays) >= DataTypeMaxDays)
                        {
                            fileinfoToRemove.Add(currentfile);
                        }
                    }
                    // Removal runs after the scan, so the list is not changed while it is being
                    // indexed.
                    foreach (ScannedFile item in fileinfoToRemove)
                    {
                        listOfFiles.Remove(item);
                    }
                    // The file is rewritten even when nothing was removed.
                    XmlHelper.SerializeToFileWithIPSyncObj(ScanFileDetailsXmlObject, strScanFileDetailsXmlPath);
                }
            }

        }

        private void FileListItemListView_Loaded(object sender, EventArgs e)
        {
            // Order matters here. The XML is pruned and saved first, so the queued rebuild reads
            // only the entries that survived. The rebuild runs after this handler returns, then
            // the window is brought forward, and the watcher starts last to pick up later writes.
            removeOldScanFileDetailsFromScanNotifierXML();
            Dispatcher.BeginInvoke(new FocusItem(PopulateDataGridContent), System.Windows.Threading.DispatcherPriority.Normal);
            InvokeMethod();
            WatchScanNotifierXMLFileChanges();
        }
        /// <summary>
        /// Method to load the XML document
        /// </summary>
        /// <param name="xmlFilePath">Path of the XML file</param>
        /// <returns></returns>
        public XmlDocument LoadXMLDocument(string xmlFilePath)
        {
            // Copies the whole file into memory and parses it from there as UTF-8, so the file
            // handle is held only for the raw read. Any failure is logged and null is returned.
            XmlDocument xDoc = new XmlDocument();
            try
            {

                // FileShare.ReadWrite is needed because another process may still hold the file open.

                FileStream fileStream = new FileStream(xmlFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                byte[] buffer = new byte[fileStream.Length];
                fileStream.Read(buffer, 0, buffer.Length);
                fileStream.Close();
                using (MemoryStream memoryStream = new MemoryStream(buffer))
                {
                    using (TextReader tr1 = new StreamReader(memoryStream, Encoding.UTF8))
                    {
                        xDoc.Load(tr1);
                        tr1.Close();
                        memoryStream.Close();
                        buffer = null;
                    }
                }
                return xDoc;
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "LoadXMLDocument");
                return null;
            }
        }
        /// <summary>
        /// Gets the content from XML and Populates the Data in the List, called in a Dispatcher invoke method.
        /// </summary>
        private void PopulateDataGridContent()
        {
            try
            {
                // Runs on the UI thread, queued by the Loaded handler and by OnChanged. If the XML
                // does not exist, the list is left as it is. Otherwise the collection is emptied
                // and refilled from every File node. A null document throws here, is logged, and
                // leaves the list empty.
                if (File.Exists(strScanFileDetailsXmlPath))
                {
                    if (FileListOc.fileList.Count > 0)
                    {
                        FileListOc.fileList.Clear();
                    }
                    XmlNodeList xFileDetails = LoadXMLDocument(strScanFileDetailsXmlPath).SelectNodes(rootNode + "/Users/User/Files/File");
                    string fileScanName = string.Empty;
                    foreach (XmlNode currFile in xFileDetails)
                    {
                        // The Name attribute holds a full path. A node without it throws, and the
                        // outer catch logs the error, so the remaining nodes are not read.
                        fileScanName = currFile.Attributes["Name"].InnerText;
                        // Files no longer on disk are skipped, so the list only shows files that
                        // still exist.
                        if (File.Exists(fileScanName))
                        {
                            FileListObject file = new FileListObject();
                            // The name column binds to fileName, and filePath keeps the full path
                            // for Open Folder; the date shown comes from the disk.
                            file.fileName = Path.GetFileName(fileScanName);
                            file.creationDate = File.GetCreationTime(fileScanName);
                            file.filePath = fileScanName;
                            FileListOc.fileList.Add(file);
                        }

                    }
                    // Sorting and first-item selection happen there, so every rebuild shows the
                    // newest file first.
                    UpdateObservableCollection();

                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "PopulateDataGridContent");
            }
        }
        /// <summary>
        /// This method will sort the items in the ListView when the file is added in the XML
        /// </summary>
        private void UpdateObservableCollection()
        {
            List<FileListObject> sortedList = new List<FileListObject>();
            // An empty list disables and dims Open Folder. Otherwise the items are sorted by
            // creation date, newest first, and written back; files created 2, 9 and 5 days ago end
            // up in the order 2, 5, 9. The first row is then selected.
            if (FileListOc.fileList.Count == 0)
            {
                btnOpenFolder.IsEnabled = false;
                btnOpenFolder.Opacity = 0.5;
            }
            else
            {
                btnOpenFolder.IsEnabled = true;
                btnOpenFolder.Opacity = 1;
                sortedList = FileListOc.fileList.OrderByDescending(x => x.creationDate).ToList();
                // Clearing and re-adding, rather than assigning a new collection, keeps the
                // ListView's ItemsSource bound to this instance.
                FileListOc.fileList.Clear();

                sortedList.ForEach(x => { FileListOc.fileList.Add(x); });
                SetFocustoFirstItem();
            }

        }
        /// <summary>
        /// This method will set the focus on first item in the list view.
        /// </summary>
        private void SetFocustoFirstItem()
        {
            // Callers make sure there is at least one item. Selecting index 0 and storing its path
            // keeps Open Folder aimed at the visible selection.
            FileListLs.SelectedIndex = 0;
            // dynamic reads filePath off the selected FileListObject without a cast.
            selectedFilePathInList = ((dynamic)FileListLs.SelectedItems[0]).filePath;
            // The ListView's first visual child is expected to be a Decorator wrapping the
            // ScrollViewer, and scrolling to the top-left brings the selected first row into view.
            // Before the template is applied there are no children, so scrolling is skipped.
            if (VisualTreeHelper.GetChildrenCount(FileListLs) > 0)
            {
                DependencyObject border = VisualTreeHelper.GetChild(FileListLs, 0);
                if (border is Decorator)
                {
                    ScrollViewer scrollViewer = (((border as Decorator).Child) as ScrollViewer);
                    scrollViewer.ScrollToTop();
                    scrollViewer.ScrollToLeftEnd();
                }
            }
        }
        /// <summary>
        /// /monitors the XML file whether there is any change. If there is any change then update the List by calling PopulateDataGridContent method.
        /// </summary>
        public void WatchScanNotifierXMLFileChanges()
        {
            string strFilePath = Path.GetDirectoryName(strScanFileDetailsXmlPath);
            string strFileName = Path.GetFileName(strScanFileDetailsXmlPath);
            try
            {
                // Watches only the XML's own file name inside its folder, so other files in that
                // folder raise nothing.
                StopScanXmlWatcher();
                FileSystemWatcher watcher = new FileSystemWatcher(strFilePath)
                {
                    Filter = strFileName,
                    NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.CreationTime
                };
                // Create, delete and rename all lead to the same rebuild. After a delete, the list
                // stays as it was, because PopulateDataGridContent needs the file to exist.
                watcher.Changed += new FileSystemEventHandler(OnChanged);
                watcher.Created += new FileSystemEventHandler(OnChanged);
                watcher.Deleted += new FileSystemEventHandler(OnChanged);
                watcher.Renamed += new RenamedEventHandler(OnChanged);
                watcher.Error += new ErrorEventHandler(OnError);
                scanXmlWatcher = watcher;
                // Events start flowing only after all handlers are attached.
                watcher.EnableRaisingEvents = true;   
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "WatchFolderNotifierXMLFileChanges");
            }

        }
        private void StopScanXmlWatcher()
        {
            if (scanXmlWatcher != null)
            {
                scanXmlWatcher.EnableRaisingEvents = false;
                scanXmlWatcher.Dispose();
                scanXmlWatcher = null;
            }
        }
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            // Watcher events arrive on a worker thread, so the rebuild is queued to the UI
            // dispatcher, where the bound collection and controls must be changed. One save can
            // raise several events; each run rebuilds from scratch and gives the same list.
            Dispatcher.BeginInvoke(new FocusItem(PopulateDataGridContent), System.Windows.Threading.DispatcherPriority.Normal);
        }
        private void OnError(object source, ErrorEventArgs e)
        {
            // Only buffer overflows are logged; other watcher errors pass without a log entry.
            if (e.GetException().GetType() == typeof(System.IO.InternalBufferOverflowException))
            {
                LogUtility.Logger.WriteLog(e.GetException().Message, "OnError()");
            }
        }
        /// <summary>
        /// Parameterless delegate used to hand PopulateDataGridContent to Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void FocusItem();
        /// <summary>
        /// This event will triggered when clicked on List Name Header.
        /// </summary>
        private void GridViewNameColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Toggles between descending and ascending by file name, starting with descending.
                // For names a, c, b, the first click shows c, b, a and the second shows a, b, c.
                // The reordered items go back into the same collection, and the first row is
                // selected. On an empty list the click does nothing.
                GridViewColumnHeader headerClicked = sender as GridViewColumnHeader;
                if (sender != null && FileListOc.fileList.Count > 0)
                {
                    List<FileListObject> sortedFiles = FileListOc.fileList.OrderBy(x => x.fileName).ToList();
                    ListSortDirection sortDir = ListSortDirection.Ascending;
                    if (previousFileSortDirection == ListSortDirection.Ascending)
                    {
                        sortedFiles = FileListOc.fileList.OrderByDescending(x => x.fileName).ToList();
                        sortDir = ListSortDirection.Descending;
                        previousFileSortDirection = ListSortDirection.Descending;
                    }
                    else
                        previousFileSortDirection = ListSortDirection.Ascending;

                    ListViewColumnSort.ApplySort(FileListLs.Items, headerClicked.Name, FileListLs, headerClicked, sortDir);


                    FileListOc.fileList.Clear();
                    sortedFiles.ForEach(x => { FileListOc.fileList.Add(x); });
                    SetFocustoFirstItem();
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GridViewNameColumnHeader_Click");
            }

        }
        /// <summary>
        /// when clicked on close then close the scan notifier window
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// When clicked of selection changed then enable button.
        /// </summary>
        private void File_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Wired on every ListViewItem through the window style, so it runs after a click on
            // any row. It records the selected row's full path, or clears it when nothing is
            // selected, and sets the button state to match.
            if (sender is ListViewItem)
            {
                if (FileListLs.SelectedItems.Count != 0)
                {
                    selectedFilePathInList = ((dynamic)FileListLs.SelectedItems[0]).filePath;
                }
            }

            if (FileListLs.SelectedItems.Count == 0)
            {
                selectedFilePathInList = "";
            }

            btnOpenFolder.IsEnabled = FileListLs.SelectedItems.Count == 0 ? false : true;
            if (FileListLs.SelectedItems.Count == 0)
            {
                btnOpenFolder.Opacity = 0.5;
            }
            else
            {
                btnOpenFolder.Opacity = 1;
            }
        }
        /// <summary>
        /// Event triggered when selection changed.
        /// </summary>
        private void FileListLs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only toggles Open Folder. The stored path is updated by the mouse, key and
            // first-item handlers, not here.
            if (FileListLs.SelectedItems.Count != 0)
            {
                btnOpenFolder.IsEnabled = true;
                btnOpenFolder.Opacity = 1;
            }
            else
            {
                btnOpenFolder.IsEnabled = false;
                btnOpenFolder.Opacity = 0.5;
            }
        }
        /// <summary>
        /// Open File Location in explorer.exe
        /// </summary>
        private void btnOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no recorded path there is nothing to open.
                if (string.IsNullOrEmpty(selectedFilePathInList))
                {
                    return;
                }
                // If the file no longer exists, the folder taken from its path is opened through
                // the shell instead.
                if (!File.Exists(selectedFilePathInList))
                {
                    ProcessStartInfo processStartInfo = new ProcessStartInfo(Path.GetDirectoryName(selectedFilePathInList));
                    processStartInfo.UseShellExecute = true;
                    processStartInfo.Verb = "Open";
                    Process.Start(processStartInfo);
                    return;
                }
                // For an existing file, Explorer opens its folder with the file highlighted; the
                // quotes keep paths with spaces in one argument.
                Process.Start("explorer.exe", string.Format("/select,\"{0}\"", selectedFilePathInList));
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "In btnOpenFolder_Click");
            }
        }
        /// <summary>
        /// Triggered when clicked on Update Date. 
        /// </summary>
        private void GridViewDateColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the same toggle as the name header, but by creation date. The first click
                // gives newest first, the order a rebuild already produces, and the second click
                // gives oldest first.
                GridViewColumnHeader headerClicked = sender as GridViewColumnHeader;
                if (sender != null && FileListOc.fileList.Count > 0)
                {
                    List<FileListObject> sortedFiles = FileListOc.fileList.OrderBy(x => x.creationDate).ToList();
                    ListSortDirection sortDir = ListSortDirection.Ascending;
                    if (previousDateSortDirection == ListSortDirection.Ascending)
                    {
                        sortedFiles = FileListOc.fileList.OrderByDescending(x => x.creationDate).ToList();
                        sortDir = ListSortDirection.Descending;
                        previousDateSortDirection = ListSortDirection.Descending;
                    }
                    else
                        previousDateSortDirection = ListSortDirection.Ascending;

                    ListViewColumnSort.ApplySort(FileListLs.Items, headerClicked.Name, FileListLs, headerClicked, sortDir);


                    FileListOc.fileList.Clear();
                    sortedFiles.ForEach(x => { FileListOc.fileList.Add(x); });
                    SetFocustoFirstItem();
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GridViewDateColumnHeader_Click");
            }
        }
        /// <summary>
        /// Triggered when clicked on any part of scan notifier to move it.
        /// </summary>

        private void TitlePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only left-button presses start DragMove, since the borderless window has no system
            // title bar to drag.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }
        private void BdBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            TextBlock tb = null;

            // Runs whenever a name cell's Border resizes. The full name is restored from the
            // Border's Tag first, so each resize trims from the original text and not from an
            // earlier shortened one. With no locale value in the registry, the cell is left
            // unchanged.
            tb = FindChild<TextBlock>((Border)sender, "FileName");
            RegistryWrapper RegWrapp = new RegistryWrapper();
            // A locale value from the LocalMachine registry picks the font used to measure the
            // name.
            object SelectedLocale = RegWrapp.Read("SOFTWARE\\FenlaBex\\NST", "ResourceLocale", RegistryHive.LocalMachine);
            int intLocaleID = 0;
            if (SelectedLocale != null)
            {
                intLocaleID = Convert.ToInt16(SelectedLocale.ToString());
                
                if (tb != null)
                {
                    tb.Text = Convert.ToString(((Border)sender).Tag);
                }
                
                string fontFamilyName = string.Empty;
                if (intLocaleID == 2052)
                {
                    fontFamilyName = "Microsoft YaHei";
                }
                else if (intLocaleID == 1028 || intLocaleID == 31748)
                {
                    fontFamilyName = "PMingLiU";
                }
                else
                {
                    fontFamilyName = "Segoe UI Semi";
                }
                if (tb != null)
                {
                    // The name is measured at size 12 in the chosen font, and the TextBlock is
                    // given that width. FileNameTextblock_Loaded compares this width with the cell
                    // width when it is called with a null e.
                    FormattedText formattedText = new FormattedText(tb.Text,
                                                                            CultureInfo.CurrentCulture,
                                                                            FlowDirection.LeftToRight,
                                                                            new Typeface(fontFamilyName),
                                                                            12, System.Windows.Media.Brushes.White);
                    tb.Width = formattedText.Width;
                    // Trimming is skipped while IsColHdrDblClicked is set.
                    if (!IsColHdrDblClicked)
                    {
                        FileNameTextblock_Loaded(tb, null);
                    }
                }
            }
        }
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            // Depth-first search of the visual tree for the first T whose Name equals childName,
            // or simply the first T when childName is empty. A T whose name does not match is not
            // searched below; only children of other types are descended into. Returns null for a
            // null parent or when nothing matches.
            if (parent == null)
            {
                return null;
            }

            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                //// If the child is not of the request child type child
                T childType = child as T;
                if (childType == null)
                {
                    //// recursively drill down the tree
                    foundChild = FindChild<T>(child, childName);
                    //// If the child is found, break so we do not overwrite the found child.
                    if (foundChild != null)
                    {
                        break;
                    }
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    var frameworkElement = child as FrameworkElement;
                    //// If the child's name is set for search
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        //// if the child's name is of the request name
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    //// child element found.
                    foundChild = (T)child;
                    break;
                }
            }
            return foundChild;
        }

        /// <summary>
        /// After shifting to a new resource file, text will not be trimmed, so calculating width here.
        /// </summary>
        private void FileNameTextblock_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock txtblock = (TextBlock)sender;

            // Tag carries the bound ActualWidth of the enclosing Border. The usable width is that
            // width less 20, so a 300-wide cell allows 280.
            double txtblockwidth = Convert.ToDouble(txtblock.Tag);
            double actualwidth = 0;
            txtblockwidth -= 20;
            // A null e marks a call from BdBlock_SizeChanged, where Width was just set from the
            // measured text; on a real Loaded event, ActualWidth is used instead.
            if (e == null)
            {
                actualwidth = txtblock.Width;
            }
            else
            {
                actualwidth = txtblock.ActualWidth;
            }

            // Text that already fits is left as it is.
            if (txtblockwidth < actualwidth)
            {
                string originalString = string.Empty;
                string trimmedString = string.Empty;
                originalString = txtblock.Text;
                CultureInfo CurrentCIO = CultureInfo.CurrentCulture;
                // The font is picked from the current culture's LCID, using the same mapping that
                // BdBlock_SizeChanged applies to the registry value.
                if (CurrentCIO.LCID == 2052)
                {
                    trimmedString = TrimTextAtCentreDepOnTxtBlkSize(originalString, (int)txtblockwidth, (int)txtblock.FontSize, "Microsoft YaHei");
                }
                else if (CurrentCIO.LCID == 1028 || CurrentCIO.LCID == 31748)
                {
                    trimmedString = TrimTextAtCentreDepOnTxtBlkSize(originalString, (int)txtblockwidth, (int)txtblock.FontSize, "PMingLiU");
                }
                else
                {
                    trimmedString = TrimTextAtCentreDepOnTxtBlkSize(originalString, (int)txtblockwidth, (int)txtblock.FontSize, "Segoe UI Semi");
                }
                // The measured result carries no ellipsis, so it is split in half with "..."
                // inserted between. An unchanged result means the whole name already fits.
                if (trimmedString != txtblock.Text)
                {
                    txtblock.Text = TrimTextStringAtCenter(trimmedString, txtblock.Text);
                }
            }
        }

        /// <summary>
        /// /For string trimming string to the width defiend, if the string size is not equal to the txtblock size.
        /// </summary>
        /// 
        public string TrimTextAtCentreDepOnTxtBlkSize(string InputString, int TxtBlkWidth, int FontSize, string FontFamilyName)
        {
            //Default string 
            string TrimmedString = string.Empty;

            try
            {
                // Takes i characters from each end, with i growing from 1, and measures left +
                // "..." + right until that exceeds TxtBlkWidth. It then returns the previous
                // step's 2(i-1) characters, joined without the ellipsis. If even i = 1 is too
                // wide, an empty string is returned. Any error returns the input unchanged.
                string sstrLeft = string.Empty;
                string sstrRight = string.Empty;
                string strToTrim = InputString;

                for (int i = 1; i <= strToTrim.Length; i++)
                {
                    sstrLeft = strToTrim.Substring(0, i);
                    sstrRight = strToTrim.Substring(strToTrim.Length - i, i);
                    // Once the two ends touch or overlap, the full string fits. For odd lengths
                    // the shared middle character is dropped from the right part: "abcde" at i = 3
                    // becomes "abc" + "de".
                    if (sstrLeft.Length + sstrRight.Length >= strToTrim.Length)
                    {
                        if (strToTrim.Length % 2 == 1)
                        {
                            sstrRight = sstrRight.Substring(1, sstrRight.Length - 1);
                        }
                        break;
                    }

                    FormattedText formattedText = new FormattedText(sstrLeft + "..." + sstrRight,
                                                                        CultureInfo.CurrentCulture,
                                                                        FlowDirection.LeftToRight,
                                        new Typeface(FontFamilyName), FontSize, System.Windows.Media.Brushes.White);

                    // The width compared here is the measured width of the candidate including its
                    // ellipsis.
                    if (formattedText.Width > TxtBlkWidth)
                    {
                        //remove letters on previous effective iteration
                        sstrLeft = sstrLeft.Substring(0, sstrLeft.Length - 1);
                        sstrRight = sstrRight.Substring(1, sstrRight.Length - 1);
                        break;
                    }
                }
                TrimmedString = sstrLeft + sstrRight;
            }
            catch (Exception ex)
            {
                TrimmedString = InputString;
                LogUtility.Logger.WriteLog(ex.Message, "TrimTextAtCentreDepOnTxtBlkSize");
            }
            return TrimmedString;
        }
        public string TrimTextStringAtCenter(string NewTrimmedString, string OriginalString)
        {
            string strTrimedString = string.Empty;
            try
            {
                // Splits at half the length, rounded down, and joins the halves with "...". For an
                // odd length the middle character is dropped, so "abcdefg" becomes "abc...efg". An
                // empty input yields just "...".
                string sstrLeft = NewTrimmedString.Substring(0, NewTrimmedString.Length / 2);
                string sstrRight = NewTrimmedString.Substring(NewTrimmedString.Length - (NewTrimmedString.Length / 2), NewTrimmedString.Length / 2);

                strTrimedString = sstrLeft + "..." + sstrRight;

            }
            catch (Exception ex)
            {
                strTrimedString = OriginalString;
                LogUtility.Logger.WriteLog(ex.Message, "TrimTextStringAtCenter");
            }
            return strTrimedString;
        }
        /// <summary>
        /// on key down of the text box remove the focus. 
        /// </summary>
        /// 
        private void EditableTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;

            if (textBox != null)
            {
                // Enter or Escape clears the logical focus in the TextBox's focus scope, which
                // ends the edit; other keys pass through.
                if (e.Key == Key.Return || e.Key == Key.Escape)
                {
                    //Move the Keyboard focus to null or what we would call the logical focus.
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(textBox), null);
                }
            }
        }
        private void OnGripperDoubleClicked(object sender, MouseButtonEventArgs e)
        {
            // Sets IsColHdrDblClicked only when the double-click came from a Border, and marks the
            // event handled either way.
            IsColHdrDblClicked = false;
            if (e.OriginalSource is Border)
            {
                IsColHdrDblClicked = true;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Minimum column width for the list name column.
        /// </summary>
        private void Header_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps each column at least 150 wide: a header dragged to 120 has its column set back
            // to 150.
            if (e.NewSize.Width <= 150)
            {
                e.Handled = true;
                ((GridViewColumnHeader)sender).Column.Width = 150;
            }
        }
        /// <summary>
        /// Backing field for the static selectedFilePathInList property.
        /// </summary>
        private static string SelectedFilePathInList = string.Empty;
        private void FileListLs_KeyPressEvent(object sender, KeyEventArgs e)
        {
            try
            {
                // Arrow keys move the selection before KeyUp fires, so the new row's path is read
                // here. With no selection the index throws, and the error is logged.
                if (e.Key == Key.Up || e.Key == Key.Down)
                {
                    selectedFilePathInList = ((dynamic)FileListLs.SelectedItems[0]).filePath;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "FileListLs_KeyPressEvent");
            }
        }
    }
}
