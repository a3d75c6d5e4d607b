using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Windows;
using System.Runtime.InteropServices;
using ODOTPWWrappers;
using System.Windows.Forms;
using System.Windows.Threading;
using FORM = System.Windows.Forms;
using excelConnector;

namespace Project_Indexer
{
    #region excel stuff
    public partial class Methods
    {
        //scans file, returns a list of file peths and types as strings
        public static List<string> getFilesForZIP(string excelPath)
        {
            //gets excel application and workbook
            dynamic xlApp = MyGlobals.xlApp;
            // Both objects come from shared globals, so the workbook must already be open before
            // this runs and excelPath is never read.
            dynamic xlWorkBook = MyGlobals.xlWorkBook;

            //makes excel visible
            xlApp.Visible = true;

            //declares return string list
            List<string> fileList = new List<string>();

            //checks the workbook can be scanned
            bool isValidIndex = checkExExcel(xlWorkBook);
            // When the check fails the method returns null rather than an empty list, so callers
            // must test for null before iterating.
            if (isValidIndex)
            {
                /// scans basemaps
                //open worksheet and get last used row
                dynamic ws1 = xlWorkBook.Sheets["CADD Basemaps"];
                // -4162 is the Excel xlUp direction, so End(-4162) from the bottom cell of the
                // column climbs to the last non-empty cell; with an empty column it stops at row 1
                // and the loop below never runs.
                int lastRow = ws1.Cells[ws1.Rows.Count, 1].End(-4162).Row;

                //loop rows
                for (int i = 3; i <= lastRow; i++)
                {
                    //checks if column A is empty
                    if (ws1.Range["A" + i.ToString()].Value + "" != "")
                        fileList.Add(ws1.Range["A" + i.ToString()].Value); //adds to list of strings
                }

                //release com object
                if (ws1 != null)
                    Marshal.ReleaseComObject(ws1);

                /// scans sheets
                //opens sheets tab
                ws1 = xlWorkBook.Sheets["CADD Sheets"];
                // The last row is taken from column B here because this sheet keeps its paths in
                // B; using column A could cut the scan short or run past the data.
                lastRow = ws1.Cells[ws1.Rows.Count, 2].End(-4162).Row;

                //loops rows
                for (int i = 3; i <= lastRow; i++)
                {
                    //checks column B is empty then adds string to list
                    if (ws1.Range["B" + i.ToString()].Value + "" != "")
                        fileList.Add(ws1.Range["B" + i.ToString()].Value);
                }

                //releases com objects
                if (ws1 != null)
                    Marshal.ReleaseComObject(ws1);

                /// scans alignments
                //opens alignments tab
                ws1 = xlWorkBook.Sheets["Alignments"];
                // Alignments data begins at row 4, while every other sheet here begins at row 3.
                lastRow = ws1.Cells[ws1.Rows.Count, 1].End(-4162).Row;

                //loops rows
                for (int i = 4; i <= lastRow; i++)
                {
                    //checks columns A and G are empty then adds strings to list
                    if (ws1.Range["A" + i.ToString()].Value + "" != "")
                        fileList.Add(ws1.Range["A" + i.ToString()].Value);
                    // Column G is read in the same row as column A, so one alignment row can add
                    // two paths, A first then G.
                    if (ws1.Range["G" + i.ToString()].Value + "" != "")
                        fileList.Add(ws1.Range["G" + i.ToString()].Value);
                }

                //releases com objects
                if (ws1 != null)
                    Marshal.ReleaseComObject(ws1);

                /// scans surfaces
                //opens surfaces tab
                ws1 = xlWorkBook.Sheets["Surfaces"];
                // Each sheet name must match the tab exactly; a missing tab makes the dynamic
                // Sheets lookup throw and no list is returned.
                lastRow = ws1.Cells[ws1.Rows.Count, 1].End(-4162).Row;

                //loops rows
                for (int i = 3; i <= lastRow; i++)
                {
                    //checks column A is empty then adds string to list
                    if (ws1.Range["A" + i.ToString()].Value + "" != "")
                        fileList.Add(ws1.Range["A" + i.ToString()].Value);
                }

                //releases com objects
                if (ws1 != null)
                    Marshal.ReleaseComObject(ws1);

                /// scans information files
                // open sheet
                ws1 = xlWorkBook.Sheets["Info Files"];
                lastRow = ws1.Cells[ws1.Rows.Count, 1].End(-4162).Row;

                // loops rows
                for (int i = 3; i <= lastRow; i++)
                {
                    //checks column A is empty then adds string to list
                    if (ws1.Range["A" + i.ToString()].Value + "" != "")
                        fileList.Add(ws1.Range["A" + i.ToString()].Value);
                }

                //releases com objects
                if (ws1 != null)
                    Marshal.ReleaseComObject(ws1);

                /// scans survey files
                //opens sheet
                ws1 = xlWorkBook.Sheets["Survey Files"];
                lastRow = ws1.Cells[ws1.Rows.Count, 1].End(-4162).Row;

                //loops rows
                for (int i = 3; i <= lastRow; i++)
                {
                    //checks column A is empty then adds string to list
                    if (ws1.Range["A" + i.ToString()].Value + "" != "")
                        fileList.Add(ws1.Range["A" + i.ToString()].Value);
                }

                //releases com objects
                if (ws1 != null)
                    Marshal.ReleaseComObject(ws1);

                /// scan 3D models
                //opens sheet
                ws1 = xlWorkBook.Sheets["3D Models"];
                // Paths are appended in sheet order with no duplicate removal, so a file listed on
                // two sheets appears twice.
                lastRow = ws1.Cells[ws1.Rows.Count, 1].End(-4162).Row;

                //loop rows
                for (int i = 3; i <= lastRow; i++)
                {
                    //checks column A is empty then adds string to list
                    if (ws1.Range["A" + i.ToString()].Value + "" != "")
                        fileList.Add(ws1.Range["A" + i.ToString()].Value);
                }

                //releases com objects
                if (ws1 != null)
                    Marshal.ReleaseComObject(ws1);

                //returns string list with file paths
                return fileList;
            }
            else
            {
                // Any worksheet COM objects are released above only on the success path, so
                // nothing is opened here.
                return null;
            }
        }
    }

    #endregion
}
