/*
 * Writes the sheets selected in the sheets grid into the table named "Sheets" on the "CADD Sheets"
 * worksheet of the Excel workbook held in MyGlobals. The click handler first trims the selection
 * down to Sheet objects. It then either replaces the whole table body with them or appends only
 * those whose file name and name pair is not yet in the table, depending on optionSHPlace. Each
 * mode posts a usage event to Google Analytics when sendAnalyticsCheck allows it. Rows go to Excel
 * as one string[n,4] block of number, file name, name and description.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using Project_Indexer.Classes;
using System.Net.Http;
using System.Threading.Tasks;

namespace Project_Indexer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private void btnPlaceSH_Click(object sender, RoutedEventArgs e)
        {
            if (dgridSheets.SelectedItems.Count > 0)
            {
                dynamic xlWorksheetCADD;
                List<Sheet> SelectedSH1;
                try { SelectedSH1 = dgridSheets.SelectedItems.Cast<Sheet>().ToList(); }
                catch
                {
                    // The cast fails when the selection holds a non-Sheet entry. Each such entry
                    // is deselected, and i steps back so the item that shifts into its slot is
                    // also checked.
                    for (int i = 0; i < dgridSheets.SelectedItems.Count; i++)
                    {
                        try { Sheet SelectedSH0 = (Sheet)dgridSheets.SelectedItems[i]; }
                        catch { dgridSheets.SelectedItems.RemoveAt(i); i--; }
                    }
                }
                List<Sheet> SelectedSH = dgridSheets.SelectedItems.Cast<Sheet>().ToList();
                // Only the placeholder row was selected: the table is left as it is.
                if (SelectedSH.Count == 0)
                {
                    return;
                }
                // The indexer throws when the workbook is gone or has no "CADD Sheets" sheet. The
                // message then ends the handler before anything is written.
                try { xlWorksheetCADD = MyGlobals.xlWorkBook.Sheets["CADD Sheets"]; } catch { System.Windows.MessageBox.Show("Project Index Excel file was closed! Can not place any data to excel file!"); return; }
                int tableIndex = 1;
                // ListObjects is 1-based; tableIndex ends past Count when no table is named "Sheets",
                // and then nothing is written.
                while (tableIndex <= xlWorksheetCADD.ListObjects.Count && xlWorksheetCADD.ListObjects[tableIndex].Name != "Sheets") { tableIndex++; }
                if (tableIndex <= xlWorksheetCADD.ListObjects.Count)
                {
                    if (optionSHPlace.IsChecked == true)
                    {
                        // The event name, "PlaceSH" here and "AppendSH" below, tells the two modes
                        // apart. PostAsync is not awaited, so the handler carries on without
                        // waiting for the response.
                        bool sendAnalytics = GA.GAMethods.sendAnalyticsCheck();
                        if (sendAnalytics)
                        {
                            HttpContent values = GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "PlaceSH");
                            MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", values).ConfigureAwait(false);
                        }

                        // After the cleanup above, SelectedItems.Count equals SelectedSH.Count, so
                        // each row of the array maps to one selected sheet.
                        string[,] appendSheetVal = new string[dgridSheets.SelectedItems.Count, 4];
                        for (int i = 0; i <= dgridSheets.SelectedItems.Count-1; i++)
                        {
                            appendSheetVal[i, 0] = SelectedSH[i].SH_Number;
                            appendSheetVal[i, 1] = SelectedSH[i].SH_FileName;
                            appendSheetVal[i, 2] = SelectedSH[i].SH_Name;
                            appendSheetVal[i, 3] = SelectedSH[i].SH_Desc;
                        }

                        // DataBodyRange is null for a table with no body rows. Deleting the
                        // existing body is what makes this mode replace rather than add.
                        if (xlWorksheetCADD.ListObjects[tableIndex].DataBodyRange != null) { xlWorksheetCADD.ListObjects[tableIndex].DataBodyRange.Delete(); }

                        // Range includes the header row. For example, three sheets resize the
                        // table to 4 rows (header plus 3), while one sheet resizes it to 3 rows,
                        // leaving one spare body row under the written one.
                        if (appendSheetVal.GetLength(0) > 1)
                        {
                            xlWorksheetCADD.ListObjects[tableIndex].Resize(xlWorksheetCADD.ListObjects[tableIndex].Range.Resize[appendSheetVal.GetLength(0) + 1, 4]);
                        }
                        else
                        {
                            xlWorksheetCADD.ListObjects[tableIndex].Resize(xlWorksheetCADD.ListObjects[tableIndex].Range.Resize[appendSheetVal.GetLength(0) + 2, 4]);
                        }

                        // The target spans body rows 1 to n and columns 1 to 4, matching the
                        // array's shape exactly.
                        xlWorksheetCADD.Range[xlWorksheetCADD.ListObjects[tableIndex].DataBodyRange.Cells[1, 1], xlWorksheetCADD.ListObjects[tableIndex].DataBodyRange.Cells[appendSheetVal.GetLength(0), 4]] = appendSheetVal;
                        
                    }

                    else
                    {
                        bool sendAnalytics = GA.GAMethods.sendAnalyticsCheck();
                        if (sendAnalytics)
                        {
                            HttpContent values = GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "AppendSH");
                            MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", values).ConfigureAwait(false);
                        }

                        dynamic Rows = xlWorksheetCADD.ListObjects[tableIndex].ListRows;
                        int foundRow = 0;
                        List<string> xlAdded = new List<string>();
                        // Scans upward for the last row whose column 2 (file name) holds a value.
                        // foundRow stays 0 when the table has no filled row.
                        for (int i = Rows.Count; i >= 1; i--)
                        {
                            if (Rows[i].Range.Cells[1, 2].Value != null)
                            {
                                foundRow = i;
                                break;
                            }
                        }
                        for (int i = 1; i <= Rows.Count; i++)
                        {
                            if (Rows[i].Range.Cells[1, 2].Value != null)
                            {
                                // The key is column 2 joined with column 3, the same file name
                                // plus name concatenation used for the selection lookup below.
                                xlAdded.Add(Rows[i].Range.Cells[1, 2].Value + Rows[i].Range.Cells[1, 3].Value);
                            }
                        }
                        
                        // lastNewIndex counts up from -1, so lastNewIndex + 1 is the number of
                        // sheets not yet in the table. New sheets are packed into the array's
                        // first rows.
                        int lastNewIndex = -1;
                        
                        string[,] appendSheetVal = new string[dgridSheets.SelectedItems.Count, 4];
                        for (int i = 0; i <= dgridSheets.SelectedItems.Count - 1; i++)
                        {
                            string Finding = xlAdded.FirstOrDefault(o => o == SelectedSH[i].SH_FileName + SelectedSH[i].SH_Name);
                            if (Finding == null)
                            {
                                lastNewIndex++;
                                appendSheetVal[lastNewIndex, 0] = SelectedSH[i].SH_Number;
                                appendSheetVal[lastNewIndex, 1] = SelectedSH[i].SH_FileName;
                                appendSheetVal[lastNewIndex, 2] = SelectedSH[i].SH_Name;
                                appendSheetVal[lastNewIndex, 3] = SelectedSH[i].SH_Desc;
                            }
                        }
                        if (lastNewIndex != -1)
                        {
                            // Example: foundRow 5 and two new sheets (lastNewIndex 1) give 1 + 1 +
                            // 5 + 1 = 8 rows, which is the header plus 7 body rows. The other
                            // branch runs only for one new sheet into an empty table, giving 3
                            // rows.
                            if (lastNewIndex + 1 > 1 || foundRow > 0)
                            {
                                xlWorksheetCADD.ListObjects[tableIndex].Resize(xlWorksheetCADD.ListObjects[tableIndex].Range.Resize[lastNewIndex + 1 + foundRow + 1, 4]);
                            }
                            else
                            {
                                xlWorksheetCADD.ListObjects[tableIndex].Resize(xlWorksheetCADD.ListObjects[tableIndex].Range.Resize[lastNewIndex + 1 + foundRow + 2, 4]);
                            }

                            // Writes just below the last filled row; the array is sized to the
                            // whole selection, so the target is limited to the lastNewIndex + 1 rows
                            // actually filled.
                            xlWorksheetCADD.Range[xlWorksheetCADD.ListObjects[tableIndex].DataBodyRange.Cells[foundRow + 1, 1], xlWorksheetCADD.ListObjects[tableIndex].DataBodyRange.Cells[lastNewIndex + 1 + foundRow, 4]] = appendSheetVal;
                        }
                    }
                }
                // This runs whenever the worksheet was found, even if no "Sheets" table exists.
                // The sheet is brought to the front in that case too.
                xlWorksheetCADD.Columns["A:D"].AutoFit();
                xlWorksheetCADD.Activate();
                // Releases the runtime wrapper for the worksheet, so xlWorksheetCADD must not be
                // used after this line.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(xlWorksheetCADD);
            }
        }
    }
}
