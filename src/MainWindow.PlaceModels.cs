/*
 * Writes the model rows selected in the grid into the "Model3DFiles" table on the "3D Models"
 * sheet of the shared workbook held in MyGlobals, using late-bound Excel COM calls. The click
 * handler first drops grid selections that are not Model objects, then finds the sheet and the
 * table. With the place option checked, it replaces the table body; otherwise it appends only the
 * file names not already in column A. Either path may post a usage event. Afterwards the sheet's
 * first two columns are autofitted, the sheet is activated and its COM reference is released.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using Project_Indexer.Classes;
using System.Data;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Linq;
using System.Net.Http;
using ICSharpCode.SharpZipLib.Zip;
using Win32 = Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using GA;
using System.Net.NetworkInformation;
using System.Windows.Controls.Primitives;

namespace Project_Indexer
{
    public partial class MainWindow : Window, System.Windows.Forms.IMessageFilter
    {

        #region ModelPlacement
        private void btnPlaceModel_Click(object sender, RoutedEventArgs e)
        {
            // With an empty selection nothing happens and no message is shown.
            if (dgridModels.SelectedItems.Count > 0)
            {
                List<Model> SelectedModel;
                // The cast throws if any selected item is not a Model, such as the grid's new-item
                // placeholder row.
                try
                {
                    SelectedModel = dgridModels.SelectedItems.Cast<Model>().ToList();
                }
                catch
                {
                    for (int i = 0; i < dgridModels.SelectedItems.Count; i++)
                    {
                        try
                        {
                            Model mm = (Model)dgridModels.SelectedItems[i];
                        }
                        catch
                        {
                            // Removing an item shifts the later ones down by one index, so i is
                            // stepped back to recheck the same position.
                            dgridModels.SelectedItems.RemoveAt(i);
                            i--;
                        }
                    }
                }
                // After the cleanup every remaining selection is a Model, so this count equals
                // SelectedItems.Count, which sizes the arrays below.
                SelectedModel = dgridModels.SelectedItems.Cast<Model>().ToList();
                // Only the placeholder row was selected: the table is left as it is.
                if (SelectedModel.Count == 0)
                {
                    return;
                }
                dynamic xlWorkSheet3d;
                try
                {
                    // A missing sheet or a closed workbook makes this indexing throw, and both are
                    // reported as a closed file.
                    xlWorkSheet3d = MyGlobals.xlWorkBook.Sheets["3D Models"];
                }
                catch
                {
                    MessageBox.Show("Project Index Excel file was closed! Can not place any data to excel file!");
                    return;
                }

                dynamic table = null;
                int tableIndex = 1;

                // ListObjects is 1-based. If no table has this name, table stays null and nothing
                // is written, but the autofit and activation at the end still run.
                while (tableIndex <= xlWorkSheet3d.ListObjects.Count)
                {
                    if (xlWorkSheet3d.ListObjects[tableIndex].Name == "Model3DFiles")
                    {
                        table = xlWorkSheet3d.ListObjects[tableIndex];
                        break;
                    }
                    tableIndex = tableIndex + 1;
                }

                if (table != null)
                {
                    if (optionModelPlace.IsChecked == true)
                    {
                        var isAnalyticsEnabled = GAMethods.sendAnalyticsCheck();
                        if (isAnalyticsEnabled)
                        {
                            var analytics = GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "PlaceModel");
                            // The returned task is not awaited, so the click goes on without
                            // waiting for the request.
                            MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", analytics).ConfigureAwait(false);
                        }

                        string[,] files = new string[dgridModels.SelectedItems.Count, 2];
                        for (int i = 0; i <= dgridModels.SelectedItems.Count - 1; i++)
                        {
                            files[i, 0] = SelectedModel[i].Model_FileName;
                            files[i, 1] = SelectedModel[i].Model_Desc;
                        }

                        // DataBodyRange is null when the table has no data rows, so Delete is
                        // called only when a body exists.
                        if (table.DataBodyRange != null)
                        {
                            table.DataBodyRange.Delete();
                        }
                        // The Resize row count includes the header. For example, 3 files give 4
                        // rows (header plus 3). A single file gives 3 rows (header plus 2 body
                        // rows), and only the first of those is filled below.
                        if (files.GetLength(0) > 1)
                        {
                            table.Resize(table.Range.Resize[files.GetLength(0) + 1, 2]);
                        }
                        else
                        {
                            table.Resize(table.Range.Resize[files.GetLength(0) + 2, 2]);
                        }

                        // The N by 2 array is written in one assignment into body rows 1 to N,
                        // with the file name in column A and the description in column B.
                        xlWorkSheet3d.Range[table.DataBodyRange.Cells[1, 1], table.DataBodyRange.Cells[files.GetLength(0), 2]] = files;
                    }
                    else
                    {
                        var isAnalyticsEnabled = GAMethods.sendAnalyticsCheck();
                        if (isAnalyticsEnabled)
                        {
                            var analytics = GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "AppendModel");
                            MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", analytics).ConfigureAwait(false);
                        }
                        dynamic listRows = table.ListRows;
                        int lastFilledRow = 0;
                        List<string> filesFound = new List<string>();
                        // Scanning upward finds the last data row with a value in column A. Empty
                        // rows above it still count, so this is a position, not a number of
                        // entries; it stays 0 for an empty table.
                        for (int i = listRows.Count; i >= 1; i--)
                        {
                            if (listRows[i].Range.Cells[1, 1].Value != null)
                            {
                                lastFilledRow = i;

                                break;
                            }
                        }

                        // Collects every non-empty column A value. The match below is exact string
                        // equality against these existing entries only.
                        for (int i = 1; i <= listRows.Count; i++)
                        {
                            if (listRows[i].Range.Cells[1, 1].Value != null)
                            {
                                filesFound.Add(listRows[i].Range.Cells[1, 1].Value);
                            }
                        }

                        // newModelIndex ends as the number of new models minus one. newFiles is
                        // sized for the whole selection, and its unused rows stay null.
                        int newModelIndex = -1;
                        string[,] newFiles = new string[dgridModels.SelectedItems.Count, 2];
                        for (int i = 0; i <= dgridModels.SelectedItems.Count - 1; i++)
                        {
                            string findFile = filesFound.FirstOrDefault(o => o == SelectedModel[i].Model_FileName);
                            if (findFile == null)
                            {
                                newModelIndex = newModelIndex + 1;
                                newFiles[newModelIndex, 0] = SelectedModel[i].Model_FileName;
                                newFiles[newModelIndex, 1] = SelectedModel[i].Model_Desc;
                            }
                        }

                        if (newModelIndex != -1) //no models to add otherwise.
                        {
                            // For example, lastFilledRow 3 with two new models gives 2 + 3 + 1 = 6
                            // rows (header plus 5 body rows). An empty table with one new model
                            // gives 1 + 0 + 2 = 3 rows. Rows past the target drop out of the
                            // table.
                            if (newModelIndex + 1 > 1 || lastFilledRow > 0)
                            {
                                table.Resize(table.Range.Resize[newModelIndex + 1 + lastFilledRow + 1, 2]);
                            }
                            else
                            {
                                table.Resize(table.Range.Resize[newModelIndex + 1 + lastFilledRow + 2, 2]);
                            }
                            // Writing begins just below the last filled row. A 2-row target takes
                            // only the first 2 rows of newFiles.
                            xlWorkSheet3d.Range[table.DataBodyRange.Cells[lastFilledRow + 1, 1], table.DataBodyRange.Cells[newModelIndex + 1 + lastFilledRow, 2]] = newFiles;
                        }
                    }
                }

                xlWorkSheet3d.Columns["A:B"].AutoFit();
                xlWorkSheet3d.Activate();

                // Releases only this handler's reference to the sheet; the workbook in MyGlobals
                // is not released here.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(xlWorkSheet3d);
            }
        }
        #endregion

    }
}
