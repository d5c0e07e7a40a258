/*
 * Carries the output of a segment writer: several strings, two string lists, texts keyed by ulong
 * and a list of error messages, all with a hand-written XML form. ToXml writes a
 * SegmentWriterResult root whose elements FromXml reads back in the same order, recognising only
 * ServiceUri and VersionAPI by name. The constants name the list containers, their items and the
 * kernel key attribute, so both directions use the same names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;

namespace ILNumerics.Accelerator.Segmenter
{
    [DataContract()]
    public class SegmentWriterResult
    {
        /// <summary>
        /// Element and attribute names shared by ToXml and FromXml; changing one changes the XML
        /// format in both directions.
        /// </summary>
        public const string InputArgumentReferenceIDs = "InputArgTagRefIds";
        public const string InputArgumentReferenceIDsElementName = "RefID";
        public const string InputArgumentConversions = "InputArgConversions";
        public const string InputArgumentConversionElementName = "InputArgConversion";
        public const string DynamicKernelsValueElementName = "Kernel";
        public const string DynamicKernelsKeyAttributeName = "Key";
        public const string ErrorsElementName = "Errors";
        public const string ErrorItemElementName = "Error";

        [DataMember()]
        public List<string> InvocationSyntaxArgumentListTags { get; set; } = new List<string>();

        [DataMember()]
        public List<string> InvocationArgumentConversions { get; set; } = new List<string>();

        [DataMember()]
        public string SegmentRunFunctionFullyQualifiedName { get; set; }

        [DataMember()]
        public string ClassDefinition { get; set; }

        [DataMember()]
        public string SubsegmentDefinitions { get; set; }

        [DataMember()]
        public Dictionary<ulong, string> DynamicKernels { get; set; } = new Dictionary<ulong, string>();

        [DataMember()]
        public string SegmentId { get; set; }

        [DataMember()]
        public List<string> Errors { get; set; } = new List<string>();

        [DataMember()]
        public string ServiceUri { get; set; }

        [DataMember()]
        public string VersionAPI { get; set; }

        #region XML

        public static SegmentWriterResult FromXml(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));
            if (reader.ReadState == ReadState.Initial)
                if (!reader.ReadToFollowing("SegmentWriterResult"))
                    throw new ArgumentException("Invalid Xml: " + reader.ReadElementContentAsString());
            var view = new SegmentWriterResult();
            reader.ReadStartElement(/*SegmentWriterResult*/);

            // ServiceUri and VersionAPI may be absent and are detected by a name prefix; every
            // later element is read by position.
            if (reader.Name.StartsWith("ServiceUri"))
                view.ServiceUri = reader.ReadElementContentAsString();
            if (reader.Name.StartsWith("VersionAPI"))
                view.VersionAPI = reader.ReadElementContentAsString();
            view.SegmentRunFunctionFullyQualifiedName = reader.ReadElementContentAsString();

            view.InvocationSyntaxArgumentListTags = new List<string>();
            // A non-empty list is entered and its items read until another element or the
            // container's end tag appears; the single Read after it then passes that end tag, or
            // the whole element when the list is empty.
            if (!reader.IsEmptyElement)
            {
                reader.ReadStartElement();
                while (reader.IsStartElement() && reader.Name.Equals(InputArgumentReferenceIDsElementName))
                    view.InvocationSyntaxArgumentListTags.Add(reader.ReadElementContentAsString() /*RefID*/);
            }
            reader.Read();

            view.InvocationArgumentConversions = new List<string>();
           if (!reader.IsEmptyElement)
            {
                reader.ReadStartElement();
                while (reader.IsStartElement() && reader.Name.Equals(InputArgumentConversionElementName))
                    view.InvocationArgumentConversions.Add(reader.ReadElementContentAsString());
            }
            reader.Read();
            view.ClassDefinition = reader.ReadElementContentAsString();

            view.DynamicKernels = new Dictionary<ulong, string>();
            if (!reader.IsEmptyElement)
            {
                reader.ReadStartElement(/*DynamicKernels*/);
                // Each Kernel element carries its key in the Key attribute, so a Kernel with
                // Key="42" adds entry 42; a repeated key makes Dictionary.Add throw.
                while (reader.NodeType != XmlNodeType.EndElement && reader.Name.Equals(DynamicKernelsValueElementName))
                {
                    reader.MoveToAttribute(DynamicKernelsKeyAttributeName);
                    ulong key = UInt64.Parse(reader.Value);
                    // read past the Kernel-start element
                    reader.MoveToContent();
                    // MoveToContent has moved back from the attribute to its Kernel element, which
                    // this call then reads and passes.
                    string kernel = reader.ReadElementContentAsString();
                    view.DynamicKernels.Add(key, kernel);
                }
            }
            // Passes the DynamicKernels end tag, or the empty DynamicKernels element.
            reader.Read(/*Match End-Element*/);
            
            view.SubsegmentDefinitions = reader.ReadElementContentAsString();
            view.SegmentId = reader.ReadElementContentAsString();
            view.Errors = new List<string>();
            if (!reader.IsEmptyElement)
            {
                reader.ReadStartElement();
                while (reader.IsStartElement() && reader.Name.Equals(ErrorItemElementName))
                    view.Errors.Add(reader.ReadElementContentAsString());
            }
            reader.Read();

            // Leaves the reader after the root end tag.
            reader.ReadEndElement(/*Root Node*/);

            return view;
        }
        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("SegmentWriterResult");

            // A null string, such as an unset ServiceUri, is written as an empty element and read
            // back as an empty string.
            writer.WriteElementString("ServiceUri", ServiceUri);
            writer.WriteElementString("VersionAPI", VersionAPI);

            writer.WriteElementString("SegmentRunFunctionFullyQualifiedName", SegmentRunFunctionFullyQualifiedName);

            writer.WriteStartElement(InputArgumentReferenceIDs);
            // Null items are skipped, so a list read back can be shorter than the one written.
            foreach (var item in InvocationSyntaxArgumentListTags)
            {
                if(item != null)
                 writer.WriteElementString(InputArgumentReferenceIDsElementName, item.ToString());
            }
            writer.WriteEndElement();
            
            writer.WriteStartElement(InputArgumentConversions);
            foreach (var item in InvocationArgumentConversions)
            {
                if (item != null)
                    writer.WriteElementString(InputArgumentConversionElementName, item?.ToString() ?? "");
            }
            writer.WriteEndElement();
            
            writer.WriteElementString("ClassDefinition", ClassDefinition);
    
            writer.WriteStartElement("DynamicKernels");
            foreach (var item in DynamicKernels)
            {
                writer.WriteStartElement(DynamicKernelsValueElementName);
                // Keys are written in decimal with ToString, and FromXml parses them back with
                // UInt64.Parse.
                writer.WriteAttributeString(DynamicKernelsKeyAttributeName, item.Key.ToString());
                writer.WriteValue(item.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteElementString("SubsegmentDefinitions", SubsegmentDefinitions);
            writer.WriteElementString("SegmentId", SegmentId);

            writer.WriteStartElement(ErrorsElementName);
            foreach (var item in Errors)
            {
                if (item != null)
                   writer.WriteElementString(ErrorItemElementName, item.ToString());
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        public string Serialize()
        {
            var sb = new StringBuilder();
            // Writing to a StringBuilder gives the XML declaration an encoding of utf-16.
            using (XmlWriter writer = XmlWriter.Create(sb))
            {
                writer.WriteStartDocument();
                ToXml(writer);
                writer.WriteEndDocument();
                // The string is taken before the writer is disposed, so the buffered output must
                // be flushed first.
                writer.Flush();
                return sb.ToString();
            }
        }

        public void Serialize(Stream stream)
        {
            // Default writer settings leave the stream open when the writer is disposed.
            using (XmlWriter writer = XmlWriter.Create(stream))
            {
                writer.WriteStartDocument();
                ToXml(writer);
                writer.WriteEndDocument();
                writer.Flush();
            }
 
        }

        public static SegmentWriterResult Deserialize(string xml)
        {
            // A fresh reader, so FromXml first seeks the SegmentWriterResult element.
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                SegmentWriterResult writerResult = SegmentWriterResult.FromXml(reader);
                return writerResult;
            }
        }

        #endregion
    }
}
