#region Using directives
using System.ComponentModel;

#pragma warning disable 169
#pragma warning disable 67
#endregion 

namespace RenbeRix
{
    /// <summary>
    /// License Helper Class. Used to bind the application with ILNumerics components. No public 
    /// definitions, used internally only.
    /// </summary>
    [LicenseProvider(typeof(RenbeRix.ILLicenseProvider))]
    public class ILLicHelper_55ef6cd6a14a410aa888a24758dfa8f3_
    {
        /// <summary>
        /// ILNumerics license key identifier. 
        /// </summary>
        public const string CH = "r5+V0QhVUmttd+oEVWgFTw==";


        /// <summary>
        /// Initializes a new instance of the <see cref="ILLicHelper_55ef6cd6a14a410aa888a24758dfa8f3_"/> class.
        /// </summary>
        public ILLicHelper_55ef6cd6a14a410aa888a24758dfa8f3_()
        {
            // Throws when the license provider rejects this type, so creating the instance fails
            // and no helper object is returned.
            LicenseManager.Validate(typeof(ILLicHelper_55ef6cd6a14a410aa888a24758dfa8f3_), this);
        }
    } 
}
