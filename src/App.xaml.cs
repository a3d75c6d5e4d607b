using Project_Indexer.Classes;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Windows;

namespace Project_Indexer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
        }
    }


    //A Static object to use globally throughout the application
    public static class MyGlobals
    {
        /// <summary>
        /// Kept as dynamic so Excel is reached late-bound, without a compile-time interop type.
        /// </summary>
        public static dynamic xlWorkBook; //current Excel Document
        public static dynamic xlApp; //current Excel Application instantiation - used when not interacting with excel through its interface1
        /// <summary>
        /// Missing.Value is what COM calls take for an optional argument that is left out, unlike a
        /// real null.
        /// </summary>
        public static Object misValue = System.Reflection.Missing.Value; //initialize comparable value to 'null'
        public static dynamic objMS2;
        public static bool isExcelInstalled = false; //true when Excel was sensed and initialized
        public static string linkedWBName; //if the Excel instance was accessed through the net interface, this will have the workbook name contained
        public static bool isPWInitialized; //true when PW Environment has been initialized within the application
        public static bool isPWLogedIn; //true when PW user has been authenticated
        public static dynamic gbl_App;
        public static string googleVersion = "1";
        public static string googleTrackingID = "UA-000000000-0";
        public static string googleAppStandard = "RegionLink";
        public static string AppName = "ProjectIndex";
        public static string googleT = "screenview";
        /// <summary>
        /// Stays empty until something assigns it.
        /// </summary>
        public static string AppVersion = "";

        public static List<String> PWFiles;
        public static List<String> PWLocalFiles;
        public static List<String> PWProjDocIDs;

        public static System.Collections.ObjectModel.ObservableCollection<Basemap> BMList; //list object to store Basemap objects
        public static System.Collections.ObjectModel.ObservableCollection<Sheet> SHList; //list object to store Sheet objects
        public static System.Collections.ObjectModel.ObservableCollection<Classes.Alignment> AlignList; //list object to store Alignment objects
        public static System.Collections.ObjectModel.ObservableCollection<Surface> SurfList; //list object to store Surface objects
        public static System.Collections.ObjectModel.ObservableCollection<Info> InfoList; //list object to store Info objects
        public static System.Collections.ObjectModel.ObservableCollection<Survey> SurveyList; //list object to store Survey objects
        public static System.Collections.ObjectModel.ObservableCollection<Model> ModelList; //list object to store Model objects
        public static string ExcelprogID = "Excel.Application";
        public static bool isvalidExcel = true;
        public static bool isMSInstalled = false;
        /// <summary>
        /// -1 means no project or file is selected yet; real IDs are expected to be non-negative.
        /// </summary>
        public static int selectedProjID = -1;
        public static int selectedFileProjID = -1;
        public static int selectedFileDocID = -1;



        public static bool zipADDED = false;
        public static String zipPath = null;
        public static String finalzipPath = "";
        /// <summary>
        /// One shared HttpClient for the whole process, created once and never reassigned because
        /// it is readonly.
        /// </summary>
        public static readonly HttpClient client = new HttpClient();

    }

    /// <summary>
    /// Its constructor fills in the choices, so a new instance always holds Existing, Proposed and
    /// Temporary in that order.
    /// </summary>
    public class listTypes : List<string>
    {
        public listTypes()
        {
            Add("Existing");
            Add("Proposed");
            Add("Temporary");
        }
    }

    public class surveyTypes : List<string>
    {
        public surveyTypes()
        {
            // The leading empty entry lets a survey have no type selected.
            Add("");
            Add("Fieldbook");
            Add("Surveyor Report");
        }
    }

    /// <summary>
    /// Ties a file path to its document-management file ID and folder ID.
    /// </summary>
    public class InitialFile
    {
        public string filepath{ get; set; }
        public int fileID { get; set; }
        public int folderID { get; set; }
    }
}
