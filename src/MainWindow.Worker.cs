using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Project_Indexer.Classes;
using excelConnector;
using GA;
using Newtonsoft.Json;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using ODOTPWWrappers;

namespace Project_Indexer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window, IMessageFilter
    {
        /// <summary>
        /// Runs one indexing or zipping job on a worker thread. The argument is a '~'-joined list
        /// read by position: [0] create new workbook, [1] search root, [2] and [3] values passed to
        /// setupNewExcel, [4] workbook path, [5] pull existing descriptions, [6] whether Excel is
        /// used at all, [7] make a zip, [8] ProjectWise session id, [9] passed to the zip builders,
        /// [10] use model descriptions as sheet comments. Any field that itself contains '~' shifts
        /// every later index.
        /// </summary>
        private void workerthread(string dialogValues)//Threading worker section, runs the meat of the process
        {
            // The previous filter returned here is never restored, so this window stays the COM
            // message filter after the job ends.
            IMessageFilter oldFilter;
            //Allows for more COM communication requests to complete without messagefilter error
            CoRegisterMessageFilter(this, out oldFilter);
            //split the input from the processs data construct for use through out
            string[] dialogvalue = dialogValues.Split('~');

            //Test to see if a zip file is to be created use existing information
            if (dialogvalue[7] == "True")
            {
                //Send GA stats that a excel file was created
                bool GAsend = GAMethods.sendAnalyticsCheck();
                if (GAsend)
                {
                    var value = GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "CreateZip");
                    MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", value).ConfigureAwait(false);
                }


                //start the process to for creation of the zip file
                this.updateProcessBar(2, "Adding files to ZIP...");

                string localExcelPath = null;
                bool closeWorkbook = false;
                bool isExcelOpenedByApp = false;
                bool sessionAvailable = true;
                if (MyGlobals.isPWLogedIn)
                {
                    // The session has to be made current on this thread before any ProjectWise
                    // call. A non-numeric dialogvalue[8] throws from Convert.ToUInt32.
                    bool goodsession = ODOTPWWrappers.PWWrappers.aaApi_SetCurrentSession(Convert.ToUInt32(dialogvalue[8]));
                    // Only a "pw:" workbook path depends on the session. A plain path is used as
                    // given even when the session call failed.
                    if (dialogvalue[4].Contains("pw:"))
                    {
                        if (goodsession)
                        {
                            localExcelPath = Methods.getPWExcelLocalPath();
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("Unable to access current session of Projectwise");
                            sessionAvailable = false;
                        }
                    }
                    else
                    {
                        localExcelPath = dialogvalue[4];
                    }
                }
                else
                {
                    localExcelPath = dialogvalue[4];
                }

                if (sessionAvailable)
                {
                    //Check to see if excel file is open in any form,
                    //if open see if it is associated with this instance, a newly openned instance, or a not associated instance
                    string filecheck = "";
                    // Builds the name used to find an already open workbook. "C:\dir\book.xlsx"
                    // becomes "dir\book.xlsx" by dropping the drive.
                    // "\\server\share\dir\book.xlsx" becomes "dir\book.xlsx" by dropping the
                    // server and share. A path shorter than 3 characters throws here.
                    if (localExcelPath.Substring(1, 1) == ":")//if the excel path is a traditional path
                    {
                        filecheck = localExcelPath.Substring(3, localExcelPath.Length - 3);
                    }
                    else//if the var is a UNC path, go through until the IP or the URL ends and the folder we are interested in begins
                    {
                        // Searching from index 2 skips the leading "\\", so b is the slash after
                        // the server and c the slash after the share.
                        int b = localExcelPath.IndexOf("\\", 2);
                        int c = localExcelPath.IndexOf("\\", b + 1);
                        filecheck = localExcelPath.Substring(c + 1, localExcelPath.Length - c - 1);
                    }

                    //If the excel file is already open
                    if (excelConnectorMethods.isExcelOpenbyName(filecheck))
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            MyGlobals.xlWorkBook = excelConnectorMethods.getExcelWBObjectbyName(filecheck);
                            MyGlobals.xlApp = MyGlobals.xlWorkBook.Parent;
                        });
                        // A workbook the user already had open is not closed after zipping.
                        closeWorkbook = false;
                    }
                    //if the excel file is not open, open it in the active or a new excel instance
                    else
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Excel COM objects are fetched and created on the UI dispatcher so
                            // every COM call runs on the same thread.
                            MyGlobals.xlApp = excelConnectorMethods.getActiveExcelAppObject();
                        });
                        if (MyGlobals.xlApp == null)
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                // The 2 second wait gives the new Excel process time to become
                                // usable before Workbooks.Open is called.
                                MyGlobals.xlApp = Activator.CreateInstance(Type.GetTypeFromProgID(MyGlobals.ExcelprogID));
                            });

                            Thread.Sleep(2000);
                            // Marks Excel as started by this job so the cleanup below quits it.
                            isExcelOpenedByApp = true;
                        }
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            MyGlobals.xlWorkBook = MyGlobals.xlApp.Workbooks.Open(localExcelPath);
                        });
                        MyGlobals.xlApp.Visible = true;
                        // This job opened the workbook, so it is closed afterwards.
                        closeWorkbook = true;
                    }

                    // A null result marks a workbook that is not a Project Index file. A non-null
                    // list, even an empty one, goes on to zipping.
                    List<string> filesForZip = Methods.getFilesForZIP(localExcelPath);

                    //If we got back files then the excel file is indeed a vaid excel file
                    if (filesForZip != null)
                    {
                        // The destination folder, dialogvalue[1], decides the zip path, not where
                        // the workbook lives.
                        if (dialogvalue[1].Contains("pw:"))
                        {
                            //Get the List of files did not find while creating the zip
                            List<string> missFiles = Methods.createPWZIP(filesForZip, dialogvalue[1], dialogvalue[2], dialogvalue[9], dialogvalue[4]);
                            // zipADDED is set by createPWZIP. When it is false the zip exists only
                            // at the local zipPath, which the message shows instead of
                            // finalzipPath.
                            if (MyGlobals.zipADDED)
                            {
                                // An empty list means every indexed file was found. Otherwise it
                                // names the files that were missing.
                                if (missFiles.Count > 0)
                                {
                                    string printfilelist = string.Join(", ", missFiles);
                                    System.Windows.MessageBox.Show("ZIP file created and saved to " + MyGlobals.finalzipPath + " folder." + Environment.NewLine + "The following files listed in the Index were not found." + Environment.NewLine + printfilelist);
                                }
                                else
                                {
                                    System.Windows.MessageBox.Show("ZIP file created and saved to " + MyGlobals.finalzipPath + " folder.");
                                }
                            }
                            else
                            {
                                if (missFiles.Count > 0)
                                {
                                    string printfilelist = string.Join(", ", missFiles);
                                    System.Windows.MessageBox.Show("Unable to add zip file to Projectwise. Make sure a zip file with the same name does not already exist in projectwise. Zip file can be found here," + Environment.NewLine + MyGlobals.zipPath + Environment.NewLine + "The following files listed in the Index were not found." + Environment.NewLine + printfilelist);
                                }
                                else
                                {
                                    System.Windows.MessageBox.Show("Unable to add zip file to Projectwise. Make sure a zip file with the same name does not already exist in projectwise. Zip file can be found here," + Environment.NewLine + MyGlobals.zipPath);
                                }
                            }
                            //For Projectwise zip files the excel file is left as it is
                            closeWorkbook = false;
                        }
                        else
                        {
                            //Get the List of files did not find while creating the zip
                            List<string> missFiles = Methods.createZIP(filesForZip, dialogvalue[1], dialogvalue[9], dialogvalue[4]);


                            if (missFiles.Count > 0)
                            {
                                string printfilelist = string.Join(", ", missFiles);
                                System.Windows.MessageBox.Show("ZIP file created and saved to " + MyGlobals.finalzipPath + " folder." + Environment.NewLine + "The following files listed in the Index were not found." + Environment.NewLine + printfilelist);
                            }
                            else
                            {
                                System.Windows.MessageBox.Show("ZIP file created and saved to " + MyGlobals.finalzipPath + " folder.");
                            }
                        }
                    }
                    //else the excel file was not a valid Project Indexer file
                    else
                    {
                        System.Windows.MessageBox.Show("The existing excel file is not a valid Project Index file. Could not create zip file!");
                    }
                    //Restore the excel file to its preopened state
                    if (closeWorkbook)
                    {
                        // Cleanup runs only for a workbook this job opened. Excel is quit only
                        // when this job also started Excel, so a user's running Excel is left
                        // alone.
                        MyGlobals.xlWorkBook.Close();
                       if (isExcelOpenedByApp) {
                            MyGlobals.xlApp.Quit();
                           // A failed COM release is ignored so cleanup never stops the job.
                           try
                           {
                                if (MyGlobals.xlApp != null)
                                {
                                    Marshal.ReleaseComObject(MyGlobals.xlApp);
                                }
                            }
                           catch
                           {
                           }
                        }
                    }
                }
            }
            //if we are not creating a zip file, we are going to either create or update file information
            else
            {
                //Get information from the TTM directory to create the entries
                this.updateProcessBar(2, "Searching PID directory...");

                //PW
                // The two arrays are parallel: entry i of tempFiles pairs with the local copy at
                // tempLocalFiles[i].
                string[] tempFiles, tempLocalFiles;
                if (dialogvalue[1].Contains("pw:"))
                {
                    // When the session cannot be set, both arrays stay null. Every list is
                    // then left empty, but Excel is still set up below.
                    bool goodsession = ODOTPWWrappers.PWWrappers.aaApi_SetCurrentSession(Convert.ToUInt32(dialogvalue[8]));
                    if (goodsession)
                    {
                        //Get the project wise documents
                        Methods.getPWdocs();
                        tempFiles = MyGlobals.PWFiles.ToArray();
                        tempLocalFiles = MyGlobals.PWLocalFiles.ToArray();
                    }
                    else
                    {
                        tempFiles = null;
                        tempLocalFiles = null;
                    }
                }
                else
                {
                    //Get the files on the H drive list through the projects associated to the TTM directory
                    tempFiles = Methods.getFiles(dialogvalue[1]);
                    // A folder search has no separate local copies, so the same array serves
                    // both roles and index alignment still holds.
                    tempLocalFiles = tempFiles;
                }

                //Initialize each observablecollection, a list of constructed classes for the datagrid entry purpose
                MyGlobals.BMList = new ObservableCollection<Basemap>();
                // New collections on every run, so nothing from an earlier run stays in the grids.
                MyGlobals.SHList = new ObservableCollection<Sheet>();
                MyGlobals.AlignList = new ObservableCollection<Alignment>();
                MyGlobals.SurfList = new ObservableCollection<Surface>();
                MyGlobals.InfoList = new ObservableCollection<Info>();
                MyGlobals.SurveyList = new ObservableCollection<Survey>();
                MyGlobals.ModelList = new ObservableCollection<Model>();

                //Start the for loop to go through all the files and assining them to an observable collection
                int pwIndex = -1;
                // Each entry is "path~index", where index points back into tempLocalFiles.
                // Split('~') assumes the path itself has no '~'; paths with one are routed away
                // before this.
                List<string> tempListdwg = new List<string>();
                List<string> tempListdgn = new List<string>();
                if (tempFiles != null)
                {
                    //Sheet files whose path holds '~', left out of the sheet lists
                    List<string> skippedSheets = new List<string>();

                    // Each file lands in the first category it matches, so order matters. "SURVEY"
                    // anywhere in the path wins over the BASEMAPS and SHEETS folders, and folder
                    // rules win over extension rules.
                    foreach (string file in tempFiles)
                    {
                        try
                        {
                            // pwIndex is incremented before anything that can throw, so it stays
                            // aligned with the file's position even after a caught error.
                            pwIndex++;
                            string tempLocalPath = tempLocalFiles[pwIndex];
                            string comment = null;

                            //Get the files display name
                            string tempName = file.Substring(dialogvalue[1].Length, file.Length - dialogvalue[1].Length);
                            // Takes the last 4 characters, so only 3-letter extensions compare
                            // correctly. A file name under 4 characters throws and is reported by
                            // the catch below.
                            string extension = file.Substring(file.Length - 4).ToUpper();
                            string upperFile = file.ToUpper();

                            //Survey files
                            if (upperFile.Contains("SURVEY"))
                            {
                                if (extension == ".DGN")
                                {
                                    comment = Methods.getComments(tempLocalPath);
                                    MyGlobals.SurveyList.Add(new Survey(tempName, "Fieldbook", comment));
                                }
                                else if (extension == ".DWG")
                                {
                                    MyGlobals.SurveyList.Add(new Survey(tempName, "Fieldbook", ""));
                                }
                                else if (upperFile.Contains(".XLS"))
                                {
                                    // The XLS test runs on the whole path, so it matches .xls,
                                    // .xlsx and .xlsm. A survey file of any other type is skipped.
                                    MyGlobals.SurveyList.Add(new Survey(tempName, "Surveyor Report", ""));
                                }
                            }
                            else if (extension == ".GPK")
                            {
                                MyGlobals.SurveyList.Add(new Survey(tempName, "Fieldbook", ""));
                            }
                            //Basemap files
                            else if (upperFile.Contains("\\BASEMAPS\\"))
                            {
                                if (extension == ".DGN")
                                {
                                    comment = Methods.getComments(tempLocalPath);
                                    MyGlobals.BMList.Add(new Basemap(tempName, comment));
                                }
                                else if (extension == ".DWG")
                                {
                                    MyGlobals.BMList.Add(new Basemap(tempName, ""));
                                }
                            }
                            //Sheet files, collected to be read later with their index in the file list
                            else if (upperFile.Contains("\\SHEETS\\"))
                            {
                                // A sheet path containing '~' cannot go into the "path~index"
                                // lists because Split would break it. It is set aside in
                                // skippedSheets, which nothing here reads.
                                if (file.Contains("~"))
                                {
                                    skippedSheets.Add(file);
                                }
                                else if (extension == ".DGN")
                                {
                                    tempListdgn.Add(file + "~" + pwIndex.ToString());
                                }
                                else if (extension == ".DWG")
                                {
                                    tempListdwg.Add(file + "~" + pwIndex.ToString());
                                }
                            }
                            //Alignment and surface files
                            else if (extension == ".XML")
                            {
                                // readXML gives '|'-separated fields. Four fields are
                                // name|info|code|profiles and make an alignment. Three fields make
                                // a surface, using the third field. Any other count is ignored.
                                string xmlValue = Methods.readXML(tempLocalPath);
                                string[] xmlParts = xmlValue.Split('|');
                                if (xmlParts.Length == 4)
                                {
                                    string[] profiles;
                                    List<string> profileList = new List<string>();
                                    string existProfile = "";
                                    string propProfile = "";
                                    if (xmlParts[3] != "")
                                    {
                                        // Profiles are '~'-separated. A name beginning with "X" is
                                        // existing and any other is proposed; the last of each
                                        // kind wins. For "P1~XG~P2": existing "XG", proposed "P2".
                                        profiles = xmlParts[3].Split('~');
                                        foreach (string profile in profiles)
                                        {
                                            profileList.Add(profile);
                                            // An empty profile name between two '~' throws on
                                            // Substring and drops the whole file through the
                                            // catch.
                                            if (profile.Substring(0, 1) == "X")
                                            {
                                                existProfile = profile;
                                            }
                                            else
                                            {
                                                propProfile = profile;
                                            }
                                        }
                                        // With no proposed profile, all names started with "X", so
                                        // the first one is used as proposed too.
                                        if (propProfile == "")
                                        {
                                            propProfile = profiles[0];
                                        }
                                        // With no existing profile, the second name is used. For
                                        // "P1~P2" that gives proposed "P2" and existing "P2".
                                        if (existProfile == "" & profiles.Length > 1)
                                        {
                                            existProfile = profiles[1];
                                        }
                                    }
                                    string alignName = xmlParts[0];
                                    string alignInfo = xmlParts[1];
                                    string alignCode = xmlParts[2];
                                    string alignStatus;
                                    // Status comes from the second character of the code, so a
                                    // code under 2 characters throws and the file is skipped.
                                    if (alignCode.Substring(1, 1) == "X")
                                    {
                                        alignStatus = "Existing";
                                    }
                                    else
                                    {
                                        alignStatus = "Proposed";
                                    }

                                    //Find the other file that shares the name of the alignment file
                                    string alignFile = null;
                                    // Pairs the alignment with the first other file whose full
                                    // path contains this one's path minus its extension. "a.xml"
                                    // would therefore also match "a_rev.dgn" if that comes first.
                                    // A file with no '.' throws here, since dotIndex is -1.
                                    int dotIndex = file.LastIndexOf(".");
                                    string baseName = file.Substring(0, dotIndex);
                                    foreach (string otherFile in tempFiles)
                                    {
                                        if (otherFile.ToUpper().Contains(baseName.ToUpper()))
                                        {
                                            if (otherFile.ToUpper() != upperFile)
                                            {
                                                alignFile = otherFile.Substring(dialogvalue[1].Length, otherFile.Length - dialogvalue[1].Length);
                                                break;
                                            }
                                        }
                                    }
                                    // The same profileList instance is passed for both the
                                    // existing and the proposed lists.
                                    MyGlobals.AlignList.Add(new Alignment(tempName, alignName, alignStatus, alignCode, existProfile, profileList, propProfile, profileList, alignFile, alignInfo));
                                }
                                else if (xmlParts.Length == 3)
                                {
                                    MyGlobals.SurfList.Add(new Surface(tempName, "", "", xmlParts[2]));
                                }
                            }
                            else if (extension == ".TIN")
                            {
                                MyGlobals.SurfList.Add(new Surface(tempName, "", "", ""));
                            }
                            else if (extension == ".GEN")
                            {
                                MyGlobals.SurfList.Add(new Surface(tempName, "", "", ""));
                            }
                            //Information files
                            else if (upperFile.Contains("\\ENGDATA\\") || upperFile.Contains("\\SPREADSHEETS\\") || upperFile.Contains(".PDF"))
                            {
                                MyGlobals.InfoList.Add(new Info(tempName, ""));
                            }
                            //Model files
                            else if (extension == ".ICM" || extension == ".IFC")
                            {
                                MyGlobals.ModelList.Add(new Model(tempName, ""));
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors are reported one file at a time, so one bad file does not
                            // stop the scan. A message box appears for each failure.
                            System.Windows.MessageBox.Show("Error on file, " + file + "\n" + ex.Message.ToString());
                        }
                    }

                    // Set only when the DWG sheets are read through MicroStation. Otherwise they
                    // get name-only rows further down.
                    bool dwgFilesHandled = false;
                    // DWG sheets are read through MicroStation only when there is at least one DGN
                    // sheet. With DWG sheets alone, they get name-only rows.
                    if (tempListdgn.Count > 0)
                    {
                        //Set up the Microstation instance the sheet files are read with
                        bool isMSCreatedByApp = false;
                        try
                        {
                            // Reuses a running MicroStation if there is one. That instance is
                            // never quit below.
                            MyGlobals.objMS2 = Marshal.GetActiveObject("MicroStationDGN.Application");
                            System.Threading.Thread.Sleep(2000);
                            MyGlobals.objMS2.Visible = true;
                            MyGlobals.isMSInstalled = true;
                            isMSCreatedByApp = false;
                        }
                        catch
                        {
                            MyGlobals.isMSInstalled = false;
                        }

                        //if nothing was return, open up our own instance for parse purpose
                        if (!MyGlobals.isMSInstalled)
                        {
                            try
                            {
                                MyGlobals.objMS2 = Activator.CreateInstance(Type.GetTypeFromProgID("MicroStationDGN.Application"));
                                Thread.Sleep(2000);
                                MyGlobals.objMS2.Visible = true;
                                // A MicroStation instance started here is minimized and then quit
                                // once the sheets are read.
                                Methods.minMS();
                                MyGlobals.isMSInstalled = true;
                                isMSCreatedByApp = true;
                            }
                            catch
                            {
                                MyGlobals.isMSInstalled = false;
                            }
                        }
                        //if there is an MS instance to work with
                        if (MyGlobals.isMSInstalled)
                        {
                            //Gather up all the files, split up each path
                            foreach (string entry in tempListdgn)
                            {
                                string[] entryParts = entry.Split('~');
                                string tempPath;
                                string sheetFile = entryParts[0];
                                // The index stored after '~' selects the local copy, because
                                // ProjectWise documents are read from their local path.
                                tempPath = tempLocalFiles[Convert.ToInt32(entryParts[1])];


                                //Get the files display name
                                string tempName = sheetFile.Substring(dialogvalue[1].Length, sheetFile.Length - dialogvalue[1].Length);
                                // This file-level comment is used unless option [10] is set and
                                // the model has its own description, which applies to that model
                                // alone.
                                string comment = Methods.getComments(tempPath);
                                //Get a list of all the design models contained in the file
                                List<string> listdgnmodels = Methods.getModels(tempPath);
                                foreach (string dgnmodel in listdgnmodels)
                                {
                                    // Each model entry is "name~description~sheet number". A sheet
                                    // number of "0" is shown as blank.
                                    string[] tempmodel = dgnmodel.Split('~');
                                    string modelComment = comment;
                                    if (dialogvalue[10] == "True" && tempmodel[1] != "")
                                    {
                                        modelComment = tempmodel[1];
                                    }
                                    string tempsheetnum;
                                    if (tempmodel[2] == "0")
                                    {
                                        tempsheetnum = "";
                                    }
                                    else
                                    {
                                        tempsheetnum = tempmodel[2];
                                    }
                                    //Enter the values into the database (sheet)
                                    MyGlobals.SHList.Add(new Sheet(tempsheetnum, tempName, tempmodel[0], modelComment));
                                }
                            }
                            if (tempListdwg.Count > 0)
                            {
                                dwgFilesHandled = true;
                                //Gather up all the files, split up each path
                                foreach (string entry in tempListdwg)
                                {
                                    string[] entryParts = entry.Split('~');
                                    string tempPath;
                                    string sheetFile = entryParts[0];
                                    tempPath = tempLocalFiles[Convert.ToInt32(entryParts[1])];

                                    //Get the files display name
                                    string tempName = sheetFile.Substring(dialogvalue[1].Length, sheetFile.Length - dialogvalue[1].Length);
                                    string comment = Methods.getComments(tempPath);
                                    //Get a list of all the models contained in the file
                                    List<string> listdwgmodels = Methods.getModels(tempPath);
                                    foreach (string dwgmodel in listdwgmodels)
                                    {
                                        string[] tempmodel = dwgmodel.Split('~');
                                        string modelComment = comment;
                                        if (dialogvalue[10] == "True" && tempmodel[1] != "")
                                        {
                                            modelComment = tempmodel[1];
                                        }
                                        string tempsheetnum;
                                        if (tempmodel[2] == "0")
                                        {
                                            tempsheetnum = "";
                                        }
                                        else
                                        {
                                            tempsheetnum = tempmodel[2];
                                        }
                                        //Enter the values into the database (sheet)
                                        MyGlobals.SHList.Add(new Sheet(tempsheetnum, tempName, tempmodel[0], modelComment));
                                    }
                                }
                            }
                            // Only an instance this job created is quit. A reused one is just
                            // released so the user's session stays open.
                            if (isMSCreatedByApp)
                            {
                                if (MyGlobals.objMS2 != null)
                                {
                                    MyGlobals.objMS2.Quit();
                                }
                                MyGlobals.objMS2 = null;
                            }
                            else
                            {
                                MyGlobals.objMS2 = null;
                            }
                            //set the active instance to nothing
                            MyGlobals.isMSInstalled = false;
                        }
                        //If we cannot get to a valid Microstation instance, enter what information can be pulled from the files
                        else
                        {
                            //Enter what we can about the files we have available to us
                            //For .dgn
                            foreach (string entry in tempListdgn)
                            {
                                string[] entryParts = entry.Split('~');
                                string sheetFile = entryParts[0];

                                //Get the files display name
                                string tempName = sheetFile.Substring(dialogvalue[1].Length, sheetFile.Length - dialogvalue[1].Length);
                                //Enter the values into the database (sheet)
                                MyGlobals.SHList.Add(new Sheet("", tempName, "", ""));
                            }
                        }
                    }
                    //Enter the .dwg files that were not read through Microstation
                    if (!dwgFilesHandled && tempListdwg.Count > 0)
                    {
                        foreach (string entry in tempListdwg)
                        {

                            string[] entryParts = entry.Split('~');
                            string sheetFile = entryParts[0];
                            //Get the files display name
                            string tempName = sheetFile.Substring(dialogvalue[1].Length, sheetFile.Length - dialogvalue[1].Length);

                            //Enter the values into the database (sheet)
                            MyGlobals.SHList.Add(new Sheet("", tempName, "", ""));
                        }
                    }
                }
                //Start the process to interface and get updated information for the excel file
                this.updateProcessBar(2, "Setting up excel...");
                //Check for create new excel or update existing excel
                if (dialogvalue[6] == "False")
                {
                    // Without Excel no workbook is set up; the final UI update below still shows
                    // the lists.
                }
                //For create new excel file
                else if (dialogvalue[0] == "True")
                {
                    //Send GA stats that a excel file was created
                    bool GAsend = GAMethods.sendAnalyticsCheck();
                    if (GAsend)
                    {
                        var value = GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "CreateNewIndex");
                        // The post is started without being awaited, so the index is never held up
                        // by the analytics call and its failures are not seen.
                        MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", value).ConfigureAwait(false);
                    }
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        MyGlobals.xlApp = excelConnectorMethods.getActiveExcelAppObject();
                    });
                    if (MyGlobals.xlApp == null)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            MyGlobals.xlApp = Activator.CreateInstance(Type.GetTypeFromProgID(MyGlobals.ExcelprogID));
                        });
                        Thread.Sleep(2000);
                    }
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        MyGlobals.xlWorkBook = MyGlobals.xlApp.Workbooks.Add();
                    });
                    MyGlobals.xlApp.Visible = true;
                    Methods.setupNewExcel(dialogvalue[2], dialogvalue[3]);
                }
                //For existing excel
                else
                {
                    //Update Google analytics that a file was updated
                    bool GAsend = GAMethods.sendAnalyticsCheck();
                    if (GAsend)
                    {
                        var value = GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "UpdateExistingIndex");
                        MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", value).ConfigureAwait(false);
                    }


                    //if the document selected is a PW document we need to check it out first
                    // A ProjectWise workbook is checked out to a local copy. The local path is
                    // what an open Excel window would show. A failed check-out (the file may be
                    // checked out by another user) gives no path: nothing is opened or updated.
                    string localPath = dialogvalue[4].Contains("pw:") ? Methods.getLocalPathandCheckOutPWExcel() : dialogvalue[4];
                    if (localPath == null)
                    {
                        System.Windows.MessageBox.Show("Unable to check out the Project Index file from Projectwise. It may be checked out by another user.");
                        MyGlobals.xlWorkBook = null;
                        MyGlobals.isvalidExcel = false;
                    }
                    else if (dialogvalue[4].Contains("pw:"))
                    {
                        string filecheck = "";
                        bool isExappOpen;
                        // Same way of trimming the drive or server and share as used for zipping.
                        // It builds the name matched against open workbooks.
                        if (localPath.Substring(1, 1) == ":")
                        {
                            filecheck = localPath.Substring(3, localPath.Length - 3);
                        }
                        else
                        {
                            int b = localPath.IndexOf("\\", 2);
                            int c = localPath.IndexOf("\\", b + 1);
                            filecheck = localPath.Substring(c + 1, localPath.Length - c - 1);
                        }

                        isExappOpen = excelConnectorMethods.isExcelOpenbyName(filecheck);

                        if (isExappOpen)
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                MyGlobals.xlWorkBook = excelConnectorMethods.getExcelWBObjectbyName(filecheck);
                                MyGlobals.xlApp = MyGlobals.xlWorkBook.Parent;
                            });
                        }
                        else
                        {
                            
                            // Opening through ProjectWise starts Excel from outside. The 5 second
                            // wait assumes the workbook has appeared by then; otherwise the
                            // by-name lookup returns null and Parent throws.
                            ODOTPWWrappers.PWWrappers.aaApi_OpenDocument(MyGlobals.selectedFileProjID, MyGlobals.selectedFileDocID, false);
                            System.Threading.Thread.Sleep(5000);

                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                MyGlobals.xlWorkBook = excelConnectorMethods.getExcelWBObjectbyName(filecheck);
                                MyGlobals.xlApp = MyGlobals.xlWorkBook.Parent;
                            });
                        }
                    }
                    else
                    {
                        string filecheck = "";
                        bool isExappOpen;
                        if (dialogvalue[4].Substring(1, 1) == ":")
                        {
                            filecheck = dialogvalue[4].Substring(3, dialogvalue[4].Length - 3);
                        }
                        else
                        {
                            int b = dialogvalue[4].IndexOf("\\", 2);
                            int c = dialogvalue[4].IndexOf("\\", b + 1);
                            filecheck = dialogvalue[4].Substring(c + 1, dialogvalue[4].Length - c - 1);
                        }

                        isExappOpen = excelConnectorMethods.isExcelOpenbyName(filecheck);

                        if (isExappOpen)
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                MyGlobals.xlWorkBook = excelConnectorMethods.getExcelWBObjectbyName(filecheck);
                                MyGlobals.xlApp = MyGlobals.xlWorkBook.Parent;
                            });
                        }
                        else
                        {

                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                MyGlobals.xlApp = excelConnectorMethods.getActiveExcelAppObject();
                            });
                            if (MyGlobals.xlApp == null)
                            {
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    MyGlobals.xlApp = Activator.CreateInstance(Type.GetTypeFromProgID(MyGlobals.ExcelprogID));
                                });
                                Thread.Sleep(2000);
                            }

                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                // A plain file path is opened directly in the active or a new
                                // Excel.
                                MyGlobals.xlWorkBook = MyGlobals.xlApp.Workbooks.Open(dialogvalue[4]);
                            });

                            MyGlobals.xlApp.Visible = true;
                        }



                    }

                    //Validate that the document chosen is a Project Excel File
                    bool isvalidExcel = MyGlobals.xlWorkBook != null && Methods.checkExExcel(MyGlobals.xlWorkBook);
                    if (isvalidExcel)
                    {
                        MyGlobals.isvalidExcel = true;
                        //Get the process status marked appropriately
                        if (dialogvalue[5] == "True")
                        {
                            this.updateProcessBar(2, "Pulling in existing file descriptions...");
                            Methods.pullinDesc();
                        }
                    }
                    else if (MyGlobals.xlWorkBook != null)
                    {
                        System.Windows.MessageBox.Show("The existing excel file is not a valid Project Index file. Not all functions of this application will work");
                        MyGlobals.isvalidExcel = false;
                    }
                }
            }
            //Update the interface to reflect no processes currently running in the background, and the entries are set up for the user on the datagrid
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                progressBar1.IsIndeterminate = false;
                progressBar1.Value = 0;
                ProgressText.Text = "Process Complete";
                btnSearch.IsEnabled = true;

                //Update the datagrids for each tab with their corrisponding information
                dgridBasemaps.DataContext = MyGlobals.BMList;
                dgridSheets.DataContext = MyGlobals.SHList;
                dgridAlignments.ItemsSource = MyGlobals.AlignList;
                dgridSurfaces.ItemsSource = MyGlobals.SurfList;
                dgridInfo.ItemsSource = MyGlobals.InfoList;
                dgridSurvey.ItemsSource = MyGlobals.SurveyList;
                dgridModels.ItemsSource = MyGlobals.ModelList;
                // In zip mode the tabs stay disabled, since no file lists were built.
                if (OptionZip.IsChecked == false)
                {
                    tabBM.IsEnabled = true;
                    tabSheets.IsEnabled = true;
                    tabAlign.IsEnabled = true;
                    tabSurfaces.IsEnabled = true;
                    tabInfo.IsEnabled = true;
                    tabSurvey.IsEnabled = true;
                    tabModels.IsEnabled = true;

                    // isvalidExcel is set by checkExExcel's result on the update path and by
                    // setupNewExcel for a new workbook.
                    if (MyGlobals.isvalidExcel)
                    {
                        btnPlaceBM.IsEnabled = true;
                        btnPlaceSH.IsEnabled = true;
                        btnPlaceAlign.IsEnabled = true;
                        btnPlaceSurf.IsEnabled = true;
                        btnPlaceInfo.IsEnabled = true;
                        btnPlaceSurvey.IsEnabled = true;
                        btnPlaceModel.IsEnabled = true;

                        
                        //Put the project id and name in the left header of every worksheet
                        if (MyGlobals.xlWorkBook != null)
                        {
                            // Excel collections start at 1. The loop counts Sheets but indexes
                            // Worksheets, so it assumes the workbook has no chart sheets.
                            for (int i = 1; i <= MyGlobals.xlWorkBook.Sheets.Count; i++)
                            {
                                MyGlobals.xlWorkBook.Worksheets[i].PageSetup.LeftHeader = lblPIDValue.Content.ToString() + "\n" + txtProjName.Text;
                            }
                        }
                    }
                    else
                    {
                        btnPlaceBM.IsEnabled = false;
                        btnPlaceSH.IsEnabled = false;
                        btnPlaceAlign.IsEnabled = false;
                        btnPlaceSurf.IsEnabled = false;
                        btnPlaceInfo.IsEnabled = false;
                        btnPlaceSurvey.IsEnabled = false;
                        btnPlaceModel.IsEnabled = false;
                    }
                }
            });
        }
    }

}
