namespace RenbeRix
{
    /// <summary>
    /// The runtime license keys made for an assembly, as written to the deploy item file
    /// </summary>
    public class LicItems
    {
        public string AssemblyName { get; set; }
        public string[] Values { get; set; }
    }
}
