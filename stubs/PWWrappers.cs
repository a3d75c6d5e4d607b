// Stand-in for ODOTPWWrappers, the program's way into the ProjectWise document server, which can't
// be had here. Its datasource is a folder on this machine named by the environment variable
// PW_DATASOURCE: each sub-folder is a project, each file a document. Documents are copied out to the
// local working folder named by PW_WORKDIR (a folder under the temp folder when unset), created when
// the setting is read; a local copy as new as its document is left as it is. Without
// PW_DATASOURCE, aaApi_Initialize answers false and the program uses its local dialogs. Sign-in is
// not rebuilt: the login dialog answers IDOK.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace ODOTPWWrappers
{
    public static class PWConstants
    {
        public static readonly IntPtr IDOK = new IntPtr(1);
        public static readonly IntPtr IDABORT = new IntPtr(3);
    }

    public static class PWWrappers
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct AADOC_ITEM
        {
            public int lProjectId;
            public int lDocumentId;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct AADOCSELECT_ITEM
        {
            public int lProjectId;
            public int lDocumentId;
        }

        // The property and setting numbers the program reads.
        private const int PROJECT_ID = 1;
        private const int PROJECT_NAME = 12;
        private const int DOCUMENT_ID = 1;
        private const int DATASOURCE_NAME = 7;
        private const int LOCAL_WORKING_DIRECTORY = 171;

        // Projects and documents by id: id FIRST_ID + n is entry n, a path from the datasource folder
        // with "\" between its parts. An id, once given, keeps its path for the whole run. Ids start
        // above the dialog answer codes (IDOK, IDABORT...) that callers test a project id against.
        private const int FIRST_ID = 1001;
        private static readonly List<string> projects = new List<string>();
        private static readonly List<string> documents = new List<string>();

        // What the last aaApi_Select... call selected; the property getters read it by row.
        private static List<int> selectedProjects = new List<int>();
        private static List<int> selectedDocuments = new List<int>();

        private static string datasource
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("PW_DATASOURCE");
                return string.IsNullOrEmpty(folder) ? null : Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
            }
        }

        private static string workingFolder
        {
            get { return Environment.GetEnvironmentVariable("PW_WORKDIR") ?? Path.Combine(Path.GetTempPath(), "pw_working"); }
        }

        internal static string datasourceName
        {
            get { return Path.GetFileName(datasource); }
        }

        internal static string projectPath(int projectId)
        {
            return pathOf(projects, projectId);
        }

        /// <summary>
        /// The document's path, or null when the id is unknown or the document is not in that project.
        /// </summary>
        internal static string documentPath(int projectId, int documentId)
        {
            string folder = projectPath(projectId);
            string path = pathOf(documents, documentId);
            return folder != null && path != null && path.Substring(0, path.LastIndexOf('\\')) == folder ? path : null;
        }

        /// <summary>
        /// The last part of a path.
        /// </summary>
        private static string name(string path)
        {
            return path.Substring(path.LastIndexOf('\\') + 1);
        }

        private static int idOf(List<string> registry, string path)
        {
            if (!registry.Contains(path))
            {
                registry.Add(path);
            }
            return registry.IndexOf(path) + FIRST_ID;
        }

        private static string pathOf(List<string> registry, int id)
        {
            return id >= FIRST_ID && id < FIRST_ID + registry.Count ? registry[id - FIRST_ID] : null;
        }

        private static string local(string path)
        {
            return Path.Combine(datasource, path.Replace('\\', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// The path of a file or folder inside the datasource, or null when it lies outside.
        /// </summary>
        private static string inDatasource(string fullPath)
        {
            string prefix = datasource + Path.DirectorySeparatorChar;
            fullPath = Path.GetFullPath(fullPath);
            return fullPath.StartsWith(prefix) ? fullPath.Substring(prefix.Length).TrimEnd(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '\\') : null;
        }

        public static bool aaApi_Initialize(int flags)
        {
            return Directory.Exists(datasource);
        }

        public static IntPtr aaApi_LoginDlgExt(IntPtr owner, string title, int flags, string datasourceName, int datasourceLength, string user, string password, string schema)
        {
            return PWConstants.IDOK;
        }

        public static bool aaApi_GetCurrentSession(ref uint session)
        {
            session = 1;
            return true;
        }

        public static bool aaApi_SetCurrentSession(uint session)
        {
            return true;
        }

        public static bool aaApi_GetUserStringSetting(int setting, StringBuilder value, int length)
        {
            if (setting != LOCAL_WORKING_DIRECTORY)
            {
                return false;
            }
            Directory.CreateDirectory(workingFolder);
            value.Clear().Append(workingFolder);
            return true;
        }

        public static IntPtr aaApi_GetActiveDatasource()
        {
            return Directory.Exists(datasource) ? new IntPtr(1) : IntPtr.Zero;
        }

        public static IntPtr aaApi_SelectDataSourceDataBufferByHandle(IntPtr datasourceHandle)
        {
            return datasourceHandle;
        }

        public static string aaApi_DmsDataBufferGetStringProperty(IntPtr buffer, int property, int row)
        {
            return buffer != IntPtr.Zero && property == DATASOURCE_NAME ? datasourceName : null;
        }

        public static void aaApi_DmsDataBufferFree(IntPtr buffer)
        {
        }

        /// <summary>
        /// Selects the project's sub-folders; answers how many.
        /// </summary>
        public static int aaApi_SelectChildProjects(int projectId)
        {
            string folder = projectPath(projectId);
            selectedProjects = folder == null ? new List<int>() : Directory.GetDirectories(local(folder)).OrderBy(d => d).Select(d => idOf(projects, inDatasource(d))).ToList();
            return selectedProjects.Count;
        }

        public static int aaApi_GetProjectNumericProperty(int property, int row)
        {
            return property == PROJECT_ID ? selectedProjects[row] : 0;
        }

        public static string aaApi_GetProjectStringProperty(int property, int row)
        {
            return property == PROJECT_NAME ? name(projectPath(selectedProjects[row])) : null;
        }

        /// <summary>
        /// Selects the project's files; answers how many.
        /// </summary>
        public static int aaApi_SelectDocumentsByProjectId(int projectId)
        {
            string folder = projectPath(projectId);
            selectedDocuments = folder == null ? new List<int>() : Directory.GetFiles(local(folder)).OrderBy(f => f).Select(f => idOf(documents, inDatasource(f))).ToList();
            return selectedDocuments.Count;
        }

        public static int aaApi_GetDocumentNumericProperty(int property, int row)
        {
            return property == DOCUMENT_ID ? selectedDocuments[row] : 0;
        }

        /// <summary>
        /// The document's path from the datasource folder, its parts joined by delimiter.
        /// </summary>
        public static bool aaApi_GetDocumentNamePath2(int projectId, int documentId, bool useDescription, char delimiter, StringBuilder namePath, int length)
        {
            string path = documentPath(projectId, documentId);
            if (path == null)
            {
                return false;
            }
            namePath.Clear().Append(path.Replace('\\', delimiter));
            return true;
        }

        public static bool aaApi_GetDocumentFileName(int projectId, int documentId, StringBuilder fileName, int length)
        {
            string path = documentPath(projectId, documentId);
            if (path == null)
            {
                return false;
            }
            fileName.Clear().Append(name(path));
            return true;
        }

        /// <summary>
        /// A project by its path from the datasource folder (a trailing "\" is allowed), or -1.
        /// </summary>
        public static int aaApi_GetProjectIdByNamePath(string namePath)
        {
            string path = namePath.Trim('\\');
            return path != "" && Directory.Exists(local(path)) ? idOf(projects, path) : -1;
        }

        public static int aaApi_GetFExtensionApplication(StringBuilder extension)
        {
            return 0;
        }

        /// <summary>
        /// Copies the documents the items name into the folder workingPath holds, under their project
        /// path, unless the local copy is as new, and leaves the local file's path in workingPath.
        /// Answers 1 on success.
        /// </summary>
        public static int aaApi_CopyOutDocuments(int flags, int count, IntPtr items, StringBuilder errors, StringBuilder workingPath, int length)
        {
            return copyOut(count, items, workingPath) ? 1 : 0;
        }

        /// <summary>
        /// As aaApi_CopyOutDocuments; the documents are not locked.
        /// </summary>
        public static bool aaApi_CheckOutDocuments(int flags, int count, IntPtr items, StringBuilder errors, StringBuilder workingPath, int length)
        {
            return copyOut(count, items, workingPath);
        }

        private static bool copyOut(int count, IntPtr items, StringBuilder workingPath)
        {
            string folder = workingPath.ToString();
            for (int i = 0; i < count; i++)
            {
                AADOC_ITEM item = (AADOC_ITEM)Marshal.PtrToStructure(items + i * Marshal.SizeOf(typeof(AADOC_ITEM)), typeof(AADOC_ITEM));
                string copy = copyOut(item.lProjectId, item.lDocumentId, folder);
                if (copy == null)
                {
                    return false;
                }
                workingPath.Clear().Append(copy);
            }
            return true;
        }

        private static string copyOut(int projectId, int documentId, string folder)
        {
            string path = documentPath(projectId, documentId);
            if (path == null)
            {
                return null;
            }
            string copy = Path.Combine(folder, path.Replace('\\', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            if (!File.Exists(copy) || File.GetLastWriteTimeUtc(copy) < File.GetLastWriteTimeUtc(local(path)))
            {
                File.Copy(local(path), copy, true);
            }
            return copy;
        }

        /// <summary>
        /// Copies the document out to the working folder and opens the local copy.
        /// </summary>
        public static bool aaApi_OpenDocument(int projectId, int documentId, bool readOnly)
        {
            string copy = copyOut(projectId, documentId, workingFolder);
            if (copy == null)
            {
                return false;
            }
            Process.Start(new ProcessStartInfo(copy) { UseShellExecute = true });
            return true;
        }

        /// <summary>
        /// Copies the local file filePath into the project as a new document named fileName; false
        /// when the project holds one of that name.
        /// </summary>
        public static bool aaApi_CreateDocument(ref int documentId, int projectId, int status, int storageId, int reserved, int application, int purpose, int actionAfter, string filePath, string fileName, string name, string lockedBy, string pwFileName, bool leaveOut, int mode, StringBuilder errorMessage, int errorMessageCapacity, ref int errorMessageLength)
        {
            string folder = projectPath(projectId);
            if (folder == null || File.Exists(local(folder + "\\" + fileName)))
            {
                errorMessage.Clear().Append("A document named " + fileName + " is already in the project.");
                errorMessageLength = errorMessage.Length;
                return false;
            }
            File.Copy(filePath, local(folder + "\\" + fileName));
            documentId = idOf(documents, folder + "\\" + fileName);
            return true;
        }

        /// <summary>
        /// Lets the user pick a project folder in the datasource; 0 when cancelled or outside it.
        /// </summary>
        public static int aaApi_SelectProjectDlg(IntPtr owner, StringBuilder title, int flags)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = title.ToString();
                dialog.SelectedPath = datasource;
                string path = dialog.ShowDialog(Control.FromHandle(owner)) == DialogResult.OK ? inDatasource(dialog.SelectedPath) : null;
                return path == null ? 0 : idOf(projects, path);
            }
        }

        /// <summary>
        /// Lets the user pick a document in the datasource, starting in projectId's folder; IDOK with
        /// the choice in projectId and documentId, 0 when cancelled or outside a project.
        /// </summary>
        public static int aaApi_SelectDocumentDlg(IntPtr owner, StringBuilder title, int application, ref int projectId, ref int documentId)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = title.ToString();
                dialog.InitialDirectory = local(projectPath(projectId) ?? "");
                string path = dialog.ShowDialog(Control.FromHandle(owner)) == DialogResult.OK ? inDatasource(dialog.FileName) : null;
                if (path == null || !path.Contains("\\"))
                {
                    return 0;
                }
                projectId = idOf(projects, path.Substring(0, path.LastIndexOf('\\')));
                documentId = idOf(documents, path);
                return (int)PWConstants.IDOK;
            }
        }
    }

    public static class PWHelpers
    {
        /// <summary>
        /// The project's address, pw:\\datasource\Documents\project path; null when the id is unknown.
        /// </summary>
        public static string getPWFolderAddress(int projectId)
        {
            return address(PWWrappers.projectPath(projectId));
        }

        /// <summary>
        /// The document's address, its project's address and file name; null when the ids are unknown.
        /// </summary>
        public static string getPWDocAddress(int projectId, int documentId)
        {
            return address(PWWrappers.documentPath(projectId, documentId));
        }

        private static string address(string path)
        {
            return path == null ? null : @"pw:\\" + PWWrappers.datasourceName + @"\Documents\" + path;
        }
    }
}
