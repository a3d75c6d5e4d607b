using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Project_Indexer
{
    public partial class MainWindow : System.Windows.Window, System.Windows.Forms.IMessageFilter, System.Windows.Markup.IComponentConnector
    {
        private void btnPlaceSurvey_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (dgridSurvey.SelectedItems.Count > 0)
            {
                // check if project index Excel is thelre - when placing back values to Excel
                dynamic worksheet, table;
                // Clean Invalid items from Selected Items
                List<Project_Indexer.Classes.Survey> scanSurvey;
                try
                {
                    // The cast fails if any selected row is not a Survey, such as the grid's
                    // placeholder row, so the cleanup below runs.
                    scanSurvey = dgridSurvey.SelectedItems.Cast<Project_Indexer.Classes.Survey>().ToList();
                }
                catch
                {
                    // Find Bad Item
                    for (int s = 0; s < dgridSurvey.SelectedItems.Count; s++)
                    {
                        try
                        {
                            Object test2 = (Project_Indexer.Classes.Survey)dgridSurvey.SelectedItems[s];
                        }
                        catch
                        {
                            // Removing the bad item shifts the later items down one place, so the
                            // index is stepped back to check the item that now sits at the same
                            // position.
                            dgridSurvey.SelectedItems.RemoveAt(s);
                            // Without this, the item right after a removed one would never be
                            // checked.
                            s = s - 1;
                        }
                    }
                }

                // Cast to List
                List<Project_Indexer.Classes.Survey> SelectedSurvey = dgridSurvey.SelectedItems.Cast<Project_Indexer.Classes.Survey>().ToList();
                // Only the placeholder row was selected: the table is left as it is.
                if (SelectedSurvey.Count == 0)
                {
                    return;
                }

                // check if file is there
                try
                {
                    // Accessing the sheet throws once the workbook is closed, which is what this
                    // check relies on.
                    worksheet = MyGlobals.xlWorkBook.Sheets["Survey Files"];
                }
                catch
                {
                    MessageBox.Show("Project Index Excel file was closed! Can not place any data to excel file!");
                    return;
                }


                // Check Table
                table = null;
                int tableIndex = 1;
                // Excel ListObjects are indexed from 1.
                while (tableIndex <= worksheet.ListObjects.Count)
                {
                    if (worksheet.ListObjects[tableIndex].Name == "SurveyReports")
                    {
                        table = worksheet.ListObjects[tableIndex];
                        break;
                    }

                    tableIndex++;
                }




                // Insert Value(s)
                if (table != null)
                {
                    if (optionSurveyPlace.IsChecked == true)
                    {
                        // SEND ANALYTICS
                        if (GA.GAMethods.sendAnalyticsCheck())
                        {
                            var values = GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "PlaceSurvey");
                            // The post is not awaited, so the placement never waits on the
                            // analytics call.
                            MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", values).ConfigureAwait(false);
                        }
                        // SEND ANALYTICS - END


                        // Place Selected records
                        string[,] surveyArray;
                        // After the cleanup above, SelectedItems.Count equals the size of
                        // SelectedSurvey.
                        surveyArray = new string[dgridSurvey.SelectedItems.Count, 3];

                        for (int s = 0; s <= (dgridSurvey.SelectedItems.Count - 1); s++)
                        {
                            surveyArray[s, 0] = SelectedSurvey[s].Survey_FileName;
                            surveyArray[s, 1] = SelectedSurvey[s].Survey_FileTypeValue;
                            surveyArray[s, 2] = SelectedSurvey[s].Survey_Desc;
                        }

                        // Place values Start

                        // Clear existing table rows
                        if (table.DataBodyRange != null)
                        {
                            // Deleting the body rows leaves only the header, so the resize below
                            // starts from an empty table.
                            table.DataBodyRange.Delete();
                        }

                        if (surveyArray.GetLength(0) > 1)
                        {
                            // The resize counts the header row, so 3 records give a 4-row table
                            // range: 1 header row and 3 body rows.
                            table.Resize(table.Range.Resize[surveyArray.GetLength(0) + 1, 3]);
                        }
                        else
                        {
                            // A single record makes a 3-row range: 1 header row and 2 body rows.
                            // The value is written only into the first body row.
                            table.Resize(table.Range.Resize[surveyArray.GetLength(0) + 2, 3]);
                        }
                        // The whole array is written in one assignment. The target range is
                        // exactly the array's size, so records times 3 columns.
                        worksheet.Range[table.DataBodyRange.Cells[1, 1], table.DataBodyRange.Cells[surveyArray.GetLength(0), 3]] = surveyArray;
                        // Place values End
                    }

                    // Skip Duplicate and Place
                    else
                    {
                        // SEND ANALYTICS
                        if (GA.GAMethods.sendAnalyticsCheck())
                        {
                            var values = GA.GAMethods.getHTTPvalue(MyGlobals.googleVersion, MyGlobals.googleTrackingID, MyGlobals.googleT, MyGlobals.googleAppStandard, MyGlobals.AppName, MyGlobals.AppVersion, "AppendSurvey");
                            MyGlobals.client.PostAsync("https://www.google-analytics.com/collect", values).ConfigureAwait(false);
                        }
                        // SEND ANALYTICS - END



                        int lastFilledRow;

                        // lastFilledRow stays 0 when the table holds no filled row
                        dynamic listRows;
                        listRows = table.ListRows;
                        lastFilledRow = 0;

                        List<string> valueColumn;
                        valueColumn = new List<string>();

                        // Scans upward for the last row whose first cell holds a value. The result
                        // is the count of rows to keep, or 0 when the table has no filled row.
                        for (int s = listRows.Count; s >= 1; s--)
                        {
                            if (listRows[s].Range.Cells[1, 1].Value != null)
                            {
                                lastFilledRow = s;
                                break;
                            }
                        }



                        // Find out which items on the list are going to be placed
                        // At the same time - create a list of columns
                        for (int s = 1; s <= listRows.Count; s++)
                        {
                            // Only the first column is collected, and file names are the key that
                            // duplicates are matched on.
                            if (listRows[s].Range.Cells[1, 1].Value != null)
                            {
                                valueColumn.Add(listRows[s].Range.Cells[1, 1].Value);
                            }
                        }

                        // this part checks if selected items in the project index list already exists
                        // If it exits - value is placed to to string array, if it doesnt exists - string array is clear
                        // After the check - string array is check if (X nuber of survey) hold some value, if has value (string), than this part will be finished. Otherwise it will place the item to excel

                        int lastNewIndex;
                        string[,] newSurveys;
                        string tempFindSurvey;

                        lastNewIndex = -1;
                        // The array is sized for the whole selection, but only rows 0 to
                        // lastNewIndex get filled.
                        newSurveys = new string[dgridSurvey.SelectedItems.Count, 3];

                        for (int s = 0; s <= dgridSurvey.SelectedItems.Count - 1; s++)
                        {
                            // This is an exact, case-sensitive comparison against the file names
                            // already in the table.
                            tempFindSurvey = valueColumn.FirstOrDefault(o => o == SelectedSurvey[s].Survey_FileName);

                            if (tempFindSurvey == null)
                            {
                                lastNewIndex = lastNewIndex + 1;
                                newSurveys[lastNewIndex, 0] = SelectedSurvey[s].Survey_FileName;
                                newSurveys[lastNewIndex, 1] = SelectedSurvey[s].Survey_FileTypeValue;
                                newSurveys[lastNewIndex, 2] = SelectedSurvey[s].Survey_Desc;
                            }
                        }

                        // Place only if there are new items
                        if (lastNewIndex != -1)
                        {
                            if (lastNewIndex + 1 > 1 || lastFilledRow > 0)
                            {
                                // Example: 2 filled rows and 3 new records give 3 + 2 + 1 = 6
                                // rows, which is 1 header row and 5 body rows.
                                table.Resize(table.Range.Resize[lastNewIndex + 1 + lastFilledRow + 1, 3]);
                            }
                            else
                            {
                                // Runs only when the table has no filled row and there is one new
                                // record. That gives 3 rows, the same as the single-record case in
                                // replace mode.
                                table.Resize(table.Range.Resize[lastNewIndex + 1 + lastFilledRow + 2, 3]);
                            }
                            // New records start on the row after the last filled one. The target
                            // covers only the new rows, so Excel takes just the top-left part of
                            // the larger array.
                            worksheet.Range[table.DataBodyRange.Cells[lastFilledRow + 1, 1], table.DataBodyRange.Cells[lastNewIndex + 1 + lastFilledRow, 3]] = newSurveys;
                        }
                    }
                    // END OF DUBLICATES CHECK
                }

                worksheet.Columns["A:C"].AutoFit();
                worksheet.Activate();
                // Releases the worksheet reference taken above so that Excel is not kept holding
                // it.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(worksheet);
            }
        }
    }
}
