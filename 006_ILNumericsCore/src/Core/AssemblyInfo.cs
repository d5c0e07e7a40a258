using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ILNumerics.Tests")]
[assembly: InternalsVisibleTo("ILNumerics.Computing")]
[assembly: InternalsVisibleTo("ILNumerics.numpy")]
