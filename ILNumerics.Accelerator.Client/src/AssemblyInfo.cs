using System.Reflection;

// The client sends its file version as the request's VersionILNumerics and VersionAPI, which the
// service reads as version numbers.
[assembly: AssemblyVersion("7.0.0.0")]
[assembly: AssemblyFileVersion("7.0.0.0")]
