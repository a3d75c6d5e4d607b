using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Project_Indexer.Classes;

namespace Project_Indexer
{
    public partial class Methods
    {
        // The seven worksheets of a Project Index, the table each holds and the table's columns, in
        // the order the place buttons write them.
        private static readonly string[] indexSheets = { "CADD Basemaps", "CADD Sheets", "Alignments", "Surfaces", "Info Files", "Survey Files", "3D Models" };
        private static readonly string[] indexTables = { "Basemaps", "Sheets", "Alignments", "Surfaces", "InfoFiles", "SurveyReports", "Model3DFiles" };
        private static readonly string[][] indexColumns =
        {
            new[] { "File Name", "Description" },
            new[] { "Sheet Number", "File Name", "Sheet Name", "Description" },
            new[] { "File Name", "Alignment Name", "Type", "Name", "Existing", "Proposed", "Report File", "Description" },
            new[] { "File Name", "Type", "Description" },
            new[] { "File Name", "Description" },
            new[] { "File Name", "Type", "Description" },
            new[] { "File Name", "Description" }
        };

        /// <summary>
        /// Lays out the workbook just added in MyGlobals.xlWorkBook as a Project Index: one worksheet
        /// per list, titled on row 1 with the PID folder and project name, each holding its table
        /// with a header and one empty body row. Tables head row 2 and take data from row 3, except
        /// Alignments, whose row 2 heads the horizontal and vertical columns, so its table heads row
        /// 3 and takes data from row 4 (where getFilesForZIP reads them). The workbook is then a
        /// valid index (MyGlobals.isvalidExcel).
        /// </summary>
        public static void setupNewExcel(string pidFolder, string projectName)
        {
            dynamic xlWorkBook = MyGlobals.xlWorkBook;

            // A new workbook holds as many sheets as Excel is set to start with; more are added
            // after the last one.
            while (xlWorkBook.Worksheets.Count < indexSheets.Length)
            {
                xlWorkBook.Worksheets.Add(MyGlobals.misValue, xlWorkBook.Worksheets[xlWorkBook.Worksheets.Count]);
            }

            for (int i = 0; i < indexSheets.Length; i++)
            {
                dynamic worksheet = xlWorkBook.Worksheets[i + 1];
                worksheet.Name = indexSheets[i];
                worksheet.Cells[1, 1].Value = pidFolder + " - " + projectName + " - " + indexSheets[i];

                int headerRow = 2;
                if (indexTables[i] == "Alignments")
                {
                    worksheet.Cells[2, 3].Value = "Horizontal";
                    worksheet.Cells[2, 5].Value = "Vertical";
                    headerRow = 3;
                }

                int columns = indexColumns[i].Length;
                worksheet.Range[worksheet.Cells[headerRow, 1], worksheet.Cells[headerRow, columns]].Value = indexColumns[i];

                // 1 = xlSrcRange and xlYes: the range's first row is the table's header.
                dynamic table = worksheet.ListObjects.Add(1, worksheet.Range[worksheet.Cells[headerRow, 1], worksheet.Cells[headerRow + 1, columns]], MyGlobals.misValue, 1);
                table.Name = indexTables[i];

                Marshal.ReleaseComObject(worksheet);
            }
            MyGlobals.isvalidExcel = true;
        }

        /// <summary>
        /// Puts the descriptions the opened index already holds into the lists the scan just filled.
        /// Rows are matched as the append branch of each place button finds duplicates: by file name,
        /// and for Sheets by file name joined with sheet name. An empty description is not taken.
        /// </summary>
        public static void pullinDesc()
        {
            keepDescriptions(0, MyGlobals.BMList, item => item.BM_FileName, (item, desc) => item.BM_Desc = desc);
            keepDescriptions(1, MyGlobals.SHList, item => item.SH_FileName + item.SH_Name, (item, desc) => item.SH_Desc = desc);
            keepDescriptions(2, MyGlobals.AlignList, item => item.Align_FileName, (item, desc) => item.Align_Desc = desc);
            keepDescriptions(3, MyGlobals.SurfList, item => item.Surf_FileName, (item, desc) => item.Surf_Desc = desc);
            keepDescriptions(4, MyGlobals.InfoList, item => item.Info_FileName, (item, desc) => item.Info_Desc = desc);
            keepDescriptions(5, MyGlobals.SurveyList, item => item.Survey_FileName, (item, desc) => item.Survey_Desc = desc);
            keepDescriptions(6, MyGlobals.ModelList, item => item.Model_FileName, (item, desc) => item.Model_Desc = desc);
        }

        /// <summary>
        /// Gives each entry the description (last column) of the first filled row of index table
        /// number <paramref name="index"/> whose key matches the entry's: the file name in column 1,
        /// or for Sheets columns 2 and 3 joined.
        /// </summary>
        private static void keepDescriptions<T>(int index, IEnumerable<T> entries, Func<T, string> key, Action<T, string> setDescription)
        {
            Dictionary<string, string> descriptions = new Dictionary<string, string>();
            int keyColumn = indexTables[index] == "Sheets" ? 2 : 1;
            dynamic worksheet = MyGlobals.xlWorkBook.Sheets[indexSheets[index]];

            for (int i = 1; i <= worksheet.ListObjects.Count; i++)
            {
                dynamic table = worksheet.ListObjects[i];
                if (table.Name == indexTables[index])
                {
                    int descColumn = table.ListColumns.Count;
                    dynamic rows = table.ListRows;
                    for (int r = 1; r <= rows.Count; r++)
                    {
                        dynamic cells = rows[r].Range.Cells;
                        if (cells[1, keyColumn].Value != null)
                        {
                            string rowKey = cells[1, keyColumn].Value + "";
                            if (keyColumn == 2)
                            {
                                rowKey = rowKey + cells[1, 3].Value;
                            }
                            string description = cells[1, descColumn].Value + "";
                            if (description != "" && !descriptions.ContainsKey(rowKey))
                            {
                                descriptions.Add(rowKey, description);
                            }
                        }
                    }
                    break;
                }
            }
            Marshal.ReleaseComObject(worksheet);

            string desc;
            foreach (T entry in entries)
            {
                if (descriptions.TryGetValue(key(entry), out desc))
                {
                    setDescription(entry, desc);
                }
            }
        }
    }
}
