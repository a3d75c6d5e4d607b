/*
 * Validates an Excel workbook, reached through late-bound COM, by checking that seven named
 * worksheets each contain a table (ListObject) with an expected name. The single static method
 * walks every worksheet once. It sets a flag when both a sheet name and its table name match, and
 * releases each worksheet reference before moving to the next. It returns true only when all seven
 * flags are set. The workbook object passed in is not released here.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json.Converters;
using Microsoft.Win32;

namespace Project_Indexer
{
    public partial class Methods
    {
        //Checks a worksheet for required worksheets and fieldnames
        public static bool checkExExcel(dynamic WB)
        {
            // Each flag starts false and can only become true, so a missing sheet, or a sheet
            // without its table, leaves the result false.
            bool basemapActive = false;
            bool sheetsActive = false;
            bool alignmentsActive = false;
            bool surfacesActive = false;
            bool infoFilesActive = false;
            bool surveyFilesActive = false;
            bool model3dActive = false;

            //Check for required worksheets
            for (int i = 1; i <= WB.Worksheets.Count; i++)

            {
                // Excel collections are 1-based, which is why the loops run from 1 to Count
                // inclusive. Each indexed access yields a COM reference held in worksheet until it
                // is released below.
                dynamic worksheet = WB.Worksheets[i];

                //Check For Basemaps
                if (worksheet.Name == "CADD Basemaps")
                {
                    // Sheet and table names are compared with exact, case-sensitive string
                    // equality, so "cadd basemaps" would not match. The break stops scanning
                    // tables once the expected one is found.
                    for (int j = 1; j <= worksheet.ListObjects.Count; j++)

                    {
                        if (worksheet.ListObjects[j].Name == "Basemaps")
                        {
                            basemapActive = true;
                            break;
                        }
                    }
                }

                //Check For Sheets
                else if (worksheet.Name == "CADD Sheets")
                {
                    for (int j = 1; j <= worksheet.ListObjects.Count; j++)
                    {
                        if (worksheet.ListObjects[j].Name == "Sheets")
                        {
                            sheetsActive = true;
                            break;
                        }
                    }
                }

                //Check For Alignments
                else if (worksheet.Name == "Alignments")
                {
                    for (int j = 1; j <= worksheet.ListObjects.Count; j++)
                    {
                        if (worksheet.ListObjects[j].Name == "Alignments")
                        {
                            alignmentsActive = true;
                            break;
                        }
                    }
                }

                //Check For Surfaces
                else if (worksheet.Name == "Surfaces")
                {
                    for (int j = 1; j <= worksheet.ListObjects.Count; j++)
                    {
                        if (worksheet.ListObjects[j].Name == "Surfaces")
                        {
                            surfacesActive = true;
                            break;
                        }
                    }
                }

                //Check For Info Files
                else if (worksheet.Name == "Info Files")
                {
                    for (int j = 1; j <= worksheet.ListObjects.Count; j++)
                    {
                        // The table name can differ from its sheet name, as here, where
                        // "InfoFiles" has no space; the survey and 3D model sheets follow the same
                        // pattern.
                        if (worksheet.ListObjects[j].Name == "InfoFiles")
                        {
                            infoFilesActive = true;
                            break;
                        }
                    }
                }

                //Check For Survey Files
                else if (worksheet.Name == "Survey Files")
                {
                    for (int j = 1; j <= worksheet.ListObjects.Count; j++)
                    {
                        if (worksheet.ListObjects[j].Name == "SurveyReports")
                        {
                            surveyFilesActive = true;
                            break;
                        }
                    }
                }

                //Check For 3D Models
                else if (worksheet.Name == "3D Models")
                {
                    for (int j = 1; j <= worksheet.ListObjects.Count; j++)
                    {
                        if (worksheet.ListObjects[j].Name == "Model3DFiles")
                        {
                            model3dActive = true;
                            break;
                        }
                    }
                }

                // Releasing inside the loop frees each worksheet reference before the next one is
                // fetched.
                if (worksheet != null)
                {
                    Marshal.ReleaseComObject(worksheet);
                }
            }
            // Sheets with other names are ignored. For example, a workbook with all seven sheets
            // whose "3D Models" table is named "Models" leaves model3dActive false, so the method
            // returns false.
            if (basemapActive && sheetsActive && alignmentsActive && surfacesActive && infoFilesActive && surveyFilesActive && model3dActive)
            {
                return true;
            }

            else
            {
                return false;
            }
        }
    }
}
