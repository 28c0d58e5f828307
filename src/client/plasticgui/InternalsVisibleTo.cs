using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("semanticmergetool")]
[assembly: InternalsVisibleTo("PlasticGui.Tests")]
