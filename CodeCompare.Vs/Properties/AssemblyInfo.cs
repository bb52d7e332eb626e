using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("CodeCompare.Tests")]
