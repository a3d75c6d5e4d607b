/*
 * Builds a "-CADDFiles.zip" archive of plan-index files and returns the entries that could not be
 * found. createZIP reads the files from a project folder on disk and writes the archive into the
 * contracts reference folder or the PlanPackage folder, whichever exists first, or else into the
 * project root. createPWZIP lists the documents of a PW repository folder tree, copies the
 * matching ones out to the user's local working directory, zips them there and then tries to store
 * the archive as a repository document. Both methods add a generated disclaimer.txt, a
 * "temp"-prefixed copy of the index file and any GENSUM.XL workbooks, stage copies in a shared
 * temp folder that is deleted at the end, and set MyGlobals.finalzipPath. IsFileLocked tests
 * whether a file can be opened exclusively.
 */
using Microsoft.Win32;
using ODOTPWWrappers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using zip = ICSharpCode.SharpZipLib.Zip;


using ZipFile = ICSharpCode.SharpZipLib.Zip.ZipFile;

using dlr = System.Reflection.MethodInfo;
namespace Project_Indexer
{
    public partial class Methods
    {

        /// <summary>
        ///  This creates a zip of CADD's files that are part of the plans index
        /// </summary>
        /// <param name="files"></param>
        /// <param name="ProjPath"></param>
        /// <param name="PidFolder"></param>
        /// <param name="IndexDir"></param>
        /// <returns></returns>
        public static List<string> createZIP(List<string> files, string ProjPath, string PidFolder, string IndexDir)
        {
            // Holds the path of the temporary copy of the index file. It is declared outside the
            // branches so it can be deleted after the archive has been closed.
            string fileNameTemp = "";
            // Collects entries of files that do not exist under ProjPath, prefixed with ProjPath
            // so the caller gets full paths. Null entries are neither zipped nor reported.
            List<string> missingFiles = new List<string>();

            // Sets where the archive lands, in priority order: the contracts reference folder,
            // then PlanPackage, then the project root. Each choice starts with a backslash because
            // it is appended directly to ProjPath. For example, ProjPath "D:\P\12345" with neither
            // folder and PidFolder "12345" gives "D:\P\12345\12345-CADDFiles.zip".
            string refPath = "";
            if (Directory.Exists(ProjPath + "\\600-Contracts\\04-Reference Files\\"))
            {
                refPath = @"\600-Contracts\04-Reference Files\";
            }
            else if (Directory.Exists(ProjPath + @"\ProjAdmin\PlanPackage\"))
            {
                refPath = @"\ProjAdmin\PlanPackage\";
            }
            else
            {
                refPath = @"\";
            }

            // The chosen folder is published in a shared global so callers can locate the finished
            // archive.
            MyGlobals.finalzipPath = ProjPath + refPath;
            ZipFile z = ZipFile.Create(MyGlobals.finalzipPath + PidFolder + "-CADDFiles.zip");

            // allow update to be written in bulk - much faster
            string tempGPKdir = @"C:\TEMP\TempProjectIndexDelete\";
            // CreateDirectory does nothing if the folder already exists. The folder and everything
            // staged in it are deleted recursively once the archive is closed.
            Directory.CreateDirectory(tempGPKdir);

            // Between BeginUpdate and CommitUpdate, Add only queues entries and the sources are
            // read at commit time. For this reason every staged copy must survive until after
            // CommitUpdate and Close.
            z.BeginUpdate();
            foreach (string file in files)
            {
                if (file != null)
                {
                    // get the current files
                    if (File.Exists(ProjPath + file))
                    {
                        //does file name contain gpk? if so copy new file to temp dir then reference new file
                        if (file.ToUpper().Contains(".GPK"))
                        {
                            // Entries in files are paths relative to ProjPath, such as
                            // "\400-Engineering\a.gpk", and the same string is passed as the entry
                            // name so the folder layout is kept. Any entry containing ".GPK"
                            // anywhere, in any case, is zipped from a copy in the staging folder
                            // instead of from the original.
                            string tempFilename = Path.GetFileName(ProjPath + file);
                            // Removes any leftover staged file of the same name before copying.
                            // The overwrite flag on the copy covers the same case.
                            File.Delete(tempGPKdir + tempFilename);
                            File.Copy(ProjPath + file, tempGPKdir + tempFilename, true);
                            z.Add(tempGPKdir + tempFilename, file);
                        }
                        else
                        {
                            // All other files are added straight from the project folder under
                            // their relative name.
                            z.Add(ProjPath + file, file);
                        }
                    }
                    else
                    {
                        // A file that is absent at this point is reported and skipped, so the
                        // archive is still built from the remaining entries.
                        missingFiles.Add(ProjPath + file);
                    }
                }
            }

            //write temp disclaimer.txt file to temp dir then add to zip.
            //replecated from new index creation to verify file is same when pulled into pw archive.
            File.Delete(tempGPKdir + "disclaimer.txt");
            // The disclaimer is written into the staging folder and added at the archive root. Its
            // text matches the one in createPWZIP word for word.
            using (StreamWriter outputFile = File.CreateText(tempGPKdir + "disclaimer.txt"))
            {
                outputFile.WriteLine("Note:  The information provided is for general information purposes only. Unless otherwise specifically designated as a Bid Document through an Addenda, Proposal, Special Provision, Plans, or Supplemental Specification, this information shall NOT be considered a Bid Document (as defined by the C&MS) nor Contract Document (as defined by the C&MS) upon Contract execution.  It is being provided in good faith, however the Department makes no representation or warranty of any kind, express or implied, regarding the accuracy, adequacy, validity, reliability or completeness of any information.  Northwind Roads Authority assumes no responsibility for errors or omissions in the contents and any action taken upon the information provided is strictly at the users risk.  Computer viruses may be transmitted through electronic media.  The Department makes every attempt to reduce potential computer viruses within its computer systems, but the Department accepts no liability for damage caused by any virus transmitted through the sharing of this information.");
            }
            z.Add(tempGPKdir + "disclaimer.txt", "disclaimer.txt");


            //grab index file
            if (IndexDir.Contains("pw:"))
            {
                // An IndexDir containing "pw:" marks the index as a repository document. The
                // user's local working directory setting is read, and the document named by
                // MyGlobals.selectedFileProjID and selectedFileDocID is copied out into that
                // directory.
                int APP_CATEGORY_USER_STRING = 100;
                int PWUSERCONFIG_LOCALWORKINGDIRECTORY = APP_CATEGORY_USER_STRING + 71;
                // The 1024 passed to the call matches this buffer's capacity.
                StringBuilder oPathCopy = new StringBuilder(1024);
                PWWrappers.aaApi_GetUserStringSetting(PWUSERCONFIG_LOCALWORKINGDIRECTORY, oPathCopy, 1024);
                string csPathCopy = oPathCopy.ToString();

                //Get Source path from Selected Document
                PWWrappers.AADOC_ITEM oDocSelect1 = new PWWrappers.AADOC_ITEM();
                oDocSelect1.lProjectId = MyGlobals.selectedFileProjID;
                oDocSelect1.lDocumentId = MyGlobals.selectedFileDocID;

                // The document item is marshalled into unmanaged memory for the native copy-out
                // call, and this memory is freed right after the call returns.
                int iMarshalSize1 = Marshal.SizeOf(typeof(PWWrappers.AADOCSELECT_ITEM));
                IntPtr oBuff1 = Marshal.AllocHGlobal(iMarshalSize1);
                Marshal.StructureToPtr(oDocSelect1, oBuff1, false);

                StringBuilder sOutErrorMsg = new StringBuilder(1024);
                StringBuilder sPath = new StringBuilder(1024);

                // sPath goes in holding the working directory, and after the call it is read as
                // the full path of the copied-out index file.
                sPath.Append(csPathCopy);

                int status = PWWrappers.aaApi_CopyOutDocuments(0, 1, oBuff1, sOutErrorMsg, sPath, 1024);

                Marshal.FreeHGlobal(oBuff1);
                oBuff1 = IntPtr.Zero;

                string sourceDirectory = sPath.ToString();
                string filename = System.IO.Path.GetFileName(sourceDirectory);
                // The index is zipped from a "temp"-prefixed sibling copy, but under its own name.
                // For example, "C:\W\Index.pdf" is copied to "C:\W\tempIndex.pdf" and stored in
                // the archive as "Index.pdf".
                fileNameTemp = sourceDirectory.Replace(filename, ("temp" + filename));
                File.Delete(fileNameTemp);
                File.Copy(sourceDirectory, fileNameTemp, true);
                z.Add(fileNameTemp, filename);

                IndexDir = sourceDirectory;
            }
            else
            {
                // A local index path is handled with the same temp-copy scheme and needs no
                // copy-out.
                string filename = System.IO.Path.GetFileName(IndexDir);
                fileNameTemp = IndexDir.Replace(filename, ("temp" + filename));
                File.Delete(fileNameTemp);
                File.Copy(IndexDir, fileNameTemp, true);
                z.Add(fileNameTemp, filename);
            }

            // Searches for GENSUM workbooks using the same folder priority as the archive
            // location. In the two named folders only the top level is searched, while the
            // project-root fallback searches every subfolder. Any path containing "GENSUM.XL", in
            // any case, matches, so .xls, .xlsx and .xlsm all qualify. Matches are stored flat in
            // the archive under their file name only.
            if (Directory.Exists(ProjPath + "\\600-Contracts\\04-Reference Files\\"))
            {
                string[] fileArray = Directory.GetFiles(ProjPath + "\\600-Contracts\\04-Reference Files", "*.*", System.IO.SearchOption.TopDirectoryOnly);
                foreach (string item in fileArray)
                {
                    if (item.ToUpper().Contains("GENSUM.XL"))
                    {
                        string filename = System.IO.Path.GetFileName(item);
                        z.Add(item, filename);
                    }
                }

            }
            else if (Directory.Exists(ProjPath + @"\ProjAdmin\PlanPackage\"))
            {
                string[] fileArray = Directory.GetFiles(ProjPath + @"\ProjAdmin\PlanPackage", "*.*", System.IO.SearchOption.TopDirectoryOnly);
                foreach (string item in fileArray)
                {
                    if (item.ToUpper().Contains("GENSUM.XL"))
                    {
                        string filename = System.IO.Path.GetFileName(item);
                        z.Add(item, filename);
                    }
                }
            }
            else
            {
                // SearchOption.AllDirectories walks the whole project tree, so this fallback can
                // be slow on large projects.
                string[] fileArray = Directory.GetFiles(ProjPath, "*.*", System.IO.SearchOption.AllDirectories);
                foreach (string item in fileArray)
                {
                    if (item.ToUpper().Contains("GENSUM.XL"))
                    {
                        string filename = System.IO.Path.GetFileName(item);
                        z.Add(item, filename);
                    }
                }
            }


            // CommitUpdate writes every queued entry. A failure is shown in a message box and not
            // rethrown, so the method still goes on to clean up and return the missing-file list.
            // Close runs in every case and releases the archive file.
            try
            {
                z.CommitUpdate();
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message.ToString(), "ERROR adding files to ZIP");
            }
            finally
            {
                z.Close();
            }

            // The temporary index copy and the staging folder are deleted only after Close,
            // because the commit reads from them. The recursive delete also removes the disclaimer
            // and all GPK copies.
            File.Delete(fileNameTemp);
            Directory.Delete(tempGPKdir, true);

            return missingFiles;
        }


        /// <summary>
        ///  This creates a zip of CADD's files that are part of the plans index when the ProjAdmin or Reference Path is in PW
        /// </summary>
        /// <param name="files"></param>
        /// <param name="ProjPath"></param>
        /// <param name="PidFolder"></param>
        /// <param name="IndexDir"></param>
        /// <returns></returns>
        public static List<string> createPWZIP(List<string> files, string ProjPath, string PidFolder, string zipFolder, string IndexDir)
        {
            // Holds the temporary copy of the index file, so that it can be deleted after the
            // archive is closed.
            string fileNameTemp = "";
            // Unlike createZIP, missing entries are reported exactly as given, without any path
            // prefix.
            List<string> missingFiles = new List<string>();
            // pwFiles and lstIdType are parallel lists. Item i of each describes the same
            // document, as its relative path and as "projectId~documentId". The lookups further
            // down depend on this alignment.
            List<string> pwFiles = new List<string>();
            List<string> lstIdType = new List<string>();

            int PROJECT_PROPERTY_ID = 1;
            int PROJECT_PROPERTY_NAME = 12;
            int DOCUMENT_PROPERTY_ID = 1;
            // Queue of repository folder ids still to be walked.
            List<int> childList = new List<int>();

            int APP_CATEGORY_USER_STRING = 100;
            int PWUSERCONFIG_LOCALWORKINGDIRECTORY = APP_CATEGORY_USER_STRING + 71;
            StringBuilder oPath = new StringBuilder(1024);
            // The local working directory serves both as the copy-out target and as the place
            // where the archive is built.
            PWWrappers.aaApi_GetUserStringSetting(PWUSERCONFIG_LOCALWORKINGDIRECTORY, oPath, 1024);
            string csPath = oPath.ToString();

            // The getters below are called with a row index i into the result of the preceding
            // select call.
            int projCNT = PWWrappers.aaApi_SelectChildProjects(MyGlobals.selectedProjID);
            if (projCNT > 0)
            {
                for (int i = 0; i <= projCNT - 1; i++)
                {
                    int id = PWWrappers.aaApi_GetProjectNumericProperty(PROJECT_PROPERTY_ID, i);
                    string name = PWWrappers.aaApi_GetProjectStringProperty(PROJECT_PROPERTY_NAME, i);

                    // These name tests are case-sensitive substring matches, so
                    // "12345-Engineering" and "Design Build" both qualify. The ROADWAY test below
                    // ignores case.
                    if (name.Contains("-Survey") || name.Contains("-Engineering") || name.Contains("Design") || name.Contains("600-Contracts") || name.Contains("ProjAdmin"))
                    {
                        childList.Add(id);
                    }
                    // A "ROADWAY" child queues every child of the selected project and stops the
                    // scan. The matches above are dropped first, so none is visited twice.
                    if (name.ToUpper().Contains("ROADWAY"))
                    {
                        childList.Clear();
                        for (int j = 0; j <= projCNT - 1; j++)
                        {
                            int id2 = PWWrappers.aaApi_GetProjectNumericProperty(PROJECT_PROPERTY_ID, j);
                            childList.Add(id2);
                        }

                        break;
                    }
                }
            }

            // Breadth-first walk over the repository folders: childList[0] is processed, its
            // children are appended, then it is removed, until the queue is empty. When no child
            // folder name matched, the queue starts empty and nothing is listed.
            while (childList.Count > 0)
            {
                //get all the documents this project
                int documentCount = PWWrappers.aaApi_SelectDocumentsByProjectId(childList[0]);
                // Records each document's relative path and ids in the same order, which keeps the
                // two lists aligned.
                if (documentCount > 0)
                {
                    for (int i = 0; i <= documentCount - 1; i++)
                    {
                        int DocID = PWWrappers.aaApi_GetDocumentNumericProperty(DOCUMENT_PROPERTY_ID, i);

                        char seperator = '\\';
                        StringBuilder file_path = new StringBuilder(1024);

                        // Gets the document's name path with backslash separators.
                        PWWrappers.aaApi_GetDocumentNamePath2(childList[0], DocID, false, seperator, file_path, 1024);
                        string filePath = file_path.ToString();

                        //keep only the part after PIDFolder
                        int pidIndex = filePath.IndexOf(PidFolder);
                        // Keeps the text after the first occurrence of PidFolder so it lines up
                        // with the entries in files. For example,
                        // "Proj\12345\400-Engineering\a.dgn" with PidFolder "12345" gives pidIndex
                        // 5 and relativePath "\400-Engineering\a.dgn".
                        string relativePath = filePath.Substring(pidIndex + PidFolder.Length, filePath.Length - pidIndex - (PidFolder.Length));

                        pwFiles.Add(relativePath);


                        // The folder id and document id are joined with "~" and later split apart
                        // again to rebuild the document item.
                        lstIdType.Add(childList[0].ToString() + "~" + DocID.ToString());
                    }
                }


                //find any child projects of parent project and add to list
                int childCnt = PWWrappers.aaApi_SelectChildProjects(childList[0]);
                // Appends the current folder's subfolders to the end of the queue. Each
                // subfolder's own documents and children are read when it reaches the front.
                if (childCnt > 0)
                {
                    for (int i = 0; i <= childCnt - 1; i++)
                    {
                        int id = PWWrappers.aaApi_GetProjectNumericProperty(PROJECT_PROPERTY_ID, i);
                        childList.Add(id);
                    }
                }
                //remove item that was just used
                childList.RemoveAt(0);
            }


            // The arrays keep the list order, so the same index still pairs a path with its ids.
            string[] pwFileNames = pwFiles.ToArray();
            string[] lstIdArray = lstIdType.ToArray();
            PWWrappers.AADOC_ITEM oDocSelect = new PWWrappers.AADOC_ITEM();

            // The archive is built in the local working directory and named after zipFolder rather
            // than PidFolder.
            ZipFile z = ZipFile.Create(csPath + @"\" + zipFolder + "-CADDFiles.zip");

            // allow update to be written in bulk - much faster
            string tempGPKdir = @"C:\TEMP\TempProjectIndexDelete\";
            Directory.CreateDirectory(tempGPKdir);

            z.BeginUpdate();
            foreach (string file in files)
            {
                if (file != null)
                {
                    // get the current files
                    int indexArray = Array.IndexOf(pwFileNames, file);
                    // Array.IndexOf needs an exact, case-sensitive match of the relative path and
                    // returns the first match. An entry with no listed document is reported as
                    // missing.
                    if (indexArray > -1)
                    {
                        // Splits the stored pair back into project id and document id for the
                        // copy-out item.
                        string[] lstString = lstIdArray[indexArray].Split('~');

                        oDocSelect = new PWWrappers.AADOC_ITEM();
                        oDocSelect.lProjectId = Convert.ToInt32(lstString[0]);
                        oDocSelect.lDocumentId = Convert.ToInt32(lstString[1]);

                        int iMarshalSize = Marshal.SizeOf(typeof(PWWrappers.AADOCSELECT_ITEM));
                        IntPtr oBuff = Marshal.AllocHGlobal(iMarshalSize);
                        Marshal.StructureToPtr(oDocSelect, oBuff, false);

                        StringBuilder sOutErrorMsg = new StringBuilder(1024);
                        StringBuilder sPath = new StringBuilder(1024);

                        sPath.Append(csPath);

                        int status = PWWrappers.aaApi_CopyOutDocuments(0, 1, oBuff, sOutErrorMsg, sPath, 1024);

                        Marshal.FreeHGlobal(oBuff);
                        oBuff = IntPtr.Zero;
                        // A status of 1 is treated as success, and sPath then holds the local path
                        // of the copied-out file. Any other status reports the entry as missing.
                        if (status == 1)
                        {
                            // Here the GPK test looks at the copied-out local path, not the
                            // relative entry. The entry name stays the relative path.
                            if (sPath.ToString().ToUpper().Contains(".GPK"))
                            {
                                string tempFilename = Path.GetFileName(sPath.ToString());
                                File.Delete(tempGPKdir + tempFilename);
                                File.Copy(sPath.ToString(), tempGPKdir + tempFilename, true);
                                z.Add(tempGPKdir + tempFilename, file);
                            }
                            else
                            {
                                z.Add(sPath.ToString(), file);
                            }
                        }
                        else
                        {
                            missingFiles.Add(file);
                        }
                    }
                    else
                    {
                        missingFiles.Add(file);
                    }
                }
            }

            //write temp disclaimer.txt file to temp dir then add to zip.
            //replecated from new index creation to verify file is same when pulled into pw archive.
            File.Delete(tempGPKdir + "disclaimer.txt");
            // Same disclaimer text as in createZIP, staged and added at the archive root.
            using (StreamWriter outputFile = File.CreateText(tempGPKdir + "disclaimer.txt"))
            {
                outputFile.WriteLine("Note:  The information provided is for general information purposes only. Unless otherwise specifically designated as a Bid Document through an Addenda, Proposal, Special Provision, Plans, or Supplemental Specification, this information shall NOT be considered a Bid Document (as defined by the C&MS) nor Contract Document (as defined by the C&MS) upon Contract execution.  It is being provided in good faith, however the Department makes no representation or warranty of any kind, express or implied, regarding the accuracy, adequacy, validity, reliability or completeness of any information.  Northwind Roads Authority assumes no responsibility for errors or omissions in the contents and any action taken upon the information provided is strictly at the users risk.  Computer viruses may be transmitted through electronic media.  The Department makes every attempt to reduce potential computer viruses within its computer systems, but the Department accepts no liability for damage caused by any virus transmitted through the sharing of this information.");
            }
            z.Add(tempGPKdir + "disclaimer.txt", "disclaimer.txt");


            //grab index      
            if (IndexDir.Contains("pw:"))
            {
                //Get Source path from Selected Document
                PWWrappers.AADOC_ITEM oDocSelect1 = new PWWrappers.AADOC_ITEM();
                // Same index copy-out as in createZIP, but it reuses the working directory that
                // was read at the start.
                oDocSelect1.lProjectId = MyGlobals.selectedFileProjID;
                oDocSelect1.lDocumentId = MyGlobals.selectedFileDocID;

                int iMarshalSize1 = Marshal.SizeOf(typeof(PWWrappers.AADOCSELECT_ITEM));
                IntPtr oBuff1 = Marshal.AllocHGlobal(iMarshalSize1);
                Marshal.StructureToPtr(oDocSelect1, oBuff1, false);

                StringBuilder sOutErrorMsg = new StringBuilder(1024);
                StringBuilder sPath = new StringBuilder(1024);

                sPath.Append(csPath);

                int status = PWWrappers.aaApi_CopyOutDocuments(0, 1, oBuff1, sOutErrorMsg, sPath, 1024);

                Marshal.FreeHGlobal(oBuff1);
                oBuff1 = IntPtr.Zero;

                string sourceDirectory = sPath.ToString();
                string filename = System.IO.Path.GetFileName(sourceDirectory);
                // The index is zipped from a "temp"-prefixed copy under its own file name, and the
                // copy is deleted after Close.
                fileNameTemp = sourceDirectory.Replace(filename, ("temp" + filename));
                File.Delete(fileNameTemp);
                File.Copy(sourceDirectory, fileNameTemp, true);
                z.Add(fileNameTemp, filename);
                IndexDir = sourceDirectory;
            }
            else
            {
                string filename = System.IO.Path.GetFileName(IndexDir);
                fileNameTemp = IndexDir.Replace(filename, ("temp" + filename));
                File.Delete(fileNameTemp);
                File.Copy(IndexDir, fileNameTemp, true);
                z.Add(fileNameTemp, filename);
            }

            // Tracks the position in pwFileNames so that lstIdArray[valIndex] gives the matching
            // ids. It is incremented before each test, so the first item uses index 0.
            int valIndex = -1;
            //grab gensum
            foreach (string item in pwFileNames)
            {
                valIndex++;
                // Both folder tests run for every document, so GENSUM workbooks from both folders
                // can be added, and there is no whole-tree fallback as in createZIP. Matching is
                // done on the upper-cased path, so case doesn't matter. A copy-out failure here is
                // skipped silently and not reported.
                if (item.ToUpper().Contains(@"\600-CONTRACTS\04-REFERENCE FILES\") && item.ToUpper().Contains("GENSUM.XL"))
                {
                    string[] lstString = lstIdArray[valIndex].Split('~');

                    oDocSelect = new PWWrappers.AADOC_ITEM();
                    oDocSelect.lProjectId = Convert.ToInt32(lstString[0]);
                    oDocSelect.lDocumentId = Convert.ToInt32(lstString[1]);

                    int iMarshalSize = Marshal.SizeOf(typeof(PWWrappers.AADOCSELECT_ITEM));
                    IntPtr oBuff = Marshal.AllocHGlobal(iMarshalSize);
                    Marshal.StructureToPtr(oDocSelect, oBuff, false);

                    StringBuilder sOutErrorMsg = new StringBuilder(1024);
                    StringBuilder sPath = new StringBuilder(1024);

                    sPath.Append(csPath);

                    int status = PWWrappers.aaApi_CopyOutDocuments(0, 1, oBuff, sOutErrorMsg, sPath, 1024);

                    Marshal.FreeHGlobal(oBuff);
                    oBuff = IntPtr.Zero;
                    if (status == 1)
                    {
                        string filename = System.IO.Path.GetFileName(sPath.ToString());
                        z.Add(sPath.ToString(), filename);
                    }
                }
                // "\PROJADMIN\PLANPACKAGE" has no trailing separator, so it also matches a folder
                // whose name merely starts with PlanPackage.
                if (item.ToUpper().Contains(@"\PROJADMIN\PLANPACKAGE") && item.ToUpper().Contains("GENSUM.XL"))
                {
                    string[] lstString = lstIdArray[valIndex].Split('~');

                    oDocSelect = new PWWrappers.AADOC_ITEM();
                    oDocSelect.lProjectId = Convert.ToInt32(lstString[0]);
                    oDocSelect.lDocumentId = Convert.ToInt32(lstString[1]);

                    int iMarshalSize = Marshal.SizeOf(typeof(PWWrappers.AADOCSELECT_ITEM));
                    IntPtr oBuff = Marshal.AllocHGlobal(iMarshalSize);
                    Marshal.StructureToPtr(oDocSelect, oBuff, false);

                    StringBuilder sOutErrorMsg = new StringBuilder(1024);
                    StringBuilder sPath = new StringBuilder(1024);

                    sPath.Append(csPath);

                    int status = PWWrappers.aaApi_CopyOutDocuments(0, 1, oBuff, sOutErrorMsg, sPath, 1024);

                    Marshal.FreeHGlobal(oBuff);
                    oBuff = IntPtr.Zero;
                    if (status == 1)
                    {
                        string filename = System.IO.Path.GetFileName(sPath.ToString());
                        z.Add(sPath.ToString(), filename);
                    }
                }
            }

            // Writes every queued entry. On failure the message box shows the inner exception when
            // there is one, and Close still runs.
            try
            {
                z.CommitUpdate();
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.InnerException != null ? e.InnerException.ToString() : e.Message, "ERROR adding files to ZIP");
            }
            finally
            {
                z.Close();
            }

            // Cleanup happens only after Close, because the commit reads from the staged files.
            File.Delete(fileNameTemp);
            Directory.Delete(tempGPKdir, true);


            string leftOverPath = null;

            // ProjPath here is a local path containing "\Documents\", and the text after it, 11
            // characters on, is used as the repository name path. For example,
            // "C:\W\Documents\Dist\12345" gives index 4 and leftOverPath "Dist\12345".
            int documentsIndex = ProjPath.IndexOf(@"\Documents\");

            leftOverPath = ProjPath.Substring(documentsIndex + 11, (ProjPath.Length - documentsIndex - 11));

            // Picks the repository folder for the archive, trying the reference folder first and
            // then PlanPackage. A result of -1 means not found. finalzipPath is cleared and then
            // set to the path of the folder that matched.
            int zipProjectID = PWWrappers.aaApi_GetProjectIdByNamePath(leftOverPath + @"\600-Contracts\04-Reference Files\");
            MyGlobals.finalzipPath = "";
            if (zipProjectID == -1)
            {
                zipProjectID = PWWrappers.aaApi_GetProjectIdByNamePath(leftOverPath + @"\ProjAdmin\PlanPackage\");
            }
            else
            {
                MyGlobals.finalzipPath = leftOverPath + @"\600-Contracts\04-Reference Files\";
            }

            // When neither folder is found, the project itself is tried. finalzipPath is set only
            // after the first lookup succeeds, so a non-empty id with an empty finalzipPath means
            // PlanPackage matched.
            if (zipProjectID == -1)
            {
                zipProjectID = PWWrappers.aaApi_GetProjectIdByNamePath(leftOverPath);
            }
            else if (MyGlobals.finalzipPath == "")
            {
                MyGlobals.finalzipPath = leftOverPath + @"\ProjAdmin\PlanPackage\";
            }
            // When no repository folder is found, the archive stays local and zipPath records
            // where it is.
            if (zipProjectID == -1)
            {
                MyGlobals.zipPath = csPath + @"\" + zipFolder + "-CADDFiles.zip";
            }
            else
            {
                // An empty finalzipPath at this point means the project root itself was the match.
                if (MyGlobals.finalzipPath == "")
                {
                    MyGlobals.finalzipPath = leftOverPath + @"\";
                }
                int documentID = 0;
                int iStatus = 0;
                // The "zip" extension is looked up to get the application id for the new document.
                StringBuilder extension = new StringBuilder();
                extension.Append("zip");

                int applicationID = PWWrappers.aaApi_GetFExtensionApplication(extension);
                int file_purpose = 0;
                int action_after = 0;
                string file_path = csPath + @"\" + zipFolder + "-CADDFiles.zip";
                string file_name = zipFolder + "-CADDFiles.zip";
                string pw_locked_by = null;
                string pw_file_name = null;
                StringBuilder error_message = new StringBuilder(2048, 2048);
                int error_message_length = 0;
                // Creates a document in the chosen folder from the local archive and stores the
                // result in zipADDED. On success the local copy is deleted and zipPath is left
                // unchanged. On failure the local file is kept and zipPath points to it.
                MyGlobals.zipADDED = PWWrappers.aaApi_CreateDocument(ref documentID, zipProjectID, iStatus, 0, 0, applicationID, file_purpose, action_after, file_path, file_name, file_name, pw_locked_by, pw_file_name, false, 2, error_message, error_message.MaxCapacity, ref error_message_length);
                if (MyGlobals.zipADDED)
                {
                    File.Delete(file_path);
                }
                else
                {
                    MyGlobals.zipPath = file_path;
                }
            }


            return missingFiles;
        }

        /// <summary>
        /// Tries to open the file exclusively for reading and returns true on any IOException. This
        /// also covers a missing file, because FileNotFoundException derives from IOException.
        /// Other exceptions, such as access denied, are not caught. The stream is closed in finally
        /// whenever it was opened, so a successful test leaves no handle behind.
        /// </summary>
        public static bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }
    }
}
