using System;
using System.Reflection;

namespace Project_Indexer
{
    /// <summary>
    /// Reads the program's assembly attributes (set in Project_Indexer.csproj) for the About dialog
    /// and the version reported with usage.
    /// </summary>
    public class AssemblyInfo
    {
        private readonly Assembly assembly = typeof(AssemblyInfo).Assembly;

        public string Title { get { return attribute<AssemblyTitleAttribute>().Title; } }
        public string AssemblyVersion { get { return assembly.GetName().Version.ToString(); } }
        public string Copyright { get { return attribute<AssemblyCopyrightAttribute>().Copyright; } }
        public string Company { get { return attribute<AssemblyCompanyAttribute>().Company; } }
        public string Description { get { return attribute<AssemblyDescriptionAttribute>().Description; } }

        private T attribute<T>() where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(assembly, typeof(T));
        }
    }
}
