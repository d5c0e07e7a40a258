namespace RenbeRix
{
    /// <summary>
    /// A license context that names the registry root to take the development licenses from
    /// </summary>
    public interface ILicenseContext
    {
        string RegistryRoot { get; }
    }
}
