/*
 * Copies the basemaps selected in the WPF grid into the table named Basemaps on the workbook's
 * CADD Basemaps sheet, through Excel COM calls made on dynamic objects. The click handler first
 * drops any selected grid rows that are not basemaps, then finds the sheet and walks its tables to
 * find Basemaps. An option button picks between two modes: replace the table body with the
 * selection, or append only the file names the table does not already hold. Each mode posts a
 * usage hit to Google Analytics when analytics is enabled. The workbook is shared through
 * MyGlobals.xlWorkBook, so it must be open before the button is used.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Data;
using ODOTPWWrappers;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GA;

namespace Project_Indexer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, System.Windows.Forms.IMessageFilter
    {
        #region BasemapPlacement
        /// <summary>
        /// Writes the selected basemaps into the sheet's table as file name and description rows,
        /// then autofits columns A and B and brings the sheet to the front.
        /// </summary>
        private void btnPlaceBM_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, the click does nothing.
            if (dgridBasemaps.SelectedItems.Count > 0)
            {

                dynamic sheetCurr;
                List<Classes.Basemap> SelectedBMs;
                try
                {
               

                    SelectedBMs = dgridBasemaps.SelectedItems.Cast<Classes.Basemap>().ToList();
                }
                catch
                {
                    // Walks the selection by index and removes any item that is not a Basemap.
                    // Removing an item shifts the later items down, so i is stepped back to test
                    // the same index again.
                    for (int i = 0; i < dgridBasemaps.SelectedItems.Count; i++)
                    {
                        try
                        {
                            Classes.Basemap bmTest = (Classes.Basemap)dgridBasemaps.SelectedItems[i];
                        }
                        catch
                        {
                            dgridBasemaps.SelectedItems.RemoveAt(i);
                            i--;
                        }
                    }
                }
                // Every item left after the cleanup passed the cast, so this cast succeeds.
                List<Classes.Basemap> SelectedBM = dgridBasemaps.SelectedItems.Cast<Classes.Basemap>().ToList();
                // Only the placeholder row was selected: the table is left as it is.
                if (SelectedBM.Count == 0)
                {
                    return;
                }

                try
                {
                    // Looking up the sheet fails when the workbook is no longer reachable or has
                    // no such sheet. The click then ends with a message.
                    sheetCurr = MyGlobals.xlWorkBook.Sheets["CADD Basemaps"];
                }
                catch
                {
                    System.Windows.MessageBox.Show("Project Index Excel file was closed! Can not place any data to excel file!");
                    return;
                }

                
                int tableIndex = 1;
                dynamic loTable;
                // ListObjects is 1-based, so tableIndex runs from 1 to Count. Only the table named
                // Basemaps is changed, and both modes break out of the loop once they have handled
                // it.
                while (tableIndex <= sheetCurr.ListObjects.Count)
                {
                    if (sheetCurr.ListObjects[tableIndex].Name == "Basemaps")
                    {
                        loTable = sheetCurr.ListObjects[tableIndex];
                        // When checked, the table body is replaced by the selection; otherwise the
                        // selection is appended.
                        if (optionBMPlace.IsChecked == true)
                        {
                            bool analyticsEnabled = GA.GAMethods.sendAnalyticsCheck();
                            if (analyticsEnabled)
                            {
                                HttpContent formattedValuesTest = GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "PlaceBM");
                                // The post is not awaited, so the click goes on without waiting
                                // for a response.
                                MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", formattedValuesTest).ConfigureAwait(false);
                            }
                            // Each row holds the file name, then the description, to match the
                            // table's two columns.
                            string[,] basemapList = new string[dgridBasemaps.SelectedItems.Count, 2];
                            for (int j = 0; j <= dgridBasemaps.SelectedItems.Count - 1; j++)
                            {
                                basemapList[j, 0] = SelectedBM[j].BM_FileName;
                                basemapList[j, 1] = SelectedBM[j].BM_Desc;
                                
                            }
                            if (loTable.DataBodyRange != null)
                            {
                                loTable.DataBodyRange.Delete();
                            }
                            // The size counts the header row, so 3 basemaps give 4 rows. A single
                            // basemap gives 3 rows: the header, the basemap and one empty row.
                            if (basemapList.GetLength(0) > 1)
                            {
                                loTable.Resize(loTable.Range.Resize[basemapList.GetLength(0) + 1, 2]);
                            }
                            else
                            {
                                loTable.Resize(loTable.Range.Resize[basemapList.GetLength(0) + 2, 2]);
                            }
                            sheetCurr.Range[loTable.DataBodyRange.Cells[1, 1], loTable.DataBodyRange.Cells[basemapList.GetLength(0), 2]] = basemapList;
                            break;


                        }

                        bool analyticsEnabled2 = GA.GAMethods.sendAnalyticsCheck();
                        if (analyticsEnabled2)
                        {
                            HttpContent formattedValuesTest2 = GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "AppendBM");
                            MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", formattedValuesTest2).ConfigureAwait(false);
                        }
                        var bmValues = loTable.ListRows;
                        int lastFilledRow = 0;
                        //a list is created to store basemap names
                        List<string> listBMNames = new List<string>();
                        //countdown from total count of rows in the loTable to find the last filled row
                        for (int countDownList = bmValues.Count; countDownList >= 1; countDownList--)
                        {

                            // Scans from the bottom for the last row whose first cell has a value.
                            // The result stays 0 when every row is empty.
                            if (bmValues[countDownList].Range.Cells[1, 1].Value != null)
                            {
                                lastFilledRow = countDownList;
                                break;
                            }
                        }
                        // Names are taken from every filled first cell, including cells that lie
                        // above empty gaps.
                        for (int k = 1; k <= bmValues.Count; k++)
                        {
                            if (bmValues[k].Range.Cells[1, 1].Value != null)
                            {
                                listBMNames.Add(bmValues[k].Range.Cells[1, 1].Value);
                            }
                            
                        }

                        // Holds the last filled index of newBasemapList, so -1 means nothing new
                        // was found and lastNewIndex + 1 is the number of new rows.
                        int lastNewIndex = -1;

                        string[,] newBasemapList = new string[dgridBasemaps.SelectedItems.Count, 2];

                        for (int x = 0; x <= dgridBasemaps.SelectedItems.Count - 1; x++)
                        {
                            // Matches on exact string equality of the file name. The result is
                            // null when the name is not already in the table.
                            string FoundString = listBMNames.FirstOrDefault(o => o == SelectedBM[x].BM_FileName);
                            if (FoundString == null)
                            {
                                lastNewIndex = lastNewIndex + 1;
                                newBasemapList[lastNewIndex, 0] = SelectedBM[x].BM_FileName;
                                newBasemapList[lastNewIndex, 1] = SelectedBM[x].BM_Desc;
                            }
                        }

                        // Every selected basemap is already listed, so the table is left
                        // unchanged.
                        if (lastNewIndex == -1)
                        {

                            break;
                        }
                        // The size counts the header plus the filled and new rows. With 2 filled
                        // rows and 3 new ones, the table becomes 3 + 2 + 1 = 6 rows, and any empty
                        // rows below row 2 fall outside it. With one new row and an empty table,
                        // it becomes 1 + 0 + 2 = 3 rows, as in the replace mode.
                        if (lastNewIndex + 1 > 1 || lastFilledRow > 0)
                        {
                            loTable.Resize(loTable.Range.Resize[lastNewIndex + 1 + lastFilledRow + 1, 2]);
                        }
                        else
                        {
                            loTable.Resize(loTable.Range.Resize[lastNewIndex + 1 + lastFilledRow + 2, 2]);
                        }
                        

                        // Writes starting at the first row after the last filled one; the array is
                        // larger than the target, so only its first lastNewIndex + 1 rows land.
                        sheetCurr.Range[loTable.DataBodyRange.Cells[lastFilledRow + 1, 1], loTable.DataBodyRange.Cells[lastNewIndex + 1 + lastFilledRow, 2]] = newBasemapList;
                        break;
                    }
                    tableIndex = tableIndex + 1;
                }

                // This runs even when no Basemaps table exists, because the loop then simply ends.
                sheetCurr.Columns["A:B"].AutoFit();

                sheetCurr.Activate();

                System.Runtime.InteropServices.Marshal.ReleaseComObject(sheetCurr);
                
            }
        }
        #endregion
    }
}
