/*
 * Collects project files from a folder tree, reads Windows shell details and XML project data, and
 * lists sheet models from design files through the automation object held in MyGlobals.objMS2.
 * getModels opens a file, calls minMS to minimize that application's window, and only then reads
 * the sheet definitions, so MyGlobals.isMSInstalled and objMS2 must be set before it runs. Results
 * are returned as strings joined by "|" or "~", which callers have to split. readXML swallows any
 * failure and returns an empty string, and getModels returns "~~".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Xml;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using excelConnector;



namespace Project_Indexer
{
    public partial class Methods
    {
        /// <summary>
        /// Looks only at the direct subfolders of PIDDir. Each one whose upper-cased path contains
        /// DESIGN, -SURVEY, -ENGINEERING or ROADWAY adds all of its files, recursively. The test
        /// runs on the full path, so text inside PIDDir itself also counts. A folder matching two
        /// keywords, such as "ROADWAY-DESIGN", adds its files twice.
        /// </summary>
        public static string[] getFiles(string PIDDir)
        {
            string[] dirList = Directory.GetDirectories(PIDDir, "*", SearchOption.TopDirectoryOnly);
            List<string> FullDirList = new List<string>();

            foreach (string dir in dirList)
            {
                //* Design *//
                if (dir.ToUpper().Contains("DESIGN"))
                {
                    FullDirList.AddRange(Directory.GetFiles(dir, "*.*", System.IO.SearchOption.AllDirectories).ToList());
                }

                //* Survey *//
                if (dir.ToUpper().Contains("-SURVEY"))
                {
                    FullDirList.AddRange(Directory.GetFiles(dir, "*.*", System.IO.SearchOption.AllDirectories).ToList());
                }

                //* Engineering *//
                if (dir.ToUpper().Contains("-ENGINEERING"))
                {
                    // There have been times in the past where the -ENGINEERING folder has had text or other files in it.//

                    FullDirList.AddRange(Directory.GetFiles(dir, "*.*", System.IO.SearchOption.AllDirectories).ToList());
                }

                //* Roadway or RoW folders *//
                if (dir.ToUpper().Contains("ROADWAY"))
                {
                    FullDirList.AddRange(Directory.GetFiles(dir, "*.*", System.IO.SearchOption.AllDirectories).ToList());
                }
            }

            // Taken when no subfolder matched or every matched folder was empty; then every file
            // under PIDDir is returned instead.
            if (FullDirList.Count < 1)
            {
                // Revert back to ALL FILES//
                FullDirList.AddRange(Directory.GetFiles(PIDDir, "*.*", System.IO.SearchOption.AllDirectories).ToList());
            }
            return FullDirList.ToArray();
        }

        /// <summary>
        /// Uses the Shell.Application COM object through late binding. It returns two detail
        /// columns of the file, indexes 21 and 24, joined by two spaces.
        /// </summary>
        public static string getComments(string fileDir)
        {
            string folderName = System.IO.Path.GetDirectoryName(fileDir);
            string fileName = System.IO.Path.GetFileName(fileDir);

            Type objShellType = Type.GetTypeFromProgID("Shell.Application");
            dynamic objShell = Activator.CreateInstance(objShellType);

            // NameSpace is given the folder path with a trailing backslash added.
            Shell32.Folder shellFolder = objShell.NameSpace(folderName + @"\");
            Shell32.FolderItem actualFile = shellFolder.ParseName(fileName);

            return shellFolder.GetDetailsOf(actualFile, 21) + "  " + shellFolder.GetDetailsOf(actualFile, 24);
        }

        /// <summary>
        /// Returns "ProjectName|DrawingCat|AlignmentName|ProfileList" when an Alignment element
        /// exists, and "ProjectName|DrawingCat|SurfaceName" when only a Surface exists. It returns
        /// "" when neither exists, or on any load or parse exception. Attributes are read by
        /// position, not by name.
        /// </summary>
        public static string readXML(string fileDir)
        {
            try
            {
                /*
                 * First bit is for the ProjectDetails in the XML I need to get info. XML file//
                 * 
                 * */

                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(fileDir);


                // Source file details//
                string strProjectName = "";
                string strDrawingCat = "";

                XmlNodeList nodes;
                nodes = xdoc.GetElementsByTagName("Project");  // Get node Project//
                // Only the first Project element is used. Its first and second attributes fill the
                // two fields, and any that are missing stay "".
                if (nodes.Count > 0)
                {
                    XmlNode projectNode = nodes.Item(0);
                    if (projectNode.Attributes.Count > 0)
                        strProjectName = projectNode.Attributes.Item(0).Value;          // In the node item:  ProjectName=
                    if (projectNode.Attributes.Count > 1)
                        strDrawingCat = projectNode.Attributes.Item(1).Value;          // In the node item:  DrawingCat=
                }



                /*
                 * The Xml is pretty big. Crude character reading by numbers will not work.//
                 * 
                 * Instead the following nodes will be searched:
                 *      Alignment
                 *      OR
                 *      Surface
                 * 
                 * 
                 * 
                 * */
                XmlNodeList nodesB;
                nodesB = xdoc.GetElementsByTagName("Alignment"); // Get node Alignment//
                XmlNodeList nodesC;
                nodesC = xdoc.GetElementsByTagName("Surface"); // Get node Surface//

                // Alignment takes priority over Surface, and only the first matching element is
                // read. An Alignment with no attributes throws here and ends in the catch, giving
                // "".
                if (nodesB.Count > 0) // IF there was an ALIGNMENT node find it//
                {
                    string strHorizVal = "";

                    XmlNode alignmentChild = nodesB.Item(0);
                    string strName = alignmentChild.Attributes.Item(0).Value;               // e.g. In Alignment node item - Name="L-CH-403"//

                    XmlNodeList childnodes = alignmentChild.ChildNodes;
                    foreach (XmlNode chNode in childnodes)                              // Get profile info -> parent = PVI549//
                    {
                        if (chNode.Name == "Profile")
                        {
                            if (chNode.FirstChild != null)
                            {
                                // Each Profile child adds the first attribute of its first child,
                                // followed by "~". Profiles without children are skipped.
                                strHorizVal += chNode.FirstChild.Attributes.Item(0).Value + "~";     // In the Profile item expecting:  Name="VC35+00.00"//
                            }
                        }
                    }


                    // Example: the profiles give "A~B~", which becomes " ~A~B~" and then " ~A~B"
                    // after the trailing "~" is trimmed. With no profiles the field stays empty
                    // and the result ends in "|".
                    if (strHorizVal.Length > 0)
                    {
                        strHorizVal = " ~" + strHorizVal;
                        strHorizVal = strHorizVal.TrimEnd(('~'));
                    }
                    xdoc = null;
                    return (strProjectName + "|" + strDrawingCat + "|" + strName + "|" + strHorizVal);

                }
                else if (nodesC.Count > 0)
                {
                    XmlNode surfaceNode = nodesC.Item(0);
                    string strName = surfaceNode.Attributes.Item(0).Value;   // e.g. In Surface node item - Name="L-CH-403"//
                    xdoc = null;
                    return (strProjectName + "|" + strDrawingCat + "|" + strName);


                }
                return "";

            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Looks up the process behind MyGlobals.objMS2 and minimizes its main window by passing 6
        /// to ShowWindow. Any exception, such as an unset object or a process that has already
        /// exited, is ignored.
        /// </summary>
        public static void minMS()
        {
            try {
                var processID = MyGlobals.objMS2.ProcessID;

                Process process = Process.GetProcessById(processID);        // To search by PID//
                IntPtr handle = process.MainWindowHandle;
                // minimize MicroStation
                ShowWindow(handle, 6);// SW_MINIMIZE//
            }
            catch
            {

            }
            }

        /// <summary>
        /// Returns one "modelName~sheetName~sheetNumber" entry per model of Type 1. Without the
        /// application installed, the list holds just "~~". If an error happens partway through,
        /// entries already added stay in the list and "~~" is appended after them.
        /// </summary>
        public static List<string> getModels(string fileDir)
        {
            List<string> strReturn = new List<string>();

            if (MyGlobals.isMSInstalled)
            {
                try
                {
                    var objModel = MyGlobals.objMS2.OpenDesignFileForProgram(fileDir, true);
                    // Runs right after the file opens, so the application's window is minimized
                    // while the models are read.
                    minMS();
                    foreach (var model in objModel.Models)
                    {
                        if (model.Type == 1)  // 1 for sheet models//
                        {
                            string strModelName = model.Name;
                            var sheetDefinition = objModel.GetSheetDefinition(model);
                            string strSheetName = sheetDefinition.SheetName;
                            string strSheetIndex = sheetDefinition.SheetNumber.ToString();

                            strReturn.Add(strModelName + "~" + strSheetName + "~" + strSheetIndex);
                        }
                    }
                    // Runs only when the loop finishes without an exception.
                    objModel.Close();
                }
                catch
                {
                    strReturn.Add("~~");
                }
            }
            else
            {
                strReturn.Add("~~");
            }
            return strReturn;
        }
    }
}
