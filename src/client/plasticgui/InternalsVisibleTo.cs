using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("semanticmergetool")]
