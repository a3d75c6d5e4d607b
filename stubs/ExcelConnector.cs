// Stand-in for the excelConnector library: reaches a running Excel through COM. Where Excel can't be
// activated (no Excel, or no COM as under Mono) it answers false or null, and the program runs in
// its no-Excel mode.
using System;
using System.Runtime.InteropServices;

namespace excelConnector
{
    public static class excelConnectorMethods
    {
        private const string progID = "Excel.Application";

        /// <summary>
        /// True when Excel is registered here, so that it can be activated.
        /// </summary>
        public static bool isexcelInstalled()
        {
            try
            {
                return Type.GetTypeFromProgID(progID) != null;
            }
            catch (NotImplementedException)
            {
                return false;
            }
        }

        /// <summary>
        /// The running Excel application, or null when none runs.
        /// </summary>
        public static object getActiveExcelAppObject()
        {
            try
            {
                return Marshal.GetActiveObject(progID);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Whether the running Excel holds a workbook whose full name ends with name (a path
        /// without its drive or server, e.g. dir\book.xlsx).
        /// </summary>
        public static bool isExcelOpenbyName(string name)
        {
            return getExcelWBObjectbyName(name) != null;
        }

        /// <summary>
        /// That workbook, or null.
        /// </summary>
        public static object getExcelWBObjectbyName(string name)
        {
            dynamic app = getActiveExcelAppObject();
            if (app == null)
            {
                return null;
            }
            foreach (dynamic workbook in app.Workbooks)
            {
                if (((string)workbook.FullName).EndsWith(name, StringComparison.OrdinalIgnoreCase))
                {
                    return workbook;
                }
            }
            return null;
        }
    }
}
