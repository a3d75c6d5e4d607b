/*
 * Reads project data from two sources: a map-service query that returns one attribute for a
 * project number, and a walk of the document tree under the selected project that copies drawing
 * and XML files into the user's local working folder. getTIMSPIDProp queries layer 1 first and
 * falls back to layer 0, returning null when neither gives a feature. getPWdocs starts from
 * MyGlobals.selectedProjID, chooses the starting folders from its children, then works through a
 * queue of folder IDs, adding each folder's children as it goes. For every document it appends one
 * entry to each of the shared lists MyGlobals.PWFiles, PWProjDocIDs and PWLocalFiles, so the three
 * lists stay index-aligned.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using ODOTPWWrappers;
using static ODOTPWWrappers.PWWrappers;

namespace Project_Indexer
{
    public partial class Methods
    {
        /// <summary>
        /// Win32 ShowWindow import; nCmdShow takes the standard show-state codes.
        /// </summary>
        [DllImport("User32")]
        private static extern int ShowWindow(IntPtr hwnd, int nCmdShow);

        #region GET INFO FROM ARCGIS
        /// <summary>
        /// Returns attribute PropertyName of the first feature whose PID_NBR equals PID. Layer 0 is
        /// asked only if layer 1 gives a non-OK status or no features.
        /// </summary>
        public static string getTIMSPIDProp(int PID, string PropertyName)
        {
            try
            {
                // Blocks on .Result, so the calling thread waits out the whole HTTP round trip.
                // The where clause is PID_NBR=PID, with '=' encoded as %3D, and outFields limits
                // the reply to the one requested attribute.
                var response = MyGlobals.client.GetAsync("http://gis.dot.state.oh.us/arcgis/rest/services/TIMS/Projects/MapServer/1/query?where=PID_NBR%3D" + PID.ToString() + "&text=&objectIds=&time=&geometry=&geometryType=esriGeometryEnvelope&inSR=&spatialRel=esriSpatialRelIntersects&relationParam=&outFields=" + PropertyName + "&returnGeometry=true&returnTrueCurves=false&maxAllowableOffset=&geometryPrecision=&outSR=&returnIdsOnly=false&returnCountOnly=false&orderByFields=&groupByFieldsForStatistics=&outStatistics=&returnZ=false&returnM=false&gdbVersion=&returnDistinctValues=false&resultOffset=&resultRecordCount=&queryByDistance=&returnExtentsOnly=false&datumTransformation=&parameterValues=&rangeValues=&f=json").Result;
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var resultJson = response.Content.ReadAsStringAsync().Result;
                    dynamic dynObj = JsonConvert.DeserializeObject(resultJson);

                    // yes there are values
                    if (dynObj.features.Count > 0)
                    {
                        // Only the first match counts: if several features share the PID,
                        // features[0] decides the answer.
                        return dynObj.features[0].attributes[PropertyName];

                    }

                }

                // Reached when layer 1 answered non-OK or with an empty features array. The same
                // query is then sent to layer 0.
                response = MyGlobals.client.GetAsync("http://gis.dot.state.oh.us/arcgis/rest/services/TIMS/Projects/MapServer/0/query?where=PID_NBR%3D" + PID.ToString() + "&text=&objectIds=&time=&geometry=&geometryType=esriGeometryEnvelope&inSR=&spatialRel=esriSpatialRelIntersects&relationParam=&outFields=" + PropertyName + "&returnGeometry=true&returnTrueCurves=false&maxAllowableOffset=&geometryPrecision=&outSR=&returnIdsOnly=false&returnCountOnly=false&orderByFields=&groupByFieldsForStatistics=&outStatistics=&returnZ=false&returnM=false&gdbVersion=&returnDistinctValues=false&resultOffset=&resultRecordCount=&queryByDistance=&returnExtentsOnly=false&datumTransformation=&parameterValues=&rangeValues=&f=json").Result;
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var resultJson = response.Content.ReadAsStringAsync().Result;
                    dynamic dynObj = JsonConvert.DeserializeObject(resultJson);

                    // yes there are values
                    if (dynObj.features.Count > 0)
                    {
                        return dynObj.features[0].attributes[PropertyName];

                    }

                }
                // Neither layer returned a feature for this PID.
                return null;
            }
            catch
            {
                // Every exception ends here, so a network failure or a missing field gives the
                // same null as a project that does not exist.
                return null;
            }

        }
        #endregion

        #region ProjectWise

        /// <summary>
        /// Refills the three global lists with every document reachable from the starting folders.
        /// Nothing is collected unless the user's local working directory setting can be read.
        /// </summary>
        public static void getPWdocs()
        {
            // load all of the documents
            int PROJECT_PROPERTY_ID = 1;
            int PROJECT_PROPERTY_NAME = 12;
            int DOCUMENT_PROPERTY_ID = 1;

            // What are we looking for?
            // 1. .dgn
            // 2. .dwg in Sheets
            // 3. .xml

            // Where are we looking?
            // 1. Roadway folder, or
            //      a. Survey, Engineering, Design folders

            List<int> plevels = new List<int>();

            // make sure the lists are cleared
            MyGlobals.PWFiles = new List<string>();
            // New list objects are assigned instead of clearing the old ones, so code still
            // holding the old lists keeps the earlier results.
            MyGlobals.PWProjDocIDs = new List<string>();
            MyGlobals.PWLocalFiles = new List<string>();

            // HKEY_CURRENT_USER/Software/Bentley/PWEXPLORER/CONFIGURATION/Default/Global/LOCALWORKINGDIR

            int APP_CATEGORY_USER_STRING = 100;
            // The setting ID is the user-string category base plus an offset: 100 + 71 = 171.
            int PWUSERCONFIG_LOCALWORKINGDIRECTORY = APP_CATEGORY_USER_STRING + 71;

            StringBuilder sBuffer = new StringBuilder(1024);
            // Fills sBuffer with the local working directory. Its text later seeds the target
            // buffer for each copy-out.
            bool bRC = aaApi_GetUserStringSetting(PWUSERCONFIG_LOCALWORKINGDIRECTORY, sBuffer, 1024);
            string curProjStr = sBuffer.ToString();

            // If the setting cannot be read, the lists stay empty and no folder is scanned.
            if (bRC == true)
            {

                // ........................................................
                // Get the user's current datasource name
                // ........................................................


                AADOC_ITEM pDocs = default(AADOC_ITEM);

                IntPtr DSH = System.IntPtr.Zero;
                // The datasource handle is used only to read the server name that goes into the
                // pw: paths.
                DSH = aaApi_GetActiveDatasource();

                IntPtr DB = System.IntPtr.Zero;
                DB = aaApi_SelectDataSourceDataBufferByHandle(DSH);


                // Read the datasource name from the current data buffer.
                int DATASOURCE_PROPERTY_NAME = 7;

                string cServerName = aaApi_DmsDataBufferGetStringProperty(DB, DATASOURCE_PROPERTY_NAME, 0);

                // The name has already been copied into a managed string, so the buffer can be
                // freed at once.
                aaApi_DmsDataBufferFree(DB);

                // Loads the selected project's direct children into the API's current project
                // selection. The property reads by index i below read from that selection.
                int nProjectCount = aaApi_SelectChildProjects(MyGlobals.selectedProjID);
                if (nProjectCount > 0)
                {
                    for (int i = 0, loopTo = nProjectCount - 1; i <= loopTo; i++)
                    {
                        int nLevelID = aaApi_GetProjectNumericProperty(PROJECT_PROPERTY_ID, i);
                        string cProjectName = aaApi_GetProjectStringProperty(PROJECT_PROPERTY_NAME, i);
                        // Both sides are upper-cased for a case-insensitive match. Design has no
                        // leading dash, so a name such as Redesign also qualifies.
                        if (cProjectName.ToUpper().Contains("-Survey".ToUpper()) || cProjectName.ToUpper().Contains("-Engineering".ToUpper()) || cProjectName.ToUpper().Contains("Design".ToUpper()))
                        {

                            plevels.Add(nLevelID);
                        }

                        // if it is road way add all of them
                        if (cProjectName.ToUpper().Contains("ROADWAY".ToUpper()))
                        {

                            // A Roadway child queues every child of the selected project and stops
                            // scanning. The matches above are dropped first, so none is queued twice.
                            plevels.Clear();
                            for (int i2 = 0, loopTo1 = nProjectCount - 1; i2 <= loopTo1; i2++)
                            {
                                int nLevelID2 = aaApi_GetProjectNumericProperty(PROJECT_PROPERTY_ID, i2);

                                plevels.Add(nLevelID2);


                            }
                            break;
                        }


                    }
                }

                // ........................................................
                // loop through all of the projects
                // ........................................................
                do
                {
                    // plevels works as a first-in, first-out queue: the head is processed, its
                    // children are appended, then it is removed. Folders are therefore visited
                    // level by level.
                    if (plevels.Count > 0)
                    {




                        // select all of the docs in the project


                        int documentCount = aaApi_SelectDocumentsByProjectId(plevels[0]);
                        // Selects the head folder's documents. k indexes that selection.
                        if (documentCount > 0)
                        {
                            for (int k = 0, loopTo2 = documentCount - 1; k <= loopTo2; k++)
                            {
                                int lDocumentId = aaApi_GetDocumentNumericProperty(DOCUMENT_PROPERTY_ID, k);
                                // make sure the path is the full name
                                char cPathDelimiter = '\\';

                                StringBuilder sNamePath = new StringBuilder(1024);
                                // Writes the document's path into sNamePath, using a backslash as
                                // the delimiter and at most 1024 characters.
                                bool bResult = aaApi_GetDocumentNamePath2(plevels[0], lDocumentId, false, cPathDelimiter, sNamePath, 1024);

                                string lfullname = sNamePath.ToString();

                                // The last four characters, upper-cased, choose the branch. For
                                // example, Plan.dgn takes this one.
                                if (lfullname.Substring(lfullname.Length - 4).ToUpper() == ".DGN")
                                {
                                    // download the file
                                    pDocs = default(AADOC_ITEM);

                                    pDocs.lProjectId = plevels[0];
                                    pDocs.lDocumentId = lDocumentId;

                                    // Marshal to 
                                    int nSize = Marshal.SizeOf(typeof(AADOCSELECT_ITEM));
                                    // Unmanaged copy of the item struct for the copy-out call. It
                                    // is freed right after the call returns.
                                    IntPtr ptrOut = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(pDocs, ptrOut, false);

                                    StringBuilder sOutErrorMsg = new StringBuilder(1024);
                                    StringBuilder tempDocString = new StringBuilder(1024);
                                    // The buffer starts with the working directory. After the
                                    // call, its contents are recorded as the local path.
                                    tempDocString.Append(curProjStr);

                                    int nRC = aaApi_CopyOutDocuments(0, 1, ptrOut, sOutErrorMsg, tempDocString, 1024);
                                    Marshal.FreeHGlobal(ptrOut);
                                    ptrOut = IntPtr.Zero;

                                    // PWLocalFiles receives whatever the buffer holds after the
                                    // copy-out.
                                    MyGlobals.PWLocalFiles.Add(tempDocString.ToString());
                                }
                                else if (lfullname.Contains(@"Sheets\") & lfullname.Substring(lfullname.Length - 4).ToUpper() == ".DWG")
                                {
                                    //download the file
                                    pDocs = default(AADOC_ITEM);

                                    pDocs.lProjectId = plevels[0];
                                    pDocs.lDocumentId = lDocumentId;

                                    // Marshal to 
                                    int nSize = Marshal.SizeOf(typeof(AADOCSELECT_ITEM));
                                    IntPtr ptrOut = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(pDocs, ptrOut, false);


                                    StringBuilder sOutErrorMsg = new StringBuilder(1024);
                                    StringBuilder tempDocString = new StringBuilder(1024);
                                    tempDocString.Append(curProjStr);

                                    int nRC = aaApi_CopyOutDocuments(0, 1, ptrOut, sOutErrorMsg, tempDocString, 1024);
                                    Marshal.FreeHGlobal(ptrOut);
                                    ptrOut = IntPtr.Zero;


                                    MyGlobals.PWLocalFiles.Add(tempDocString.ToString());

                                }
                                else if (lfullname.Substring(lfullname.Length - 4).ToUpper() == ".XML")
                                {
                                    //download the file
                                    pDocs = default(AADOC_ITEM);

                                    pDocs.lProjectId = plevels[0];
                                    pDocs.lDocumentId = lDocumentId;

                                    // Marshal to 
                                    int nSize = Marshal.SizeOf(typeof(AADOCSELECT_ITEM));
                                    IntPtr ptrOut = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(pDocs, ptrOut, false);


                                    StringBuilder sOutErrorMsg = new StringBuilder(1024);
                                    StringBuilder tempDocString = new StringBuilder(1024);
                                    tempDocString.Append(curProjStr);

                                    int nRC = aaApi_CopyOutDocuments(0, 1, ptrOut, sOutErrorMsg, tempDocString, 1024);
                                    Marshal.FreeHGlobal(ptrOut);
                                    ptrOut = IntPtr.Zero;

                                    MyGlobals.PWLocalFiles.Add(tempDocString.ToString());

                                }
                                else
                                {
                                    // An empty entry keeps PWLocalFiles aligned with PWFiles and
                                    // PWProjDocIDs for files that are not downloaded.
                                    MyGlobals.PWLocalFiles.Add("");
                                }




                                // Each @"\" is one backslash. For example, server S and path
                                // Roadway\a.dgn give pw:\\S\Documents\Roadway\a.dgn.
                                MyGlobals.PWFiles.Add("pw:" + @"\" + @"\" + cServerName + @"\" + "Documents" + @"\" + lfullname);
                                // The key is the project ID and the document ID joined by a tilde,
                                // for example 42~7.
                                MyGlobals.PWProjDocIDs.Add(plevels[0].ToString() + '~' + lDocumentId.ToString());
                            }
                        }

                        // select all of the child projects
                        int nChildProjCount = aaApi_SelectChildProjects(plevels[0]);
                        if (nChildProjCount > 0)
                        {
                            for (int i = 0, loopTo3 = nChildProjCount - 1; i <= loopTo3; i++)
                                plevels.Add(aaApi_GetProjectNumericProperty(PROJECT_PROPERTY_ID, i));
                        }

                        // The head is removed only after its children are queued. When the queue
                        // runs empty, the do-while ends.
                        plevels.RemoveAt(0);
                    }
                }

                while (plevels.Count > 0);
            }

        }



        #endregion


    }

}
