using System.Reflection;

[assembly: AssemblyTitle("plasticgui")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Codice Software")]
[assembly: AssemblyProduct("plasticgui")]
[assembly: AssemblyCopyright("Codice Software S.L.")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: AssemblyVersion("11.0.16.10512")]
