using System;
using System.ComponentModel;
using System.Reflection;
using System.Security;
using System.Xml;

namespace RenbeRix
{
    /// <summary>
    /// Base class of the RenbeRix licenses: names the licensed type, its assembly, the period and
    /// the versions a license covers.
    /// </summary>
    /// <remarks>Validating this type (as every segment does) needs a license found for it.</remarks>
    [SecuritySafeCritical]
    [LicenseProvider(typeof(RuntimeLicenseProvider))]
    public class ILLicense : License
    {
        /// <summary>
        /// Separates the base64 license codes in a list of codes that is not XML
        /// </summary>
        internal static readonly string s_sep = ";";

        /// <summary>
        /// The license returned when no license object is returned
        /// </summary>
        public static readonly ILLicense Empty = new EmptyLicense();

        public Guid ID { get; internal set; }
        public string TargetTypeName { get; private set; }
        public string TargetAssemblySimpleName { get; private set; }
        public DateTime From { get; private set; }
        public DateTime To { get; private set; }
        public Version MinVersion { get; private set; }
        public Version MaxVersion { get; private set; }
        public bool IsEvaluation { get; private set; }

        protected ILLicense() { }

        internal ILLicense(string licenseTypeName,
                string assemblysimplename,
                DateTime from,
                DateTime to,
                Version versionFrom,
                Version versionTo,
                bool isEvaluation)
        {
            TargetTypeName = licenseTypeName;
            TargetAssemblySimpleName = assemblysimplename;
            From = from;
            To = to;
            MinVersion = versionFrom;
            MaxVersion = versionTo;
            IsEvaluation = isEvaluation;
        }

        /// <summary>
        /// License keys are signed by the vendor. The signing scheme is not part of this source, so
        /// no key is made: this throws NotSupportedException.
        /// </summary>
        public override string LicenseKey
        {
            get { throw new NotSupportedException("License keys cannot be made: the key scheme is not available."); }
        }

        /// <summary>
        /// A license holds no resources.
        /// </summary>
        public override void Dispose() { }

        protected virtual void WriteMembers(XmlWriter xml)
        {
            xml.WriteElementString(nameof(ID), ID.ToString());
            xml.WriteElementString(nameof(TargetTypeName), TargetTypeName);
            xml.WriteElementString(nameof(TargetAssemblySimpleName), TargetAssemblySimpleName);
            xml.WriteElementString(nameof(From), XmlConvert.ToString(From, XmlDateTimeSerializationMode.RoundtripKind));
            xml.WriteElementString(nameof(To), XmlConvert.ToString(To, XmlDateTimeSerializationMode.RoundtripKind));
            xml.WriteElementString(nameof(MinVersion), MinVersion?.ToString());
            xml.WriteElementString(nameof(MaxVersion), MaxVersion?.ToString());
            xml.WriteElementString(nameof(IsEvaluation), XmlConvert.ToString(IsEvaluation));
        }

        /// <summary>
        /// Reads the members written by WriteMembers. The base members are the same with or
        /// without the view filter.
        /// </summary>
        internal virtual bool LoadXml(XmlDocument xml, bool viewFilter = false)
        {
            ID = Guid.Parse(xml.SelectSingleNode("//" + nameof(ID)).InnerText);
            TargetTypeName = xml.SelectSingleNode("//" + nameof(TargetTypeName)).InnerText;
            TargetAssemblySimpleName = xml.SelectSingleNode("//" + nameof(TargetAssemblySimpleName)).InnerText;
            From = XmlConvert.ToDateTime(xml.SelectSingleNode("//" + nameof(From)).InnerText, XmlDateTimeSerializationMode.RoundtripKind);
            To = XmlConvert.ToDateTime(xml.SelectSingleNode("//" + nameof(To)).InnerText, XmlDateTimeSerializationMode.RoundtripKind);
            MinVersion = Version.Parse(xml.SelectSingleNode("//" + nameof(MinVersion)).InnerText);
            MaxVersion = Version.Parse(xml.SelectSingleNode("//" + nameof(MaxVersion)).InnerText);
            IsEvaluation = XmlConvert.ToBoolean(xml.SelectSingleNode("//" + nameof(IsEvaluation)).InnerText);
            return true;
        }

        /// <summary>
        /// Creates the license that a license code stands for. Codes are signed by the vendor and
        /// the signature scheme is not part of this source, so no code can be verified: none is
        /// accepted and the result is always null.
        /// </summary>
        internal static ILLicense Create(string code, bool viewFilter = false)
        {
            return null;
        }

        /// <summary>
        /// Creates the license that a code embedded into <paramref name="assembly"/> stands for.
        /// As for Create(string), no code can be verified, so the result is always null.
        /// </summary>
        internal static T Create<T>(string code, Assembly assembly) where T : ILLicense
        {
            return null;
        }
    }
}
