using System.Runtime.CompilerServices;

// RenbeRix.LicenseManager is internal (a public one would make LicenseManager ambiguous where
// System.ComponentModel is imported too); the segmenter client and the tests call it.
[assembly: InternalsVisibleTo("ILNumerics.Accelerator.Client")]
[assembly: InternalsVisibleTo("ILNumerics.Tests")]
