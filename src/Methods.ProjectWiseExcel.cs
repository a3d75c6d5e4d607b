using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using ODOTPWWrappers;
using System.Net.Http;
using Newtonsoft.Json;

namespace Project_Indexer
{
    public partial class Methods
    {

        /// <summary>
        /// Checks out the selected document into the user's temp folder and returns the local path
        /// that the server writes back into the buffer, or null when the check-out fails.
        /// </summary>
        public static string getLocalPathandCheckOutPWExcel()
        {
            int SETTING_ID_BASE = 100;                                      //base for settings setting.
            // Resolves to setting id 171 (100 + 71).
            int SETTING_USER_FOLDER = SETTING_ID_BASE + 71;    //Temp local folder setting.

            //fetch temp_local_folder string user setting in Powerwork server preference
            StringBuilder settingValueFolder = new StringBuilder(1024);
            // The buffer capacity passed must match the StringBuilder capacity so the native call
            // never writes past it.
            bool value = PWWrappers.aaApi_GetUserStringSetting(SETTING_USER_FOLDER, settingValueFolder, 1024);
            string local_path = settingValueFolder.ToString();



            PWWrappers.AADOC_ITEM sItem = new PWWrappers.AADOC_ITEM();
            sItem.lProjectId = MyGlobals.selectedFileProjID;
            sItem.lDocumentId = MyGlobals.selectedFileDocID;
            int size = Marshal.SizeOf(typeof(PWWrappers.AADOCSELECT_ITEM));
            // Unmanaged copy of the item, because the native API takes a pointer to the selection
            // rather than a managed struct.
            IntPtr item_ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(sItem, item_ptr, false);
            StringBuilder output_resultlist = new StringBuilder(1024);

            StringBuilder strBuilder = new StringBuilder(1024);
            // Seeds the buffer with the target folder. The same buffer is passed as in/out and
            // receives the resulting path.
            strBuilder.Append(local_path);
            bool success = PWWrappers.aaApi_CheckOutDocuments(0, 1, item_ptr, output_resultlist, strBuilder, 1024);
            // Freed only after the native call returns, since the call reads from this memory.
            Marshal.FreeHGlobal(item_ptr);
            item_ptr = IntPtr.Zero;

            return success ? strBuilder.ToString() : null;
        }





        /// <summary>
        /// Same steps as the check-out method, but copies the document out rather than checking it
        /// out.
        /// </summary>
        public static string getPWExcelLocalPath()
        {
            int SETTING_ID_BASE = 100;                                      //base for settings setting.
            int SETTING_USER_FOLDER = SETTING_ID_BASE + 71;    //Temp local folder setting.

            //fetch temp_local_folder string user setting in Powerwork server preference
            StringBuilder settingValueFolder = new StringBuilder(1024);
            bool value = PWWrappers.aaApi_GetUserStringSetting(SETTING_USER_FOLDER, settingValueFolder, 1024);
            string local_path = settingValueFolder.ToString();



            PWWrappers.AADOC_ITEM sItem = new PWWrappers.AADOC_ITEM();
            sItem.lProjectId = MyGlobals.selectedFileProjID;
            sItem.lDocumentId = MyGlobals.selectedFileDocID;
            int size = Marshal.SizeOf(typeof(PWWrappers.AADOCSELECT_ITEM));
            IntPtr item_ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(sItem, item_ptr, false);
            StringBuilder output_resultlist = new StringBuilder(1024);

            StringBuilder strBuilder = new StringBuilder(1024);
            strBuilder.Append(local_path);
            int success = PWWrappers.aaApi_CopyOutDocuments(0, 1, item_ptr, output_resultlist, strBuilder, 1024);
            Marshal.FreeHGlobal(item_ptr);
            item_ptr = IntPtr.Zero;

            return strBuilder.ToString();
        }
    }
}
