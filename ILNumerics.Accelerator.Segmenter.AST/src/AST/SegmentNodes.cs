/*
 * Models analysed code as a tree of BaseNode objects and moves such trees to and from XML. Each
 * node keeps a name, an element Type and an ordered Children list. BaseNode.ToXml writes a Node
 * element whose Type attribute comes from Type2XmlNodeName, then the node's ContentToXml writes
 * its fields and recurses into its children. FromXml reverses this: it maps the attribute back to
 * a System.Type, creates the node through its non-public parameterless constructor and lets
 * ContentFromXml read the fields in the same order. ASTNodeResolver maps the same generic names
 * for a DataContract serializer, and the extension methods search a tree by node type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;

namespace ILNumerics.Accelerator.Segmenter.AST
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Collects every node of type T in depth-first pre-order, the root included, into a list
        /// that is filled completely before it is returned.
        /// </summary>
        public static IEnumerable<T> FindMany<T>(this BaseNode root) where T : BaseNode
        {
            var l = new List<T>();
            FindMany<T>(root, l);
            return l;
        }
        
        public static T Find<T>(this BaseNode root) where T : BaseNode
        {
            if (root is T)
                return root as T;
            T found;
            foreach (var item in root?.Children)
            {
                found = item?.Find<T>();
                if (found != null)
                    return found;
            }
            return null;
        }

       
        private static void FindMany<T>(BaseNode root, ICollection<T> list) where T : BaseNode
        {
            if (root is T)
                list.Add(root as T);
            var reduction = root as ReductionNode;
            var p = reduction?.I;
            if (p != null)
                FindMany<T>(p, list);
            foreach (var item in root?.Children)
                FindMany<T>(item, list);
        }
    }


    /// <summary>
    /// Node named "Arange" with element type T whose children are start, end and, with the second
    /// constructor, step, in that order, plus a nullable Axis that its XML content carries after
    /// the base fields.
    /// </summary>
    [DataContract()]
    public class ArangeNode<T> : BaseNode
    {
        /// <summary>
        /// Axis to use along which elements are generated
        /// </summary>
        public int? Axis { get; internal set; }

        /// <summary>
        /// Initializes a new instance of <see cref="ArangeNode{T}"/> along the best (=first available) axis.
        /// </summary>
        public ArangeNode(Parameter start, Parameter end, int? axis = null) : base("Arange", null, typeof(T))
        {
            Axis = axis;
            // AddChild skips null, so a null start would make end Children[0].
            this.AddChild(start);
            this.AddChild(end);
        }
        /// <summary>
        /// Initializes a new instance of <see cref="ArangeNode{T}"/> along the best (=first available) axis.
        /// </summary>
        public ArangeNode(Parameter start, Parameter end, Parameter step, int? axis = null) : base("Arange", null, typeof(T))
        {
            Axis = axis;
            this.AddChild(start);
            this.AddChild(end);
            this.AddChild(step);
        }

        /// <summary>
        /// Used by BaseNode.FromXml, which creates nodes through Activator.CreateInstance and
        /// allows non-public constructors.
        /// </summary>
        protected ArangeNode() { }
        protected override void ContentToXml(XmlWriter writer)
        {
            base.ContentToXml(writer);
            // Axis follows the base content, after the Children element, and ContentFromXml reads
            // it at that position; a null Axis becomes an empty Axis element.
            writer.WriteStartElement("Axis");
            if (Axis.HasValue)
                writer.WriteValue(Axis);
            writer.WriteEndElement();
        }

        protected override void ContentFromXml(XmlReader reader)
        {
            base.ContentFromXml(reader);
            // The base read stops on the Axis start tag; this call reads its text and moves on to
            // the Node end tag, where the base implementation leaves nodes without extra content.
            var axis = reader.ReadElementContentAsString();
            if (string.IsNullOrEmpty(axis))
            {
                Axis = null;
                return;
            }
            // Example: an Axis element with text 2 gives Axis = 2; text that is not an integer
            // makes Convert.ToInt32 throw FormatException.
            Axis = Convert.ToInt32(axis);
        }

    }

    /// <summary>
    /// Lets a DataContract serializer write concrete node types under one XML namespace with short
    /// names and turn such names back into types, including closed generic nodes with one type
    /// argument.
    /// </summary>
    public class ASTNodeResolver : DataContractResolver
    {
        private string acceptedNamespace;
        /// <summary>
        /// Namespace URI written for every node type this resolver names; ResolveName does not
        /// check it.
        /// </summary>
        private string quasavelNamespace = "http://segmenter.example/iac/ast";
        /// <summary>
        /// Short names (Type.Name, such as "AddNode`1") of the node types found at construction,
        /// mapped to those types.
        /// </summary>
        IDictionary<string, Type> knownTypes = new Dictionary<string, Type>();

        public ASTNodeResolver()
        {
            {
                Type bn = typeof(BaseNode);
                // Strips ".BaseNode" from the full name, leaving BaseNode's namespace; a type is
                // accepted when its full name starts with it, which also admits nested namespaces.
                var bns = bn.FullName.Substring(0, bn.FullName.Length - (nameof(BaseNode).Length + 1));
                acceptedNamespace = bns;
                // Requiring a leading letter keeps compiler-generated types, whose names start
                // with '<', out of the table; two types with the same Name would make
                // Dictionary.Add throw.
                var nodeTypes = typeof(BaseNode).Assembly.GetTypes().Where(t => t.FullName.StartsWith(bns) && Char.IsLetter(t.Name[0]) && !t.IsAbstract);
                foreach (var item in nodeTypes)
                    knownTypes.Add(item.Name, item);
            }
        }
        public override bool TryResolveType(Type dataContractType, Type declaredType, DataContractResolver knownTypeResolver, out System.Xml.XmlDictionaryString typeName, out System.Xml.XmlDictionaryString typeNamespace)
        {
            // IsAssignableFrom is checked in this direction, so this branch matches only types
            // that can be assigned to BaseNode.
            if (dataContractType.FullName.StartsWith(acceptedNamespace) && (typeof(BaseNode).IsAssignableFrom(dataContractType)) && !dataContractType.IsAbstract)
            {
                XmlDictionary dictionary = new XmlDictionary();
                if (dataContractType.IsGenericType)
                {
                    // Example: AddNode<double> has Name "AddNode`1", so the backtick is at index 7
                    // and the name becomes "AddNode|System.Double"; several type arguments are all
                    // joined with '|'.
                    var sargs = string.Join("|", dataContractType.GetGenericArguments().Select(a => a.FullName));
                    var nameTerminator = dataContractType.Name.IndexOf('`');
                    typeName = dictionary.Add(dataContractType.Name.Substring(0, nameTerminator) + "|" + sargs); // name might be like "SomeNode`T" where sargs are the System.Type.FullName of the generic type arg(s).                    
                    typeNamespace = dictionary.Add(quasavelNamespace);
                }
                else
                {
                    typeName = dictionary.Add(dataContractType.Name);
                    typeNamespace = dictionary.Add(quasavelNamespace);
                }
                return true;
            }
            // Types outside BaseNode's namespace or hierarchy, and abstract ones, are passed on to
            // the serializer's own resolver.
            return knownTypeResolver.TryResolveType(dataContractType, declaredType, null, out typeName, out typeNamespace);
        }

        public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver)
        {
            // Only names with exactly one '|', after at least one character, are treated as
            // generic; every other name goes to the inner resolver.
            var idx = typeName.IndexOf("|");
            if (idx > 0 && typeName.IndexOf("|", idx + 1) < 0)
            {
                var namePrefix = typeName.Substring(0, idx);
                Type template;
                // The table is keyed by names like "AddNode`1", so the arity suffix is appended to
                // the short prefix "AddNode" before the lookup.
                if (knownTypes.TryGetValue(namePrefix + "`1", out template) && template.IsGenericTypeDefinition)
                {
                    var targName = typeName.Substring(idx + 1);
                    // The argument is a full name such as "System.Double"; if it cannot be loaded,
                    // the name falls through to the inner resolver.
                    Type targType = getLoadedType(targName);
                    if (targType != null)
                    {
                        Type replaceType = template.MakeGenericType(targType);
                        if (replaceType != null)
                            return replaceType;
                    }
                }
            }
            return knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null);
        }

        /// <summary>
        /// Resolves a type name, mapping any assembly part to an already loaded assembly with a
        /// matching name; returns null instead of throwing when the type is not found, and null for
        /// empty input.
        /// </summary>
        private static Type getLoadedType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
                return null;
            return Type.GetType(typeName,
                asmName => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => AssemblyName.ReferenceMatchesDefinition(asmName, a.GetName())),
                null, false);
        }
    }


    /// <summary>
    /// Base of all tree nodes: holds the node name, an optional Tag, the element Type and the
    /// ordered Children, and implements the XML format shared by every node type.
    /// </summary>
    [DataContract()]
    public abstract class BaseNode
    {
        [DataMember]
        public object Tag { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// IgnoreDataMember only affects the DataContract serializer; ContentToXml still writes
        /// Type.FullName and ContentFromXml loads it back.
        /// </summary>
        [IgnoreDataMember]
        public Type Type { get; set; } // just for backup and secondary purposes (not included in serialization)

        /// <summary>
        /// ContentToXml writes Origin as text, but ContentFromXml skips that element, so a node
        /// read from XML has Origin null.
        /// </summary>
        [DataMember()]
        public MethodInfo Origin { get; set; }

        /// <summary>
        /// The node that holds this one, while the segmenter analyses a method. Not serialized.
        /// </summary>
        [IgnoreDataMember]
        public BaseNode Parent { get; set; }

        /// <summary>
        /// Null is ignored, which lets constructors pass optional operands straight through.
        /// </summary>
        protected void AddChild(BaseNode node)
        {
            if (node != null)
            Children.Add(node);
        }

        [DataMember()]
        public List<BaseNode> Children { get; } = new List<BaseNode>();

        /// <summary>
        /// A becomes the first child when it is not null; derived constructors add further children
        /// after it.
        /// </summary>
        protected BaseNode(string name, BaseNode A, Type type, object tag = null)
        {
            Name = name;
            Tag = tag;
            Type = type;
            AddChild(A);
        }

        protected BaseNode() { } // Needed by the serializer

        #region XML
        /// <summary>
        /// On a fresh reader this first skips to the first Node element and returns null if there
        /// is none; otherwise the reader must already stand on a Node start tag.
        /// </summary>
        public static BaseNode FromXml(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));
            if (reader.ReadState == ReadState.Initial)
                if (!reader.ReadToFollowing("Node"))
                    return null;
            // The Type attribute holds the name made by Type2XmlNodeName, for example
            // "AddNode|System.Double".
            reader.MoveToAttribute("Type");
            var type = reader.Value;
            Type t = XmlNodeName2Type(type);
            if (t == null || t.IsAbstract || !typeof(BaseNode).IsAssignableFrom(t))
                throw new ArgumentException("Invalid Xml: unknown node type " + type);
            // The second argument admits the protected parameterless constructors that the node
            // types declare.
            var o = Activator.CreateInstance(t, true) as BaseNode;
            // Moves from the attribute to the first inner element, Name, where ContentFromXml
            // starts.
            reader.Read();
            o.ContentFromXml(reader);
            return o;
        }

        /// <summary>
        /// Deserialize the content of this node - called by <see cref="FromXml(System.Xml.XmlReader)"/>.
        /// </summary>
        protected virtual void ContentFromXml(XmlReader reader)
        {
            // base implementation, contains children
            Name = reader.ReadElementString();
            // Tag comes back as a string, empty when it was null, whatever object it was when
            // written.
            Tag = reader.ReadElementString();
            Type = getLoadedType(reader.ReadElementString());
            // Consumes the Origin element without using its value.
            reader.ReadInnerXml();
            // An empty Children element has no end tag, so only the final Read below is needed to
            // pass it.
            if (!reader.IsEmptyElement)
            {
                reader.Read();
                while (reader.IsStartElement() && reader.Name == "Node")
                {
                    AddChild(BaseNode.FromXml(reader));
                    // Each child's ContentFromXml stops on that child's Node end tag; this Read
                    // moves past it to the next Node or to the Children end tag.
                    reader.Read(/* show to end element */);
                }
            }
            // Leaves the reader just past the Children element: on this node's end tag, or on
            // extra content such as ArangeNode's Axis.
            reader.Read(/* read end-element */);
        }

        /// <summary>
        /// Creates an instance of this node from the given xml data.
        /// </summary>
        /// <param name="xml"></param>
        public static BaseNode Deserialize(string xml)
        {
            // The reader starts in Initial state, so FromXml searches for the first Node element
            // itself.
            var memStm = new MemoryStream(Encoding.UTF8.GetBytes(xml));
            var xmlreader = XmlReader.Create(memStm, new XmlReaderSettings());
            return BaseNode.FromXml(xmlreader);
        }
        /// <summary>
        /// Serialize the content of this node - called by <see cref="BaseNode.ToXml"/>. Derived instances may overwrite this.
        /// </summary>
        /// <param name="writer"></param>
        protected virtual void ContentToXml(XmlWriter writer)
        {
            // base implementation
            writer.WriteStartElement("Name");
            // The order Name, Tag, Type, Origin, Children must match ContentFromXml, which reads
            // these elements by position, not by name.
            writer.WriteValue(Name);
            writer.WriteEndElement();
            writer.WriteStartElement("Tag");
            writer.WriteValue(Tag?.ToString() ?? "");
            writer.WriteEndElement();
            writer.WriteStartElement("Type");
            // A node needs a non-null Type to be written.
            writer.WriteValue(Type.FullName);
            writer.WriteEndElement();
            writer.WriteStartElement("Origin");
            writer.WriteValue(Origin?.ToString() ?? "");
            writer.WriteEndElement();
            writer.WriteStartElement("Children");
            // Children are written recursively as complete Node elements.
            foreach (var item in Children)
                item.ToXml(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Generate an XML name (type name) from the given input type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns>For normal types (non-generic), returns the simple name of the type. For generic types, concatenates the name 
        /// including the generic type parameters, separated by '|'. Note: the XmlName returned here should be used as ElementName only 
        /// and not as XML or XSD Type Name.</returns>
        public static string Type2XmlNodeName(Type type)
        {
            var typeName = "";
            // Example: DivideNode<float> gives "DivideNode|System.Single"; a non-generic type
            // keeps its plain Name.
            if (type.IsGenericType)
            {
                var args = string.Join("|", type.GetGenericArguments().Select(a => a.FullName));
                var nameTerminator = type.Name.IndexOf('`');
                typeName = type.Name.Substring(0, nameTerminator) + "|" + args; // name might be like "SomeNode`T" where sargs are the System.Type.FullName of the generic type arg(s).                    
            }
            else
            {
                typeName = type.Name;
            }
            return typeName;
        }
         
        /// <summary>
        /// Generate the System.Type for a given XmlNodeName
        /// </summary>
        /// <param name="typeName">The serialized name of the type (extract from an xml from XmlReader.Name)</param>
        /// <returns>System.Type</returns>
        public static Type XmlNodeName2Type(string typeName)
        {
            // Only a name with exactly one '|' is treated as a one-argument generic; the template
            // is looked up as BaseNode's namespace plus the prefix plus "`1" and closed over the
            // argument type.
            var idx = typeName.IndexOf("|");
            var asmNamespace = typeof(BaseNode).Namespace;
            if (idx > 0 && typeName.IndexOf("|", idx + 1) < 0)
            {
                var namePrefix = typeName.Substring(0, idx);
                var name = typeName.Substring(0, idx);
                var args = typeName.Substring(idx + 1);
                Type typeArg = getLoadedType(args);
                Type typeTemplate = getLoadedType(asmNamespace + "." + name + "`1");
                if (typeArg != null && typeTemplate != null)
                {
                    typeTemplate = typeTemplate.MakeGenericType(typeArg);
                    if (typeTemplate != null)
                        return typeTemplate;
                }
            }
            // Non-generic names, and generic ones whose parts did not resolve, are looked up
            // directly in BaseNode's namespace; null results when nothing matches, and FromXml
            // then throws.
            return getLoadedType(asmNamespace + "." + typeName);
        }

        /// <summary>
        /// Same resolution rule as ASTNodeResolver.getLoadedType.
        /// </summary>
        private static Type getLoadedType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
                return null;
            return Type.GetType(typeName,
                asmName => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => AssemblyName.ReferenceMatchesDefinition(asmName, a.GetName())),
                null, false);
        }
        public string Serialize()
        {
            var stream = new MemoryStream();
            XmlWriter writer = XmlWriter.Create(stream,
                new XmlWriterSettings { Encoding = Encoding.UTF8 });
            writer.WriteStartDocument();
            ToXml(writer);
            writer.WriteEndDocument();
            // Close flushes the buffered XML into the stream, which ToArray below needs to see the
            // whole document.
            writer.Close();
            stream.Position = 0;
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Node");
            // The attribute carries the concrete runtime type, which FromXml needs to pick the
            // class to instantiate.
            writer.WriteAttributeString("Type", BaseNode.Type2XmlNodeName(GetType()));
            // Derived overrides call the base first, so their extra elements follow Children.
            ContentToXml(writer);
            writer.WriteEndElement();
        }
        #endregion

    }
    [DataContract()]
    public abstract class BinaryNode : BaseNode
    {
        /// <summary>
        /// A becomes Children[0] and B Children[1], an order that matters for Subtract, Divide,
        /// Pow, Modulo and Atan2; if A is null, B ends up at Children[0].
        /// </summary>
        protected BinaryNode(string name, Type elementType, BaseNode A, BaseNode B, object tag = null) : base(name, A, elementType, tag)
        {
            AddChild(B);
        }

        protected BinaryNode() { }
    }


    /// <summary>
    /// Each operator node below only fixes its Name and takes typeof(T) as element Type; its
    /// protected parameterless constructor is for FromXml.
    /// </summary>
    [DataContract()]
    public class AddNode<T> : BinaryNode
    {
        public AddNode(BaseNode A, BaseNode B, object tag = null) : base("Add", typeof(T), A, B, tag)
        {

        }
        protected AddNode() { }
    }

    [DataContract()]
    public class Atan2Node<T> : BinaryNode
    {
        public Atan2Node(BaseNode A, BaseNode B, object tag = null) : base("Atan2", typeof(T), A, B, tag)
        {

        }
        protected Atan2Node() { }
    }

    [DataContract()]
    public class SubtractNode<T> : BinaryNode
    {
        public SubtractNode(BaseNode A, BaseNode B, object tag = null) : base("Subtract", typeof(T), A, B, tag)
        {

        }
        protected SubtractNode() { }
    }

    [DataContract()]
    public class MultiplyNode<T> : BinaryNode
    {
        public MultiplyNode(BaseNode A, BaseNode B, object tag = null) : base("Multiply", typeof(T), A, B, tag)
        {

        }
        protected MultiplyNode() { }
    }

    [DataContract()]
    public class DivideNode<T> : BinaryNode
    {
        public DivideNode(BaseNode A, BaseNode B, object tag = null) : base("Divide", typeof(T), A, B, tag)
        {

        }
        protected DivideNode() { }
    }

    [DataContract()]
    public class PowNode<T> : BinaryNode
    {
        public PowNode(BaseNode A, BaseNode B, object tag = null) : base("Pow", typeof(T), A, B, tag)
        {

        }
        protected PowNode() { }
    }

    [DataContract()]
    public class ModuloNode<T> : BinaryNode
    {
        public ModuloNode(BaseNode A, BaseNode B, object tag = null) : base("Modulo", typeof(T), A, B, tag)
        {

        }
        protected ModuloNode() { }
    }

    [DataContract()]
    public class BitAndNode<T> : BinaryNode
    {
        public BitAndNode(BaseNode A, BaseNode B, object tag = null) : base("BitAnd", typeof(T), A, B, tag)
        {

        }
        protected BitAndNode() { }
    }

    [DataContract()]
    public class BitOrNode<T> : BinaryNode
    {
        public BitOrNode(BaseNode A, BaseNode B, object tag = null) : base("BitOr", typeof(T), A, B, tag)
        {

        }
        protected BitOrNode() { }
    }

    [DataContract()]
    public class BitXOrNode<T> : BinaryNode
    {
        public BitXOrNode(BaseNode A, BaseNode B, object tag = null) : base("BitXOr", typeof(T), A, B, tag)
        {

        }
        protected BitXOrNode() { }
    }
}
