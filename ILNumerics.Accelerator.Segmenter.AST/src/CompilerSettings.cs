/*
 * Holds compiler options as one uint bit mask plus a setting prefix, with XML reading and writing.
 * Bits 0, 1, 2, 5 and 6 back the plain bool options, while bits 3 and 4 together encode the
 * three-state SaturateIntegerOps. Both constructors and FromXml set options through the property
 * setters, so the mask alone describes every option except SettingPrefix and can be rebuilt with
 * FromFlags. FromXml reads elements in the fixed order ToXml writes them.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;

namespace ILNumerics.Accelerator.Segmenter
{
    [DataContract()]
    public struct CompilerSettings
    {
        [DataMember]
        public string SettingPrefix;
        /// <summary>
        /// Bit layout: 0 Enabled, 1 DebugBreakInCLRKernels, 2 ProfilingEnabled, 3
        /// SaturateIntegerOps is auto, 4 SaturateIntegerOps value, 5 AllowLegacyFallback, 6
        /// BinLoggingEnabled.
        /// </summary>
        [DataMember]
        uint m_flags;

        #region  BITMASK

        /// <summary>
        /// Disable or enable matching segments during runtime
        /// </summary>
        public bool Enabled
        {
            // Each setter sets or clears only its own bit and leaves the others unchanged.
            set { m_flags = value ? (m_flags | (1u << 0)) : (m_flags & ~(1u << 0)); }
            get { return (m_flags & (1 << 0)) != 0; }
        }

        /// <summary>
        /// Debug CLR kernels. Stops the CLR before running user kernels
        /// </summary>
        public bool DebugBreakInCLRKernels
        {
            set { m_flags = value ? (m_flags | (1u << 1)) : (m_flags & ~(1u << 1)); }
            get { return (m_flags & (1 << 1)) != 0; }
        }

        /// <summary>
        /// Enable profiling for user kernels (inserts calls to a profiler hook class 
        /// into the code.
        /// </summary>
        public bool ProfilingEnabled
        {
            set { m_flags = value ? (m_flags | (1u << 2)) : (m_flags & ~(1u << 2)); }
            get { return (m_flags & (1 << 2)) != 0; }
        }

        /// <summary>
        /// CAST expressions like Short, Integer, etc are saturating if set to true.
        /// </summary>
        public bool? SaturateIntegerOps
        {
            set { 
                // Null sets the auto bit 3 and clears bit 4, true clears 3 and sets 4, false
                // clears both; bit 4 only counts while bit 3 is clear.
                if (value == null)
                {
                    m_flags |= (0x1u << 3);
                    m_flags &= ~(0x1u << 4);
                }
                else
                {
                    m_flags &= ~(0x1u << 3);
                    m_flags = (bool)value ? (m_flags | (0x1u << 4)) : (m_flags & ~(0x1u << 4));
                }

            }
            get
            {
                // With both bits set, as FromFlags can produce, auto wins and the getter returns
                // null.
                var isAuto = (m_flags & (0x1u << 3)) != 0x0u;
                if (isAuto)
                    return null;
                return (m_flags & (0x1u << 4)) != 0;
            }
        }

        /// <summary>
        /// Allow the runtime to fallback to legacy code on match failures, instead of failing
        /// </summary>
        public bool AllowLegacyFallback
        {
            set { m_flags = value ? (m_flags | (1u << 5)) : (m_flags & ~(1u << 5)); }
            get { return (m_flags & (1 << 5)) != 0; }
        }

        /// <summary>
        /// Use the MSBuild binlog system (https://github.com/Microsoft/msbuild/blob/master/documentation/wiki/Providing-Binary-Logs.md)
        /// </summary>
        public bool BinLoggingEnabled
        {
            set { m_flags = value ? (m_flags | (1u << 6)) : (m_flags & ~(1u << 6)); }
            get { return (m_flags & (1 << 6)) != 0; }
        }

        #endregion

        /// <summary>
        /// Initializes a new <see cref="CompilerSettings"/> instance from the given <paramref name="flags"/>
        /// </summary>
        public static CompilerSettings FromFlags(uint flags)
        {
            // The flags are stored as given, including bits no property uses; example:
            // FromFlags(41) sets bits 0, 3 and 5, giving Enabled, auto saturation and
            // AllowLegacyFallback, the same options as Default.
            return new CompilerSettings { m_flags = flags };
        }

        /// <summary>
        /// Initializes new <see cref="CompilerSettings"/> instance with the given arguments
        /// used for initial settings
        /// </summary>
        /// <param name="settingPrefix"></param>
        /// <param name="enabled"></param>
        /// <param name="debugCLRKernels"></param>
        /// <param name="profilingEnabled"></param>
        /// <param name="saturateIntegerOps"></param>
        /// <param name="allowLegacyFallback"></param>
        /// <param name="binloggingEnabled"></param>
        public CompilerSettings(string settingPrefix, bool enabled, bool debugCLRKernels = false, bool profilingEnabled = false, bool? saturateIntegerOps = null, bool allowLegacyFallback = true, bool binloggingEnabled = false)
        {
            // Struct fields must be assigned before instance members can run, and starting at zero
            // means every bit not set below stays off.
            m_flags = 0u;
            SettingPrefix = settingPrefix;
            Enabled = enabled;
            DebugBreakInCLRKernels = debugCLRKernels;
            ProfilingEnabled = profilingEnabled;
            SaturateIntegerOps = saturateIntegerOps;
            AllowLegacyFallback = allowLegacyFallback;
            BinLoggingEnabled = binloggingEnabled;
        }

        public CompilerSettings(CompilerSettings settings)
        {
            // Only the seven known bits are copied, so bits above 6 from FromFlags are dropped in
            // the copy.
            m_flags = 0u;
            SettingPrefix = settings.SettingPrefix;
            Enabled = settings.Enabled;
            DebugBreakInCLRKernels = settings.DebugBreakInCLRKernels;
            ProfilingEnabled = settings.ProfilingEnabled;
            SaturateIntegerOps = settings.SaturateIntegerOps;
            AllowLegacyFallback = settings.AllowLegacyFallback;
            BinLoggingEnabled = settings.BinLoggingEnabled;
        }


        #region XML

        public static CompilerSettings FromXml(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));
            // On a fresh reader this jumps to the CompilerSettings element; when called from
            // SegmentWriterInput.FromXml the reader already stands on it.
            if (reader.ReadState == ReadState.Initial)
                if (!reader.ReadToFollowing("CompilerSettings"))
                    throw new ArgumentException("Invalid Xml: " + reader.ReadElementContentAsString());
            var view = new CompilerSettings();
            reader.ReadStartElement("CompilerSettings");
            // Elements are read by position, not by name, so they must appear in ToXml's order;
            // booleans use XML Schema form such as "true" or "1".
            view.SettingPrefix = reader.ReadElementContentAsString();
            view.Enabled = reader.ReadElementContentAsBoolean();
            view.DebugBreakInCLRKernels = reader.ReadElementContentAsBoolean();
            view.ProfilingEnabled = reader.ReadElementContentAsBoolean();
            // check for existence of this element - we allow it to be omitted
            if (reader.IsStartElement() && reader.Name.Equals("SaturateIntegerOps", StringComparison.InvariantCultureIgnoreCase))
                view.SaturateIntegerOps = parseNullableBool(reader.ReadElementContentAsString());
            else
                view.SaturateIntegerOps = null;
            // Whether or not SaturateIntegerOps was present, the reader now stands on
            // AllowLegacyFallback, and a missing element leaves saturation on auto.
            view.AllowLegacyFallback = reader.ReadElementContentAsBoolean();
            view.BinLoggingEnabled = reader.ReadElementContentAsBoolean();
            reader.ReadEndElement(/*CompilerSettings*/);
            return view;
        }

        private static bool? parseNullableBool(string v)
        {
            // Empty, "null" and "auto", in any case and with surrounding spaces, mean automatic;
            // anything else goes to Boolean.Parse, which throws FormatException for values such as
            // "yes".
            if (String.IsNullOrEmpty(v) || v.Trim().ToLower() == "null" || v.Trim().ToLower() == "auto")
                return null;
            return Boolean.Parse(v);
        }

        internal void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("CompilerSettings");
            writer.WriteElementString("SettingPrefix", SettingPrefix);
            writer.WriteElementString("Enabled", Enabled.ToString().ToLower());
            writer.WriteElementString("DebugBreakInCLRKernels", DebugBreakInCLRKernels.ToString().ToLower());
            writer.WriteElementString("ProfilingEnabled", ProfilingEnabled.ToString().ToLower());
            // Auto is written as "auto", which parseNullableBool maps back to null.
            writer.WriteElementString("SaturateIntegerOps", SaturateIntegerOps != null ? SaturateIntegerOps.ToString().ToLower() : "auto");
            writer.WriteElementString("AllowLegacyFallback", AllowLegacyFallback.ToString().ToLower());
            writer.WriteElementString("BinLoggingEnabled", BinLoggingEnabled.ToString().ToLower());
            writer.WriteEndElement();
        }




        #endregion

        #region Overrides

        public override int GetHashCode()
        {
            // The hash is the raw mask, so settings that differ only in SettingPrefix hash alike.
            return (int) m_flags;
        }
        #endregion

        /// <summary>
        /// Default yields mask 41 (bits 0, 3 and 5); the property is settable, so an assignment
        /// changes what every later read returns.
        /// </summary>
        public static CompilerSettings Default { get; set; } = new CompilerSettings("QUASAVEL",
            true,
            debugCLRKernels: false,
            profilingEnabled: false,
            saturateIntegerOps: null,
            allowLegacyFallback: true,
            binloggingEnabled: false);
    }
}
