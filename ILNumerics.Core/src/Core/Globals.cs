namespace ILNumerics
{
    /// <summary>
    /// Global constants and helpers, imported by the files with 'using static'.
    /// </summary>
    public static partial class Globals { }
}
