using System;
using System.Xml;
using RenbeRix;
using System.Runtime.CompilerServices;
using System.Security;

namespace RenbeRix
{

    /// <summary>
    /// A run time license provided by the ILNumerics installation
    /// </summary>
    [Serializable]
    [SecuritySafeCritical]
    public class ILRegRuntimeLicense : ILLicense
    {
        private static readonly string MachineKeyTagName = "MachineKey";
        /// <summary>
        /// The machine hash this license is bound to
        /// </summary>
        internal string MachineKey { get; set; }

        public ILRegRuntimeLicense() : base() { }

        internal ILRegRuntimeLicense(string licenseTypeName,
                string assemblysimplename,
                DateTime from,
                DateTime to,
                Version versionFrom,
                Version versionTo,
                bool isEvaluation,
                string machineKey) : 
            base(licenseTypeName, assemblysimplename, from, to, versionFrom, versionTo, isEvaluation)
        {
            this.MachineKey = machineKey;
        }

        protected override void WriteMembers(XmlWriter xml)
        {
            base.WriteMembers(xml);
            xml.WriteElementString(MachineKeyTagName, MachineKey);
        }

        /// <summary>
        /// The base fields are always loaded without the view filter, and the viewFilter argument
        /// is ignored. The result is false when the stored machine key differs from the hash of
        /// this machine, so the license does not apply on any other computer.
        /// </summary>
        internal override bool LoadXml(XmlDocument xml, bool viewFilter = false)
        {
            bool res = base.LoadXml(xml, false);
            // This throws NullReferenceException if the XML has no MachineKey element.
            MachineKey = xml.SelectSingleNode("//" + MachineKeyTagName).InnerText;
            if (MachineKey != LicenseManager.GetMachineHash())
            {
                res = false;
            }
            return res;
        }

        public override bool Equals(object obj)
        {
            var o2 = obj as ILRegRuntimeLicense;
            if (o2 == null) return false;
            // Two licenses are equal whenever their machine keys match, whatever their type or
            // dates, while GetHashCode also mixes in the base hash.
            return o2.MachineKey == this.MachineKey;
        }
        public override int GetHashCode()
        {
            int res = base.GetHashCode();
            // A null MachineKey throws NullReferenceException here.
            res = res ^ MachineKey.GetHashCode();
            return res;
        }
    }
}
