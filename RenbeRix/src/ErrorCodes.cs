namespace RenbeRix
{
    /// <summary>
    /// Result of creating the runtime licenses for a build
    /// </summary>
    public enum ErrorCodes
    {
        Success,
        NoInstall
    }
}
