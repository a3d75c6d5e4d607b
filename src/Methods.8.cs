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
        /// 3 and takes data from row 4 (where getFilesForZIP reads them).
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
                worksheet.Columns.AutoFit();

                Marshal.ReleaseComObject(worksheet);
            }
        }

        /// <summary>
        /// Puts the descriptions the opened index already holds into the lists the scan just filled.
        /// Rows are matched as the append branch of each place button finds duplicates: by file name,
        /// and for Sheets by file name joined with sheet name. An empty description is not taken.
        /// </summary>
        public static void pullinDesc()
        {
            string desc;

            Dictionary<string, string> descriptions = readDescriptions(0, 1, false);
            foreach (Basemap item in MyGlobals.BMList)
                if (descriptions.TryGetValue(item.BM_FileName, out desc)) item.BM_Desc = desc;

            descriptions = readDescriptions(1, 2, true);
            foreach (Sheet item in MyGlobals.SHList)
                if (descriptions.TryGetValue(item.SH_FileName + item.SH_Name, out desc)) item.SH_Desc = desc;

            descriptions = readDescriptions(2, 1, false);
            foreach (Alignment item in MyGlobals.AlignList)
                if (descriptions.TryGetValue(item.Align_FileName, out desc)) item.Align_Desc = desc;

            descriptions = readDescriptions(3, 1, false);
            foreach (Surface item in MyGlobals.SurfList)
                if (descriptions.TryGetValue(item.Surf_FileName, out desc)) item.Surf_Desc = desc;

            descriptions = readDescriptions(4, 1, false);
            foreach (Info item in MyGlobals.InfoList)
                if (descriptions.TryGetValue(item.Info_FileName, out desc)) item.Info_Desc = desc;

            descriptions = readDescriptions(5, 1, false);
            foreach (Survey item in MyGlobals.SurveyList)
                if (descriptions.TryGetValue(item.Survey_FileName, out desc)) item.Survey_Desc = desc;

            descriptions = readDescriptions(6, 1, false);
            foreach (Model item in MyGlobals.ModelList)
                if (descriptions.TryGetValue(item.Model_FileName, out desc)) item.Model_Desc = desc;
        }

        /// <summary>
        /// Maps each filled row of index table number <paramref name="index"/> to its description
        /// (the table's last column). The key is the text of column keyColumn, joined with the next
        /// column's when joinNext is set; the first row wins where keys repeat.
        /// </summary>
        private static Dictionary<string, string> readDescriptions(int index, int keyColumn, bool joinNext)
        {
            Dictionary<string, string> descriptions = new Dictionary<string, string>();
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
                            string key = cells[1, keyColumn].Value + "";
                            if (joinNext)
                            {
                                key = key + cells[1, keyColumn + 1].Value;
                            }
                            string description = cells[1, descColumn].Value + "";
                            if (description != "" && !descriptions.ContainsKey(key))
                            {
                                descriptions.Add(key, description);
                            }
                        }
                    }
                    break;
                }
            }

            Marshal.ReleaseComObject(worksheet);
            return descriptions;
        }
    }
}
