/*
 * Copies the alignments selected in the dgridAlignments grid into the table named "Alignments" on
 * the sheet of the same name in the workbook held in MyGlobals.xlWorkBook. The handler first drops
 * any selected item that is not an Alignment, then reaches Excel through dynamic COM calls.
 * Depending on optionAlignPlace, it either clears the table and writes the whole selection, or
 * appends only the alignments whose file name is not already in the table's first column. Each
 * write builds an eight-column string array and assigns it to a range in one step. Columns A to H
 * are then fitted and the sheet is activated.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Data;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Project_Indexer.Classes;
using DataTable = System.Data.DataTable;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using TextBox = System.Windows.Controls.TextBox;
using MessageBox = System.Windows.MessageBox;
using CheckBox = System.Windows.Controls.CheckBox;
using Button = System.Windows.Controls.Button;
using ProgressBar = System.Windows.Controls.ProgressBar;
using System;

namespace Project_Indexer
{
    public partial class MainWindow : IMessageFilter
    {

        #region btnPlaceAlign_Click
        /// <summary>
        /// Does nothing when no row is selected. The column order used in both arrays puts the file
        /// name first, so table column 1 is the one the append mode checks for duplicates.
        /// </summary>
        private void btnPlaceAlign_Click(object sender, RoutedEventArgs e)
        {
            if (dgridAlignments.SelectedItems.Count > 0)
            {
                List<Alignment> checkAlign;

                try
                {
                    // If every selected item is an Alignment, this cast succeeds and the cleanup
                    // loop is skipped. A single item of another type makes the whole cast throw.
                    checkAlign = dgridAlignments.SelectedItems.Cast<Alignment>().ToList();
                }
                catch
                {
                    //catch in case "new item" row is selected
                    for (int iSelect = 0; iSelect < dgridAlignments.SelectedItems.Count; iSelect++)
                    {
                        try
                        {
                            // The cast is only a test. An item that is not an Alignment throws
                            // here and is removed from the selection.
                            Alignment tmpAlign = (Alignment)dgridAlignments.SelectedItems[iSelect];
                        }
                        catch
                        {
                            dgridAlignments.SelectedItems.RemoveAt(iSelect);
                            // Removing shifts the later items down by one, so the index steps back
                            // to check the item that moved into this slot.
                            iSelect--;
                        }
                    }
                }

                // Built again after the cleanup, so it serves both paths. Its count equals
                // SelectedItems.Count, which the loops below use as their bound.
                List<Alignment> SelectedAlign = dgridAlignments.SelectedItems.Cast<Alignment>().ToList();
                // Only the placeholder row was selected: the table is left as it is.
                if (SelectedAlign.Count == 0)
                {
                    return;
                }

                dynamic worksheet;

                //get alignments worksheet
                try
                {
                    // Any failure here, whether the workbook is gone or has no sheet with that
                    // name, is reported as a closed file.
                    worksheet = MyGlobals.xlWorkBook.Sheets["Alignments"];
                }
                catch
                {
                    System.Windows.MessageBox.Show("Project Index Excel file was closed! Can not place any data to excel file!" );
                    return;
                }
                dynamic table;
                var tableIndex = 1;
                // Excel ListObjects are indexed from 1, so the loop runs from 1 to Count
                // inclusive. If no table has the name, nothing is written.
                while (tableIndex <= worksheet.ListObjects.Count)
                {

                    if (worksheet.ListObjects[tableIndex].Name == "Alignments")
                    {
                        //table found 

                        table = worksheet.ListObjects[tableIndex];

                        //check if user wants to clear and replace or append alignments
                        if (optionAlignPlace.IsChecked == true)
                        {
                            //send analytics data, if checked
                            if (GA.GAMethods.sendAnalyticsCheck())
                            {
                                var contentHTTP = GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "PlaceAlign");
                                // The request is started but not awaited, so placing continues
                                // without waiting for it or looking at its result.
                                MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", contentHTTP).ConfigureAwait(false);
                            }

                            //set up a new dataset to export
                            string[,] tmpAlign = new string[dgridAlignments.SelectedItems.Count, 8];

                            // Row iExp of the array holds selected alignment iExp, and its eight
                            // columns follow the table's columns A to H.
                            for (int iExp = 0; iExp <= dgridAlignments.SelectedItems.Count - 1; iExp++)
                            {
                                tmpAlign[iExp, 0] = SelectedAlign[iExp].Align_FileName;
                                tmpAlign[iExp, 1] = SelectedAlign[iExp].Align_Name;
                                tmpAlign[iExp, 2] = SelectedAlign[iExp].Align_HorType;
                                tmpAlign[iExp, 3] = SelectedAlign[iExp].Align_HorName;
                                tmpAlign[iExp, 4] = SelectedAlign[iExp].Align_VertExNameValue;
                                tmpAlign[iExp, 5] = SelectedAlign[iExp].Align_VertProNameValue;
                                tmpAlign[iExp, 6] = SelectedAlign[iExp].Align_ReportName;
                                tmpAlign[iExp, 7] = SelectedAlign[iExp].Align_Desc;
                            }

                            //Check data resides in table     
                            if (table.DataBodyRange != null)
                            {
                                // DataBodyRange is null when the table has no data rows, so the
                                // delete is only tried when rows exist.
                                table.DataBodyRange.Delete(); //delete existing items  
                            }

                            //Add new data
                            if (tmpAlign.GetLength(0) > 1)
                                table.Resize(table.Range.Resize[tmpAlign.GetLength(0) + 1, 8]);
                            else
                                table.Resize(table.Range.Resize[tmpAlign.GetLength(0) + 2, 8]);

                            // The resize counts the header row, so n alignments give n + 1 rows. A
                            // single alignment gets 3 rows: the header plus two data rows, with
                            // only the first filled. The array is then written into data rows 1 to
                            // n, columns 1 to 8, in one assignment.
                            worksheet.Range[table.DataBodyRange.Cells[1, 1], table.DataBodyRange.Cells[tmpAlign.GetLength(0), 8]] = tmpAlign;
                        }
                        else
                        {
                            //send analytics data, if checked
                            if (GA.GAMethods.sendAnalyticsCheck())
                            {
                                var contentHTTP = GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "AppendAlign");
                                MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", contentHTTP).ConfigureAwait(false);
                            }

                            //appending items

                            dynamic ListRows = table.ListRows;
                            int itemRow = 0;
                            List<string> align_file = new List<string>();
                            // Scans from the bottom for the last row whose first cell holds a
                            // value. itemRow becomes its 1-based index, or stays 0 if every row is
                            // empty. Empty rows above it are kept, and new rows go directly after
                            // it.
                            for (int iRow = ListRows.Count; iRow >= 1; iRow--)
                            {
                                if (ListRows[iRow].Range.Cells[1, 1].Value != null)
                                {
                                    itemRow = iRow;
                                    break;
                                }
                            }

                            //find duplicate rows in excel
                            for (var iExcel = 1; iExcel <= ListRows.Count; iExcel++)
                            {
                                // Every non-empty first-column value counts as an existing file
                                // name, including values in rows that are not contiguous with the
                                // rest.
                                if (ListRows[iExcel].Range.Cells[1, 1].Value != null)
                                    align_file.Add(ListRows[iExcel].Range.Cells[1, 1].Value);
                            }

                            //find duplicate rows in csv
                            int lastNewIndex = -1;
                            // The array is sized for every selected item. Only the first lastNewIndex +
                            // 1 rows get filled, and only those rows fit the target range.
                            string[,] addAlign = new string[dgridAlignments.SelectedItems.Count, 8];

                            for (int iExp = 0; iExp <= dgridAlignments.SelectedItems.Count - 1; iExp++)
                            {
                                // Matching is exact string equality on the file name, so a name
                                // that differs only in case counts as new.
                                var valFound = align_file.FirstOrDefault(o => o == SelectedAlign[iExp].Align_FileName);

                                // Only alignments whose file name is absent from the table are
                                // packed into addAlign, starting at row 0. When none are new, the
                                // break below leaves the table loop without writing.
                                if (valFound == null)
                                {
                                    // lastNewIndex is the index of the last filled row, so the number
                                    // of new rows is lastNewIndex + 1. Repeats inside the selection
                                    // itself are not filtered out.
                                    lastNewIndex++;
                                    addAlign[lastNewIndex, 0] = SelectedAlign[iExp].Align_FileName;
                                    addAlign[lastNewIndex, 1] = SelectedAlign[iExp].Align_Name;
                                    addAlign[lastNewIndex, 2] = SelectedAlign[iExp].Align_HorType;
                                    addAlign[lastNewIndex, 3] = SelectedAlign[iExp].Align_HorName;
                                    addAlign[lastNewIndex, 4] = SelectedAlign[iExp].Align_VertExNameValue;
                                    addAlign[lastNewIndex, 5] = SelectedAlign[iExp].Align_VertProNameValue;
                                    addAlign[lastNewIndex, 6] = SelectedAlign[iExp].Align_ReportName;
                                    addAlign[lastNewIndex, 7] = SelectedAlign[iExp].Align_Desc;
                                }
                            }

                            //stop if no new alignments to add
                            if (lastNewIndex == -1) break;

                            //Check data resides in table     
                            if (lastNewIndex + 1 > 1 || itemRow > 0)
                            {
                                // For example, with 3 filled rows and 2 new alignments (lastNewIndex
                                // 1), the table becomes 2 + 3 + 1 = 6 rows: the header plus 5 data
                                // rows.
                                table.Resize(table.Range.Resize[lastNewIndex + 1 + itemRow + 1, 8]);
                            }
                            else
                            {
                                // With one new alignment and an empty table, the size is 1 + 0 + 2
                                // = 3 rows: the header plus two data rows, the same as in the
                                // replace mode.
                                table.Resize(table.Range.Resize[lastNewIndex + 1 + itemRow + 2, 8]);
                            }
                            // Writes data rows itemRow + 1 to itemRow + lastNewIndex + 1, so with
                            // 3 filled rows and 2 new alignments, rows 4 and 5 are filled. Table
                            // rows beyond the new size fall out of the table after the resize.
                            worksheet.Range[table.DataBodyRange.Cells[itemRow + 1, 1], table.DataBodyRange.Cells[lastNewIndex + 1 + itemRow, 8]] = addAlign;
                            
                        }
                        // Stops the search once the named table has been handled. The break for no
                        // new alignments leaves the loop the same way, so the fitting and
                        // activation below still run.
                        break;
                    }
                    ++tableIndex;
                }
           
                // Runs whether or not a table was found or anything was written. The worksheet COM
                // object is then released after the sheet is activated.
                worksheet.Columns["A:H"].AutoFit();

                //Clean up
                worksheet.Activate();

                //final cleanup
                Marshal.ReleaseComObject(worksheet);
            }
        }
        #endregion
    }
}
