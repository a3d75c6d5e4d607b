/*
 * Runs the main window. The user picks a mode (new index, update an existing Project Index
 * workbook, or create a ZIP) and a PID folder. Outside New mode the user also picks an index file,
 * then starts a background worker with those choices. The folder and file pickers first try the PW
 * document system and fall back to the standard Windows dialogs when that path yields nothing;
 * MyGlobals flags keep initialization and login from repeating once they succeed. Whether Search
 * may run is judged from the folder and file label texts, and most user actions post a named usage
 * event when the analytics check allows it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Microsoft.Win32;

namespace Project_Indexer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IMessageFilter
    {
        #region defintion

        /// <summary>
        /// Declares ole32's CoRegisterMessageFilter, which installs an IMessageFilter for the
        /// calling thread's COM apartment and returns the filter it replaced through the out
        /// parameter. The window implements IMessageFilter so it can be passed as the filter.
        /// </summary>
        [DllImport("Ole32.dll")]
        private static extern int CoRegisterMessageFilter(IMessageFilter lpMessageFilter,
            out IMessageFilter lplpMessageFilter);

        #endregion

        #region constructor

        /// <summary>
        /// The class handler fires for PreviewMouseLeftButtonDown on every DataGrid in the
        /// application, not only those in this window. WPF runs class handlers before instance
        /// handlers, so EventHelper sees each click first.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            EventManager.RegisterClassHandler(typeof(DataGrid), PreviewMouseLeftButtonDownEvent,
                new RoutedEventHandler(EventHelper.DataGridPreviewMouseLeftButtonDownEvent));
        }

        #endregion

        #region initialized methods

        /// <summary>
        /// Runs when the window is initialized, before it is shown. It records the version string,
        /// logs an "Open" event, puts the controls into the New-mode layout with Search and all
        /// tabs disabled, and checks for Excel.
        /// </summary>
        private void frmProjIndex_Initialized(object sender, EventArgs e)
        {
            AssemblyInfo ai = new AssemblyInfo();
            MyGlobals.AppVersion = MyGlobals.AppName + "." + ai.AssemblyVersion;

            // The check decides whether events are sent at all. When it passes, the event name
            // (here "Open") is packed into the content along with the version and tracking
            // globals. The post's task is not awaited, so start-up continues without waiting for a
            // reply.
            bool goCheck = GA.GAMethods.sendAnalyticsCheck();

            if (goCheck)
            {
                HttpContent postValue =
                    GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID,
                        MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName,
                        MyGlobals.AppVersion, "Open");
                MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", postValue)
                    .ConfigureAwait(false);
            }

            //entry function
            checkBoxKeepDesc.Visibility = Visibility.Hidden;
            // These hidden controls match what OptionNew_Click hides, so the window opens in the
            // New-mode layout; the file picker and the keep-description box appear only in Update
            // or Zip mode.
            btnSelectFile.Visibility = Visibility.Hidden;
            lblFile.Visibility = Visibility.Hidden;
            // Search stays disabled until a folder (and, outside New mode, an index file) has been
            // picked; the selection and mode handlers below decide when to re-enable it.
            btnSearch.IsEnabled = false;
            tabBM.IsEnabled = false;
            tabSheets.IsEnabled = false;
            tabAlign.IsEnabled = false;
            tabSurfaces.IsEnabled = false;
            tabInfo.IsEnabled = false;
            tabSurvey.IsEnabled = false;
            tabModels.IsEnabled = false;

            // Collapsed rather than Hidden, so the PID and county fields take no layout space;
            // only Zip mode makes them visible.
            lblReadPID.Visibility = Visibility.Collapsed;
            lblMainCounty.Visibility = Visibility.Collapsed;
            txtRealPIDValue.Visibility = Visibility.Collapsed;
            txtMainCounty.Visibility = Visibility.Collapsed;

            // Without Excel, every Place button and both the Update and Zip options are disabled,
            // which leaves New as the only selectable mode.
            MyGlobals.isExcelInstalled = excelConnector.excelConnectorMethods.isexcelInstalled();

            if (MyGlobals.isExcelInstalled == false)
            {
                MessageBox.Show("Excel is not installed on this computer! Not all functions of this application will work!");
                btnPlaceBM.IsEnabled = false;
                btnPlaceSH.IsEnabled = false;
                btnPlaceAlign.IsEnabled = false;
                btnPlaceSurf.IsEnabled = false;
                btnPlaceInfo.IsEnabled = false;
                btnPlaceSurvey.IsEnabled = false;
                btnPlaceModel.IsEnabled = false;
                OptionUpdate.IsEnabled = false;
                OptionZip.IsEnabled = false;
            }
        }
        
        #endregion


        #region button clicks

        /// <summary>
        /// Logs "HelpDoc" when allowed, then hands the help document's address to Process.Start so
        /// the shell opens it.
        /// </summary>
        private void MenuItemPDF_Click(object sender, RoutedEventArgs e)
        {
            bool goCheck = GA.GAMethods.sendAnalyticsCheck();

            if (goCheck)
            {
                HttpContent postValue =
                    GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID,
                        MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName,
                        MyGlobals.AppVersion, "HelpDoc");
                MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", postValue)
                    .ConfigureAwait(false);
            }

            System.Diagnostics.Process.Start(
                "https://files.example/pub/Standards/Applications/Docs/Project_Indexer.pdf");
        }

        /// <summary>
        /// Same pattern as the help-document item, with the event name "HelpVideo" and the video
        /// page's address.
        /// </summary>
        private void MenuItemVideo_Click(object sender, RoutedEventArgs e)
        {
            bool goCheck = GA.GAMethods.sendAnalyticsCheck();

            if (goCheck)
            {
                HttpContent postValue =
                    GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID,
                        MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName,
                        MyGlobals.AppVersion, "HelpVideo");
                MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", postValue)
                    .ConfigureAwait(false);
            }

            System.Diagnostics.Process.Start(
                "https://files.example/pub/Links/ProjectIndexer.html");
        }

        /// <summary>
        /// Logs "AboutDlg" when allowed, then shows the About window modally, so this handler
        /// returns only after that window closes.
        /// </summary>
        private void MenuItemAbout_Click(object sender, RoutedEventArgs e)
        {
            bool goCheck = GA.GAMethods.sendAnalyticsCheck();

            if (goCheck)
            {
                HttpContent postValue =
                    GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID,
                        MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName,
                        MyGlobals.AppVersion, "AboutDlg");
                MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", postValue)
                    .ConfigureAwait(false);
            }

            About dlg_About = new About();
            dlg_About.ShowDialog();
        }

        /// <summary>
        /// Each mode handler acts only when its option has just become checked. Together the three
        /// set which controls are visible, the Search caption, and whether Search is enabled for
        /// that mode.
        /// </summary>
        private void OptionNew_Click(object sender, RoutedEventArgs e)
        {
            if (OptionNew.IsChecked == true)
            {
                checkboxUseModelDesc.Visibility = Visibility.Visible;
                checkBoxKeepDesc.Visibility = Visibility.Hidden;
                btnSelectFile.Visibility = Visibility.Hidden;
                lblFile.Visibility = Visibility.Hidden;
                btnSearch.Content = "Search Project Files";
                // Readiness is judged from the label text, not from a stored flag. The placeholder
                // wording compared here must therefore stay identical to the text the label holds
                // before any selection. New mode needs only a folder.
                if (lbltxtDir.Text == "No directory selected")
                {
                    btnSearch.IsEnabled = false;
                }
                else
                {
                    btnSearch.IsEnabled = true;
                }

                lblReadPID.Visibility = Visibility.Collapsed;
                lblMainCounty.Visibility = Visibility.Collapsed;
                txtRealPIDValue.Visibility = Visibility.Collapsed;
                txtMainCounty.Visibility = Visibility.Collapsed;
            }
        }

        private void OptionUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (OptionUpdate.IsChecked == true)
            {
                checkboxUseModelDesc.Visibility = Visibility.Visible;
                checkBoxKeepDesc.Visibility = Visibility.Visible;
                btnSelectFile.Visibility = Visibility.Visible;
                lblFile.Visibility = Visibility.Visible;
                btnSearch.Content = "Search Project Files";

                // Update needs both a folder and an index file; if either placeholder is still
                // showing, Search stays disabled.
                if (lbltxtDir.Text == "No directory selected" || lbltxtFile.Text == "Project Index File not selected")
                {
                    btnSearch.IsEnabled = false;
                }
                else
                {
                    btnSearch.IsEnabled = true;
                }

                lblReadPID.Visibility = Visibility.Collapsed;
                lblMainCounty.Visibility = Visibility.Collapsed;
                txtRealPIDValue.Visibility = Visibility.Collapsed;
                txtMainCounty.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Zip mode shows the file picker and the editable real-PID and county fields, whose text
        /// btnSearch_Click sends, and hides both description check boxes.
        /// </summary>
        private void OptionZip_Click(object sender, RoutedEventArgs e)
        {
            if (OptionZip.IsChecked == true)
            {
                checkboxUseModelDesc.Visibility = Visibility.Hidden;
                checkBoxKeepDesc.Visibility = Visibility.Hidden;
                btnSelectFile.Visibility = Visibility.Visible;
                lblFile.Visibility = Visibility.Visible;
                lblReadPID.Visibility = Visibility.Visible;
                lblMainCounty.Visibility = Visibility.Visible;
                txtRealPIDValue.Visibility = Visibility.Visible;
                txtMainCounty.Visibility = Visibility.Visible;
                // The same Search button starts the run in every mode; only its caption changes,
                // and the worker learns the mode through the new and zip flags.
                btnSearch.Content = "Create ZIP File";
                if (lbltxtDir.Text == "No directory selected" || lbltxtFile.Text == "Project Index File not selected")
                {
                    btnSearch.IsEnabled = false;
                }
                else
                {
                    btnSearch.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Picks the PID folder, trying the PW project dialog first and the local folder dialog
        /// second. It then derives the PID from the folder name, looks up the county and project
        /// name, and enables Search when the mode's other requirement is met.
        /// </summary>
        private void btnSelectDIR_Click(object sender, RoutedEventArgs e)
        {
            bool goCheck = GA.GAMethods.sendAnalyticsCheck();

            if (goCheck)
            {
                HttpContent postValue =
                    GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID,
                        MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName,
                        MyGlobals.AppVersion, "SelectProjectButton");
                MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", postValue)
                    .ConfigureAwait(false);
            }

            // checkgo records that some selection was made; hasFolderPath records that folderName
            // holds a path the parsing step can use.
            string folderName = null;
            bool checkgo = false;
            bool hasFolderPath = false;

            //pw stuff
            //checkgo true means all is good, if false run the normal folder function.

            if (MyGlobals.isPWInitialized == true)
            {
            }
            else
            {
                // Initialization is retried on each click until it succeeds. If it throws, the
                // flag stays false and the handler goes straight to the local folder dialog.
                try
                {
                    MyGlobals.isPWInitialized = ODOTPWWrappers.PWWrappers.aaApi_Initialize(0);
                }
                catch
                {
                }
            }

            if (MyGlobals.isPWInitialized == true)
            {
                Window thisWindow = Window.GetWindow(this);
                // The PW dialogs below need a native owner handle, so the window's HWND is taken
                // here.
                WindowInteropHelper helper = new WindowInteropHelper(thisWindow);
                IntPtr selfHandle = helper.Handle;

                if (MyGlobals.isPWLogedIn == true)
                {
                }
                else
                {
                    // The login dialog appears only while not logged in. After a successful login,
                    // later clicks skip it; a failed or cancelled login leaves the flag false, so
                    // the next click asks again.
                    IntPtr loginStatus = ODOTPWWrappers.PWWrappers.aaApi_LoginDlgExt(selfHandle, null, 0, null,
                        50, null, null, null);

                    if (loginStatus == ODOTPWWrappers.PWConstants.IDOK)
                    {
                        // The login usage event is logged only when the dialog returns IDOK.
                        bool goCheck2 = GA.GAMethods.sendAnalyticsCheck();

                        if (goCheck2)
                        {
                            HttpContent postValue =
                                GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID,
                                    MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName,
                                    MyGlobals.AppVersion, "ProjectWiseLogIn");
                            MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", postValue)
                                .ConfigureAwait(false);
                        }

                        MyGlobals.isPWLogedIn = true;
                    }
                    else
                    {
                        MyGlobals.isPWLogedIn = false;
                    }
                }

                if (MyGlobals.isPWLogedIn == true)
                {
                    // The title goes in a StringBuilder with 1024 capacity because the native call
                    // takes a writable character buffer.
                    StringBuilder dialogTitle = new StringBuilder(1024);
                    dialogTitle.Append("Select a PID folder");
                    int projectID = ODOTPWWrappers.PWWrappers.aaApi_SelectProjectDlg(selfHandle, dialogTitle, 0);

                    // A result of 0 or IDABORT counts as a cancel. checkgo stays false, so the
                    // local folder dialog opens next even though the user is logged in.
                    if (projectID == 0 || projectID == (int) ODOTPWWrappers.PWConstants.IDABORT)
                    {
                    }
                    else
                    {
                        // The project id is kept globally so btnSelectFile_Click can open its
                        // document dialog at this project.
                        MyGlobals.selectedProjID = projectID;
                        folderName = ODOTPWWrappers.PWHelpers.getPWFolderAddress(MyGlobals.selectedProjID);
                        // When the ProjectWise address cannot be resolved, the label falls back to
                        // "pw:<id>". hasFolderPath stays false, so the PID parsing below is
                        // skipped and the search button is not enabled by this path.
                        if (folderName == null)
                        {
                            lbltxtDir.Text = "pw:" + MyGlobals.selectedProjID.ToString();
                            checkgo = true;
                            hasFolderPath = false;
                        }
                        else
                        {
                            lbltxtDir.Text = folderName;
                            checkgo = true;
                            hasFolderPath = true;
                        }
                    }
                }
                else
                {
                }
            }
            else
            {
            }

            if (checkgo == false)
            {
                FolderSelect.FolderSelectDialog folderDialog = new FolderSelect.FolderSelectDialog();
                folderDialog.Title = "Select PID folder";

                if (lbltxtPIDValue.Text != null)
                {
                    folderDialog.InitialDirectory = lbltxtPIDValue.Text.ToString();
                }

                // IntPtr.Zero gives the folder dialog no owner window.
                if (folderDialog.ShowDialog(IntPtr.Zero))
                {
                    folderName = folderDialog.FileName;
                    lbltxtDir.Text = folderName;
                    // -1 marks the folder as local, so a later PW document dialog gets no starting
                    // project from it.
                    MyGlobals.selectedProjID = -1;
                    checkgo = true;
                    hasFolderPath = true;
                }
            }

            if (checkgo == true && hasFolderPath == true)
            {
                try
                {
                    int index = -1;
                    string folderStr = null;

                    // The PID comes from the last path segment. For "C:\P\12345_A" the last
                    // backslash is at index 4, so folderStr is "12345_A", which the PID label
                    // shows. A path ending in a backslash yields an empty name that cannot parse.
                    index = folderName.LastIndexOf(@"\", folderName.Length);
                    folderStr = folderName.Substring(index + 1, folderName.Length - (index + 1));
                    lbltxtPIDValue.Text = folderStr;

                    bool isInt = false;
                    int folderInt;

                    // Only the part before the first underscore is parsed. "12345_A" gives "12345"
                    // and folderInt 12345, while "A_12345" gives "A" and isInt false, so no lookup
                    // runs.
                    if (folderStr.Contains('_'))
                    {
                        folderStr = folderStr.Substring(0, folderStr.IndexOf('_'));
                        isInt = int.TryParse(folderStr, out folderInt);
                    }
                    else
                    {
                        isInt = int.TryParse(folderStr, out folderInt);
                    }

                    // An earlier folder's values are cleared, so they aren't sent with this one.
                    txtMainCounty.Text = "";
                    txtProjName.Text = "";
                    txtRealPIDValue.Text = "";
                    if (isInt)
                    {
                        // The county comes from the "LOCALE_SHORT_NME" property and the project
                        // name from "PROJECT_NME", both fetched with the parsed PID.
                        string pidInfo = Methods.getTIMSPIDProp(folderInt, "LOCALE_SHORT_NME");

                        // The project name and real PID are filled in only when the county lookup
                        // returns a value; otherwise those boxes stay empty.
                        if (pidInfo != null)
                        {
                            txtMainCounty.Text = pidInfo;
                            txtProjName.Text = Methods.getTIMSPIDProp(folderInt, "PROJECT_NME");
                            txtRealPIDValue.Text = folderInt.ToString();
                        }
                    }

                    // In New mode a folder is enough; in the other modes Search is enabled only
                    // once the index file label no longer shows its placeholder.
                    if (OptionNew.IsChecked == true)
                    {
                        btnSearch.IsEnabled = true;
                    }
                    else
                    {
                        if (lbltxtFile.Text == "Project Index File not selected")
                        {
                        }
                        else
                        {
                            btnSearch.IsEnabled = true;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Picks the Project Index workbook, again trying a PW document dialog before a local file
        /// dialog. In both, a pick whose name lacks "ProjectIndex" is refused with a message, and
        /// the dialog reopens until an acceptable file is chosen or the dialog is cancelled.
        /// </summary>
        private void btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            bool goCheck = GA.GAMethods.sendAnalyticsCheck();

            if (goCheck)
            {
                HttpContent postValue =
                    GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID,
                        MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName,
                        MyGlobals.AppVersion, "SelectIndexButton");
                MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", postValue)
                    .ConfigureAwait(false);
            }

            string fileName = null;
            bool checkgo = false;
            // hasIndexFile is true only when the label holds a resolved path. The "pw:" fallbacks
            // set checkgo but not hasIndexFile, so they never enable Search.
            bool hasIndexFile = false;

            //pw stuff
            //checkgo true means all is good, if false run the normal folder function.

            if (MyGlobals.isPWInitialized == true)
            {
            }
            else
            {
                try
                {
                    MyGlobals.isPWInitialized = ODOTPWWrappers.PWWrappers.aaApi_Initialize(0);
                }
                catch
                {
                }
            }

            if (MyGlobals.isPWInitialized == true)
            {
                Window thisWindow = Window.GetWindow(this);
                WindowInteropHelper helper = new WindowInteropHelper(thisWindow);
                IntPtr selfHandle = helper.Handle;

                if (MyGlobals.isPWLogedIn == true)
                {
                }
                else
                {
                    IntPtr loginStatus = ODOTPWWrappers.PWWrappers.aaApi_LoginDlgExt(selfHandle, null, 0, null,
                        50, null, null, null);

                    if (loginStatus == ODOTPWWrappers.PWConstants.IDOK)
                    {
                        bool goCheck2 = GA.GAMethods.sendAnalyticsCheck();

                        if (goCheck2)
                        {
                            HttpContent postValue =
                                GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID,
                                    MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName,
                                    MyGlobals.AppVersion, "ProjectWiseLogIn");
                            MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", postValue)
                                .ConfigureAwait(false);
                        }

                        MyGlobals.isPWLogedIn = true;
                    }
                    else
                    {
                        MyGlobals.isPWLogedIn = false;
                    }
                }

                if (MyGlobals.isPWLogedIn == true)
                {
                    // Each pass rebuilds the dialog inputs from the globals, which were updated by
                    // the previous pass, so a refused document reopens the dialog at the project
                    // and document it last returned.
                    while (true)
                    {
                        StringBuilder extension = new StringBuilder(1024);
                        extension.Append(".xls");
                        // The application id registered for the ".xls" extension is looked up and
                        // passed to the document dialog.
                        int extensionApp = ODOTPWWrappers.PWWrappers.aaApi_GetFExtensionApplication(extension);
                        int projectID = -1;
                        int DocumentID = -1;

                        // Start location: the last picked index document and its project when one
                        // exists, otherwise the project chosen for the folder, otherwise both ids
                        // stay -1.
                        if (MyGlobals.selectedFileProjID == -1)
                        {
                            if (MyGlobals.selectedProjID == -1)
                            {
                            }
                            else
                            {
                                projectID = MyGlobals.selectedProjID;
                            }
                        }
                        else
                        {
                            projectID = MyGlobals.selectedFileProjID;
                            if (MyGlobals.selectedFileDocID == -1)
                            {
                            }
                            else
                            {
                                DocumentID = MyGlobals.selectedFileDocID;
                            }
                        }

                        StringBuilder dialogTitle = new StringBuilder(1024);
                        dialogTitle.Append("Select Project Index Excel File");
                        // projectID and DocumentID go in by reference and come back holding the
                        // user's choice.
                        int selectResult = ODOTPWWrappers.PWWrappers.aaApi_SelectDocumentDlg(selfHandle, dialogTitle,
                            extensionApp, ref projectID, ref DocumentID);

                        if (selectResult == (int) ODOTPWWrappers.PWConstants.IDOK)
                        {
                            MyGlobals.selectedFileProjID = projectID;
                            MyGlobals.selectedFileDocID = DocumentID;
                            fileName = ODOTPWWrappers.PWHelpers.getPWDocAddress(MyGlobals.selectedFileProjID,
                                MyGlobals.selectedFileDocID);
                            if (fileName == null)
                            {
                                lbltxtFile.Text = "pw:" + MyGlobals.selectedFileProjID.ToString() + "_" +
                                                  MyGlobals.selectedFileDocID.ToString();
                                checkgo = true;
                                hasIndexFile = false;
                                break;
                            }
                            else
                            {
                                StringBuilder docFileName = new StringBuilder(1024);
                                // The name check uses the document's file name, read into a
                                // 1024-character buffer. "ProjectIndex_12345.xlsx" upper-cased
                                // contains both ".XLS" and "PROJECTINDEX" and is accepted, while
                                // "12345.xlsx" triggers the message and another pass.
                                bool isFileNameRead =
                                    ODOTPWWrappers.PWWrappers.aaApi_GetDocumentFileName(MyGlobals.selectedFileProjID,
                                        MyGlobals.selectedFileDocID, docFileName, 1024);

                                if (isFileNameRead)
                                {
                                    string indexFileName = docFileName.ToString();
                                    if (indexFileName.ToUpper().Contains(".XLS") &&
                                        indexFileName.ToUpper().Contains("PROJECTINDEX"))
                                    {
                                        lbltxtFile.Text = fileName;
                                        checkgo = true;
                                        hasIndexFile = true;
                                        break;
                                    }
                                    else
                                    {
                                        // There is no break on this branch, so the while loop
                                        // reopens the document dialog.
                                        MessageBox.Show(
                                            "You must select an Excel file that contains ProjectIndex in the name!");
                                    }
                                }
                                else
                                {
                                    lbltxtFile.Text = "pw:" + MyGlobals.selectedFileProjID.ToString() + "_" +
                                                      MyGlobals.selectedFileDocID.ToString();
                                    checkgo = true;
                                    hasIndexFile = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else
                {
                }
            }
            else
            {
            }

            // Reached when PW could not be initialized, the user is not logged in, or the PW
            // document dialog was cancelled.
            if (checkgo == false)
            {
                while (true)
                {
                    // A new dialog is created on every pass. RestoreDirectory puts the process's
                    // current directory back after the dialog closes.
                    OpenFileDialog openDialog = new OpenFileDialog();
                    openDialog.DefaultExt = ".xls";
                    // The "*.xls*" pattern matches .xls as well as .xlsx, .xlsm and similar
                    // extensions.
                    openDialog.Filter = @"Excel Files (*.xls*)|*.xls*";
                    openDialog.Title = "Select Project Index excel file to update";
                    openDialog.CheckFileExists = true;
                    openDialog.CheckPathExists = true;
                    openDialog.RestoreDirectory = true;

                    bool? result = openDialog.ShowDialog();

                    if (result.GetValueOrDefault() == true)
                    {
                        // Accepted names contain "ProjectIndex" in any letter case, e.g.
                        // "projectindex_12345.xlsx". Anything else shows the message and the loop
                        // reopens the dialog, while cancelling clears the selection state and
                        // leaves the loop.
                        if (openDialog.FileName.ToUpper().Contains("PROJECTINDEX"))
                        {
                            fileName = openDialog.FileName;
                            lbltxtFile.Text = fileName;
                            checkgo = true;
                            hasIndexFile = true;

                            // Resetting the PW ids stops a later PW document dialog from starting
                            // at an index document that this local pick replaced.
                            MyGlobals.selectedFileProjID = -1;
                            MyGlobals.selectedFileDocID = -1;

                            break;
                        }
                        else
                        {
                            MessageBox.Show("You must select an Excel file that contains ProjectIndex in the name!");
                            fileName = null;
                            checkgo = false;
                            hasIndexFile = false;
                        }
                    }
                    else
                    {
                        fileName = null;
                        checkgo = false;
                        hasIndexFile = false;
                        break;
                    }
                }
            }

            // Search is enabled only when a real index file was chosen and a folder is already
            // set; the folder handler performs the mirror check against the file label.
            if (checkgo == true && hasIndexFile == true)
            {
                if (lbltxtDir.Text == "No directory selected")
                {
                }
                else
                {
                    btnSearch.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Collects the current settings into one string and hands it to a new worker thread, so
        /// the long run does not block the UI thread.
        /// </summary>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            //call PW function to get the current pw session
            uint pwSession = 0;
            // Without a login the session stays 0 and "0" is sent, so the worker receives a live
            // session id only when the user logged in earlier.
            if (MyGlobals.isPWLogedIn)
            {
                ODOTPWWrappers.PWWrappers.aaApi_GetCurrentSession(ref pwSession);
            }

            //build the string
            string new_value = "";
            string keep_value = "";
            string use_model_desc_value = "";
            string useExcel_value = "";
            string zip_value = "";

            // Each flag is sent as the text "True" or "False", matching the positions described in
            // the field list below.
            if (OptionNew.IsChecked == true)
            {
                new_value = "True";
            }
            else
            {
                new_value = "False";
            }

            if (checkBoxKeepDesc.IsChecked == true)
            {
                keep_value = "True";
            }
            else
            {
                keep_value = "False";
            }

            if (checkboxUseModelDesc.IsChecked == true)
            {
                use_model_desc_value = "True";
            }
            else
            {
                use_model_desc_value = "False";
            }

            // OptionUpdate is disabled only when the start-up check found no Excel, so this flag
            // tells whether Excel is used.
            if (OptionUpdate.IsEnabled == true)
            {
                useExcel_value = "True";
            }
            else
            {
                useExcel_value = "False";
            }

            if (OptionZip.IsChecked == true)
            {
                zip_value = "True";
            }
            else
            {
                zip_value = "False";
            }

            //run the search function
            //build the string
            string pidvalue = null;
            string countyValue = null;
            // Empty real-PID and county boxes are replaced by "PID" and "CTY". A folder whose
            // lookup succeeded gives e.g. "CountyA-12345", one that didn't gives "CTY-PID", and in
            // Zip mode the user can type either value first.
            if (txtRealPIDValue.Text.Length > 0)
            {
                pidvalue = txtRealPIDValue.Text;
            }
            else
            {
                pidvalue = "PID";
            }

            if (txtMainCounty.Text.Length > 0)
            {
                countyValue = txtMainCounty.Text;
            }
            else
            {
                countyValue = "CTY";
            }


            // Fields are joined with "~" in a fixed order: new flag, folder, folder name, project
            // name, index file, keep flag, Excel flag, zip flag, session, county-PID pair,
            // model-description flag. The receiver splits by position, so inserting, removing or
            // reordering a field shifts every later one. A "~" typed into the project name or
            // present in a path also splits into an extra field. Example:
            // "True~C:\P\12345_A~12345_A~Road~C:\P\ProjectIndex.xlsx~False~True~False~0~CTY-PID~True".
            string dialogValues = new_value + "~" + lbltxtDir.Text + "~" + lbltxtPIDValue.Text + "~" +
                                  txtProjName.Text + "~" +
                                  lbltxtFile.Text + "~" + keep_value + "~" + useExcel_value + "~" + zip_value + "~" +
                                  pwSession.ToString() + "~" + countyValue + "-" + pidvalue + "~" + use_model_desc_value;
            // The lambda captures the finished string, so the worker needs no control values from
            // the UI thread to start.
            Thread workerThread = new Thread(() => workerthread(dialogValues));
            // Apartment state must be set before Start and cannot be changed afterwards. The
            // thread is a foreground thread by default, so the process stays alive until it
            // finishes, even if the window closes.
            workerThread.SetApartmentState(ApartmentState.STA);
            workerThread.Start();
            // The bar is set to indeterminate only after the thread starts. Search stays disabled
            // until the worker's final UI update, so a second worker can't start meanwhile.
            progressBar1.IsIndeterminate = true;
            btnSearch.IsEnabled = false;
        }

        #endregion

        #region progressbar

        //to run in thread
        private void updateProcessBar(int percent, string text)
        {
            // Controls belong to the UI thread, so the worker's progress is marshalled there.
            // Invoke is synchronous: the calling worker waits until the bar and text are updated.
            // percent goes straight into Value, so it is measured against the bar's Minimum and
            // Maximum.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                progressBar1.Value = percent;
                ProgressText.Text = text;
            }));
        }

        #endregion
    }
}
