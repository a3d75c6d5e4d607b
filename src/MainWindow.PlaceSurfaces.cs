/*
 * Copies the surfaces selected in dgridSurfaces into the "Surfaces" table on the "Surfaces" sheet
 * of the shared workbook MyGlobals.xlWorkBook, using Excel COM through dynamic late binding.
 * Selected items that are not Surface objects are dropped first, and then the table is found by
 * name. With optionSurfPlace checked, the table body is cleared and every selected row is written;
 * otherwise only entries whose file name is not yet in the table's first column are appended after
 * the last filled row. Either path may post a usage hit to Google Analytics, and afterwards
 * columns A to C are autofitted, the sheet is activated and its COM reference released.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.XPath;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Project_Indexer.Classes;
using Window = System.Windows.Window;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;
using System.Security.Principal;
using System.Security.Policy;

namespace Project_Indexer
{
    public partial class MainWindow : Window, System.Windows.Forms.IMessageFilter
    {
        private void btnPlaceSurf_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, the handler does nothing.
            if (dgridSurfaces.SelectedItems.Count > 0)
            {
                dynamic excelSheet;
                List<Surface> SelectedSurf;
                try
                {
                    // Cast throws if any selected item is not a Surface, and the catch then prunes
                    // such items from the selection.
                    SelectedSurf = dgridSurfaces.SelectedItems.Cast<Surface>().ToList();
                }
                catch
                {
                    for (int i = 0; i < dgridSurfaces.SelectedItems.Count; i++)
                    {
                        try
                        {
                            var s = (Surface) dgridSurfaces.SelectedItems[i];
                        }
                        catch
                        {
                            // Removing an item also deselects it in the grid, so later uses of
                            // SelectedItems.Count match SelectedSurf.Count.
                            dgridSurfaces.SelectedItems.RemoveAt(i);
                            // RemoveAt shifts the later items down one place, so the same index is
                            // checked again.
                            i--;
                        }

                    }
                    SelectedSurf = dgridSurfaces.SelectedItems.Cast<Surface>().ToList();
                }
                // Only the placeholder row was selected: the table is left as it is.
                if (SelectedSurf.Count == 0)
                {
                    return;
                }
    
                //Open search Project_Index file - excel sheet
                try
                {
                    // If the workbook has been closed, this COM access throws, the user gets a
                    // message and nothing is written.
                    excelSheet = MyGlobals.xlWorkBook.Sheets["Surfaces"];

                }
                catch
                {
                    System.Windows.MessageBox.Show("Project Index Excel file was closed! Can not place any data to excel file!");
                    return;
                }
                //Find the Surfaces table
                for (int tableIndex = 1; tableIndex <= excelSheet.ListObjects.Count; tableIndex++)
                {
                    // ListObjects is 1-based, so the loop runs from 1 to Count inclusive.
                    if (excelSheet.ListObjects[tableIndex].Name == "Surfaces")
                    {
                        dynamic surfTable = excelSheet.ListObjects[tableIndex];

                        if (optionSurfPlace.IsChecked == true)
                        {
                            // The post is started but not awaited, so the handler goes on without
                            // waiting for a response.
                            if (GA.GAMethods.sendAnalyticsCheck())
                            {
                                var content = GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT,
                                    MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "PlaceSurf");
                                MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", content).ConfigureAwait(false);
                            }
                            // A two-dimensional string array lets all rows be written to the range
                            // in one assignment.
                            string[,] surfaceArray = new string[dgridSurfaces.SelectedItems.Count, 3];
                            for (int i = 0; i <= dgridSurfaces.SelectedItems.Count - 1; i++)
                            {
                                surfaceArray[i, 0] = SelectedSurf[i].Surf_FileName;
                                surfaceArray[i, 1] = SelectedSurf[i].Surf_TypeValue;
                                surfaceArray[i, 2] = SelectedSurf[i].Surf_Desc;
                            }


                            //Clear table
                            if (surfTable.DataBodyRange != null)
                            {
                                // DataBodyRange is null when the table has no data rows, so Delete
                                // only runs when there is something to clear.
                                surfTable.DataBodyRange.Delete();
                            }


                            if (surfaceArray.GetLength(0) > 1)
                            {
                                // The new size is the header plus one row per entry. For example,
                                // 3 entries resize the table to 4 rows.
                                surfTable.Resize(surfTable.Range.Resize[surfaceArray.GetLength(0) + 1, 3]);
                            }
                            else
                            {
                                // A single entry gives 3 rows: the header, the written row and one
                                // empty row.
                                surfTable.Resize(surfTable.Range.Resize[surfaceArray.GetLength(0) + 2, 3]);
                            }
                            // The target runs from the first data cell to row n, column 3, which
                            // matches the array's shape.
                            excelSheet.Range[surfTable.DataBodyRange.Cells[1, 1], surfTable.DataBodyRange.Cells[surfaceArray.GetLength(0), 3]] = surfaceArray;
                            // The break ends the table search, so later tables are not examined.
                            break;
                        }

                        // Append mode, taken when optionSurfPlace is not checked.
                        bool analytics = GA.GAMethods.sendAnalyticsCheck();
                        if (analytics)
                        {
                            var content = GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT,
                                MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "AppendSurf");
                            MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", content).ConfigureAwait(false);
                        }

                        //Find if appending will duplicate rows
                        dynamic listRows = surfTable.ListRows;
                        int lastFilledRow = 0;
                        List<string> existingNames = new List<string>();
                        // Scan from the bottom for the last row whose first cell is filled.
                        // lastFilledRow is that row's index, or 0 when every row is empty, and new
                        // rows go right after it.
                        for (int i = listRows.Count; i >= 1; i--)
                        {
                            if (listRows[i].Range.Cells[1, 1].Value != null)
                            {
                                lastFilledRow = i;
                                break;
                            }
                        }


                        // Every filled first cell is collected, including rows that lie above
                        // empty gaps.
                        for (int i = 1; i <= listRows.Count; i++)
                        {
                            if (listRows[i].Range.Cells[1, 1].Value != null)
                            {
                                existingNames.Add(listRows[i].Range.Cells[1, 1].Value);
                            }
                        }

                        // lastNewIndex is the index of the last new entry written to surArray, so
                        // lastNewIndex + 1 is the number of new rows. Unused trailing rows of
                        // surArray stay null.
                        int lastNewIndex = -1;
                        string[,] surArray = new string[dgridSurfaces.SelectedItems.Count, 3];
                        for (int a = 0; a <= dgridSurfaces.SelectedItems.Count - 1; a++)
                        {
                            // The match is exact and case-sensitive. existingNames is not updated
                            // inside this loop, so two selected items with the same new name are
                            // both appended.
                            string dupl = existingNames.FirstOrDefault(o => o == SelectedSurf[a].Surf_FileName);
                            if (dupl == null)
                            {
                                lastNewIndex++;
                                surArray[lastNewIndex, 0] = SelectedSurf[a].Surf_FileName;
                                surArray[lastNewIndex, 1] = SelectedSurf[a].Surf_TypeValue;
                                surArray[lastNewIndex, 2] = SelectedSurf[a].Surf_Desc;
                            }
                        }

                        // When every selection already exists, the table is left unchanged, but
                        // the autofit below still runs.
                        if (lastNewIndex == -1)
                        {
                            break;
                        }

                        // The size is header + lastFilledRow existing rows + new rows. For example,
                        // with lastFilledRow = 4 and 2 new entries the table becomes 7 rows. The
                        // single-row case with an empty table gets one extra row, as in replace mode.
                        if (lastNewIndex + 1 > 1 || lastFilledRow > 0)
                        {
                            //Append to last used
                            surfTable.Resize(surfTable.Range.Resize[lastNewIndex + 1 + lastFilledRow + 1, 3]);
                        }
                        else
                        {
                            // For example, an empty table with one new entry gives 0 + 1 + 0 + 2 =
                            // 3 rows.
                            surfTable.Resize(surfTable.Range.Resize[lastNewIndex + 1 + lastFilledRow + 2, 3]);

                        }
                        // Only the first lastNewIndex + 1 rows of surArray fall inside the target
                        // range, so its null tail is not written.
                        excelSheet.Range[surfTable.DataBodyRange.Cells[lastFilledRow + 1, 1], surfTable.DataBodyRange.Cells[lastNewIndex + 1 + lastFilledRow, 3]] = surArray;
                        // Ends the table search after the append.
                        break;
                    }
                }

                // This runs whether or not a matching table was found.
                excelSheet.Columns["A:C"].AutoFit();
                excelSheet.Activate();
                // Only the sheet reference is released. The workbook in MyGlobals stays open for
                // later calls.
                Marshal.ReleaseComObject(excelSheet);
            }

        }
    }


}
