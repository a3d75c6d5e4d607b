/*
 * Opens a drawing through the shared application object, lists every layout name except "Model"
 * with two tildes appended, then closes the drawing and returns the list.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Project_Indexer
{
    public partial class Methods
    {
        public static List<string> getDWGModels(string fileDir)
        {
            List<string> modelNames = new List<string>();

            // wishing this was VBA lol
            dynamic dwgDoc = MyGlobals.gbl_App.Documents.Open(fileDir, true);
            dynamic layouts = dwgDoc.Database.Layouts;

            if (layouts.Count > 0)
            {
                foreach (var layout in layouts)
                {
                    if (!(layout.Name == "Model"))
                    {
                        // Example: a layout named "Layout1" is stored as "Layout1~~".
                        modelNames.Add(layout.Name + "~" + "~");
                    }
                }
            }

            layouts = null;
            // Closed only after the loop finishes.
            dwgDoc.Close();

            return modelNames;
        }
    }
}
