using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ILNumerics.Tests")]
[assembly: InternalsVisibleTo("ILNumerics.Computing")]
[assembly: InternalsVisibleTo("ILNumerics.Accelerator.Core")]
[assembly: InternalsVisibleTo("ILNumerics.numpy")]
