using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ILNumerics.Tests")]
