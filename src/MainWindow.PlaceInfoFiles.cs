/*
 * Copies the info-file rows selected in the grid into the "InfoFiles" table on the "Info Files"
 * worksheet of the open workbook, using late-bound Excel COM calls. The click handler first
 * removes grid selections that are not Info items. It then finds the table by name and either
 * replaces its body with the selection or appends only the names the table does not already hold.
 * Either mode may post an analytics event before writing. At the end the worksheet's columns are
 * autofitted, the sheet is activated and its COM reference is released.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Threading.Tasks;
using System.Xml.Serialization;
using GA;
using Newtonsoft.Json.Linq;
using excelConnector;
using System.Net.Http;
using MessageBox = System.Windows.MessageBox;
using Task = System.Threading.Tasks.Task;
using System.Windows.Forms;
using DataTable = System.Data.DataTable;
using Project_Indexer.Classes;
using ComboBox = System.Windows.Controls.ComboBox;
using ListBox = System.Windows.Controls.ListBox;
using System.Windows.Interop;
using Binding = System.Windows.Data.Binding;

namespace Project_Indexer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, System.Windows.Forms.IMessageFilter
    {
        private void btnPlaceInfo_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected the handler does nothing at all, not even activating the
            // sheet.
            if (dgridInfo.SelectedItems.Count > 0)
            {
                dynamic wsIndex;

                // ToList forces the whole cast to run here, so any selected item that is not an
                // Info throws and triggers the cleanup below.
                try
                {
                    dgridInfo.SelectedItems.Cast<Info>().ToList();
                }
                catch
                {
                    for (int x = 0; x < dgridInfo.SelectedItems.Count; x++)
                    {
                        try
                        {
                            Info infoEach = (Info)dgridInfo.SelectedItems[x];
                        }
                        catch
                        {
                            // RemoveAt shifts later items down one place, so x is stepped back to
                            // examine the item that moved into slot x.
                            dgridInfo.SelectedItems.RemoveAt(x);
                            x--;
                        }
                    }
                }

                List<Info> SelectedInfo = dgridInfo.SelectedItems.Cast<Info>().ToList();
                // Only the placeholder row was selected: the table is left as it is.
                if (SelectedInfo.Count == 0)
                {
                    return;
                }
                try
                {
                    // Any failure to reach the sheet, such as a closed workbook, ends the handler
                    // after a message, with nothing written.
                    wsIndex = MyGlobals.xlWorkBook.Sheets["Info Files"];
                }
                catch
                {
                    System.Windows.MessageBox.Show("Project Index Excel file was closed! Can not place any data to excel file!");
                    return;
                }
                // Excel ListObjects are indexed from 1. The loop stops at the first table named
                // InfoFiles. If no table has that name, nothing is written, but the sheet is still
                // autofitted and activated.
                int i = 1;
                while (i <= wsIndex.ListObjects.Count)
                {
                    if (wsIndex.ListObjects[i].Name == "InfoFiles")
                    {
                        dynamic lo = wsIndex.ListObjects[i];
                        int lastFilledRow;
                        // Checked replaces the table body with the selection; unchecked appends to
                        // it.
                        if (optionInfoPlace.IsChecked == true)
                        {
                            if (GAMethods.sendAnalyticsCheck())
                            {
                                HttpContent contentAnalytics = GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "PlaceInfo");
                                // The post is started and not awaited, so the handler goes on
                                // writing without waiting for it, and its result is never checked.
                                MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", contentAnalytics).ConfigureAwait(false);
                            }

                            // After the cleanup above, the selection count equals
                            // SelectedInfo.Count, so every row of the array is filled.
                            string[,] sArray = new string[dgridInfo.SelectedItems.Count, 2];
                            for (int x = 0; x <= dgridInfo.SelectedItems.Count - 1; x++)
                            {
                                sArray[x, 0] = SelectedInfo[x].Info_FileName;
                                sArray[x, 1] = SelectedInfo[x].Info_Desc;
                            }
                            if (lo.DataBodyRange != null)
                            {
                                lo.DataBodyRange.Delete();
                            }
                            // The new size includes the header row, so three items give a four-row
                            // table. A single item instead gets a header plus two body rows, of
                            // which only the first is written.
                            if (sArray.GetLength(0) > 1)
                            {
                                lo.Resize(lo.Range.Resize[sArray.GetLength(0) + 1, 2]);
                            }
                            else
                            {
                                lo.Resize(lo.Range.Resize[sArray.GetLength(0) + 2, 2]);
                            }
                            wsIndex.Range[lo.DataBodyRange.Cells[1, 1], lo.DataBodyRange.Cells[sArray.GetLength(0), 2]] = sArray;
                        }
                        else
                        {
                            if (GAMethods.sendAnalyticsCheck())
                            {
                                HttpContent contentAnalytics = GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "AppendInfo");
                                MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", contentAnalytics).ConfigureAwait(false);
                            }

                            dynamic listRows = lo.ListRows;
                            lastFilledRow = 0;
                            List<string> skipNames = new List<string>();
                            // Scans upward for the last row whose first cell is filled, so
                            // appended rows go straight after the last real entry rather than
                            // after trailing blank rows. If every row is blank, lastFilledRow stays 0
                            // and writing starts at body row 1.
                            for (int k = listRows.Count; k >= 1; k--)
                            {
                                if (listRows[k].Range.Cells[1, 1].Value != null)
                                {
                                    lastFilledRow = k;
                                    break;
                                }
                            }
                            // Every filled first cell is collected, not only those up to
                            // lastFilledRow, so a name anywhere in the table blocks the same name
                            // from being added.
                            for (int j = 1; j <= listRows.Count; j++)
                            {
                                if (listRows[j].Range.Cells[1, 1].Value != null)
                                {
                                    skipNames.Add(listRows[j].Range.Cells[1, 1].Value);
                                }
                            }
                            int lastNewIndex = -1;
                            string[,] sArray = new string[dgridInfo.SelectedItems.Count, 2];
                            for (int x = 0; x <= dgridInfo.SelectedItems.Count - 1; x++)
                            {
                                // skipNames holds only names read from the table, so it is not
                                // updated as new names are placed into sArray.
                                string found = skipNames.FirstOrDefault(o => o == SelectedInfo[x].Info_FileName);
                                if (found == null)
                                {
                                    // lastNewIndex is the count of new rows minus one. New names
                                    // are packed at the top of sArray, leaving the rows for
                                    // skipped names empty at the bottom.
                                    lastNewIndex = lastNewIndex + 1;
                                    sArray[lastNewIndex, 0] = SelectedInfo[x].Info_FileName;
                                    sArray[lastNewIndex, 1] = SelectedInfo[x].Info_Desc;
                                }
                            }

                            // With nothing new to add, break leaves the table search loop and
                            // skips the resize and write, while the autofit and activation below
                            // still run.
                            if (lastNewIndex == -1)
                            {
                                break;
                            }
                            if (lastNewIndex + 1 > 1 || lastFilledRow > 0)
                            {
                                // The new size is header + existing rows + new rows. For lastFilledRow =
                                // 4 and 2 new names, the table becomes 7 rows.
                                lo.Resize(lo.Range.Resize[lastNewIndex + 1 + lastFilledRow + 1, 2]);
                            }
                            else
                            {
                                // This branch handles one new name going into a table with no
                                // filled rows. That table is sized as a header plus two body rows,
                                // the same as for a single item in replace mode.
                                lo.Resize(lo.Range.Resize[lastNewIndex + 1 + lastFilledRow + 2, 2]);
                            }
                            // Writing the whole string array in one range assignment is a single
                            // COM call instead of one per cell. Only the first lastNewIndex + 1 rows
                            // of sArray are filled, and the target range is exactly that many rows
                            // long, so the unused tail of the array is never written.
                            wsIndex.Range[lo.DataBodyRange.Cells[lastFilledRow + 1, 1], lo.DataBodyRange.Cells[lastNewIndex + 1 + lastFilledRow, 2]] = sArray;
                        }
                        break;
                    }
                    i = i + 1;
                }
                // Runs whichever way the search ended, so the sheet is shown even when nothing
                // changed.
                wsIndex.Columns["A:B"].AutoFit();
                wsIndex.Activate();
                // Releases the handler's reference to the worksheet COM object once all calls on
                // it are done, so wsIndex must not be used after this.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(wsIndex);
            }
        }
    }
}
