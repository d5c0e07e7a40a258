using System.Reflection;

// The service reports this version to its clients (SegmentWriterResult.VersionAPI) and writes it into the segments.
[assembly: AssemblyVersion("7.0.0.0")]
[assembly: AssemblyFileVersion("7.0.0.0")]
