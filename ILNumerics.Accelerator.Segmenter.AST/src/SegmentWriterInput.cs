/*
 * Carries one segment request, made of identifying strings, a CompilerSettings value and the
 * syntax tree in SegmentAST, and serializes it to XML by hand. ToXml writes a SegmentWriterInput
 * root with a version attribute, then the members in a fixed order. FromXml reads them back by
 * position and hands the nested parts to CompilerSettings.FromXml and BaseNode.FromXml. Serialize
 * and Deserialize wrap this for strings and streams.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using ILNumerics.Accelerator.Segmenter.AST;

namespace ILNumerics.Accelerator.Segmenter
{
    [DataContract()]
    public class SegmentWriterInput
    {

        [DataMember()]
        public string SessionID { get; set; }

        [DataMember()]
        public string VersionILNumerics { get; set; }

        [DataMember()]
        public string VersionAPI { get; set; }

        [DataMember()]
        public string ServiceUri { get; set; }

        [DataMember()]
        public string LicenseKey { get; set; }

        [DataMember()]
        public string MachineKey { get; set; }

        [DataMember()]
        public CompilerSettings CompilerSettings { get; set; }

        [DataMember()]
        public BaseNode SegmentAST { get; set; }

      
        [DataMember()]
        public string TFM { get; set; }

        [DataMember()]
        public string SegmentNamespace { get; set; }

        #region XML

        public static SegmentWriterInput FromXml(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));
            // A fresh reader skips the root element straight to SessionID; the root's version
            // attribute is not read back.
            if (reader.ReadState == ReadState.Initial)
                if (!reader.ReadToFollowing("SessionID"))
                    return null;
            var view = new SegmentWriterInput();
            view.SessionID = reader.ReadElementContentAsString(); 
            view.CompilerSettings = CompilerSettings.FromXml(reader);
            // Version.Parse normalizes the text, so "05.4" becomes "5.4", and it throws on empty
            // or malformed versions.
            view.VersionILNumerics = Version.Parse(reader.ReadElementContentAsString()).ToString();
            view.VersionAPI = Version.Parse(reader.ReadElementContentAsString()).ToString();
            view.ServiceUri = reader.ReadElementContentAsString();
            view.LicenseKey = reader.ReadElementContentAsString();
            view.MachineKey = reader.ReadElementContentAsString();
            view.TFM = reader.ReadElementContentAsString();
            view.SegmentNamespace = reader.ReadElementContentAsString();
            // The reader now stands on the Node element, so BaseNode.FromXml reads it without
            // searching.
            view.SegmentAST = BaseNode.FromXml(reader);
            return view;
        }

        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("SegmentWriterInput");
           
            // The attribute is the file version of the file at this assembly's Location.
            writer.WriteAttributeString("version", FileVersionInfo.GetVersionInfo(typeof(SegmentWriterInput).Assembly.Location).FileVersion);
            writer.WriteElementString("SessionID", SessionID);
            CompilerSettings.ToXml(writer);
            writer.WriteElementString("VersionILNumerics", VersionILNumerics);
            writer.WriteElementString("VersionAPI", VersionAPI);
            writer.WriteElementString("ServiceUri", ServiceUri);
            writer.WriteElementString("LicenseKey", LicenseKey);
            writer.WriteElementString("MachineKey", MachineKey);
            writer.WriteElementString("TFM", TFM);
            writer.WriteElementString("SegmentNamespace", SegmentNamespace);
            // SegmentAST must be non-null to be written.
            SegmentAST.ToXml(writer);
            writer.WriteEndElement();
        }

        public string Serialize()
        {
            var sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb))
            {
                writer.WriteStartDocument();
                ToXml(writer);
                writer.WriteEndDocument();
                // Flush is needed because the string is taken before the using block disposes the
                // writer.
                writer.Flush();
                return sb.ToString();
            }
        }

        public void Serialize(Stream stream)
        {
            // XmlWriter.Create with default settings does not close the stream on dispose, so the
            // caller still owns it.
            using (XmlWriter writer = XmlWriter.Create(stream))
            {
                writer.WriteStartDocument();
                ToXml(writer);
                writer.WriteEndDocument();
                writer.Flush();
            }

        }

        public static SegmentWriterInput Deserialize(string inpXml)
        {
            // A fresh reader, so FromXml first seeks the SessionID element.
            using (XmlReader reader = XmlReader.Create(new StringReader(inpXml)))
            {
                SegmentWriterInput input = SegmentWriterInput.FromXml(reader);
                return input;
            }
        }


        #endregion






    }
}
