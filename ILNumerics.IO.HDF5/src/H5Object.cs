using System;
using ILNumerics.IO.HDF5.Exceptions;
using ILNumerics.IO.HDF5.Layer_I;

namespace ILNumerics.IO.HDF5
{
    using hid_t = System.Int32;

    /// <summary>
    /// This class is an abstract class for all special HDF5 objects like datasets, groups and datatypes. 
    /// </summary>
    [System.Diagnostics.DebuggerDisplayAttribute("{Name} {H5Type.ToString(),nq}")]
    public abstract class H5Object : IH5Constructable
    {
        /// <summary>
        /// The absolute path of this H5Object in the HDF5 file.
        /// e.g. "/group1/group2/data1"
        /// </summary>
        protected String m_path;

        /// <summary>
        /// The file this object belongs to.
        /// </summary>
        protected H5File m_file;
        /// <summary>
        /// The HDF5 address of this object within the HDF5 file.
        /// In our current implementation this is an offset in bytes.
        /// </summary>
        protected UInt64 m_address;

        /// <summary>
        /// Created lazily on first access, or at once when no file is given.
        /// </summary>
        ILCreationContext m_constructionContext;
        ILCreationContext IH5Constructable.ConstructionStack
        {
            get
            {
                if (m_constructionContext == null)
                    m_constructionContext = new ILCreationContext();
                return m_constructionContext;
            }
        }

        /// <summary>
        /// Gets the type of the H5 object.
        /// </summary>
        /// <returns>The type of the object that corresponds to HDF5's H5O.type_t </returns>
        public abstract H5ObjectTypes H5Type
        {
            get;
        }

        /// <summary>
        /// Gets the absolute path of the current HDF5 object within the HDF5 file.
        /// e.g. "dataset2" or "/group1/group2/dataset1".
        /// </summary>
        /// <value>The path of the current HDF5 object.</value>
        public String Path
        {
            get
            {
                return m_path;
            }
            internal set
            {
                m_path = value;
            }
        }

        /// <summary>
        /// Gets the name of the current HDF5 object.
        /// e.g. "dataset1" or "group2"
        /// </summary>
        /// <value>The name of the HDF5 object.</value>
        public virtual string Name
        {
            get
            {
                String name = H5Group.getObjectNameFromPath(this.Path);
                // An empty name at this point means the root path, so groups are reported as "/".
                if (this is H5Group && name == String.Empty)
                    return "/";
                else
                    return name;
            }
            // The setter does nothing on purpose; the name is always derived from Path.
            internal set
            {
            }
        }



        /// <summary>
        /// Gets or sets the HDF5 address of this object within the HDF5 file.
        /// In our current implementation this is an offset in bytes
        /// </summary>
        /// <value>The address.</value>
        internal UInt64 Address
        {
            get
            {
                return m_address;
            }
            set
            {
                m_address = value;
            }
        }

        /// <summary>
        /// Gets the file the current HDF object is belonging to.
        /// </summary>
        /// <value>The file the current HDF object is belonging to.</value>
        public H5File File
        {
            get
            {
                return m_file;
            }
            internal set
            {
                m_file = value;
            }
        }

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="H5Object"/> class.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="path">The path.</param>
        protected H5Object(H5File file, String path)
        {
            m_path = path;
            m_file = file;
            // Objects without a file get their creation context right away and are not bound to
            // any HDF5 file.
            if (file == null)
                m_constructionContext = new ILCreationContext();
        }
        #endregion constructor

        #region Create
        /// <summary>
        /// Initializes a new instance of a HDF5 object.
        /// </summary>
        /// <typeparam name="T">The type of the HDF5 object. Supported types are: H5Group, H5Dataset, H5Datatype. </typeparam>
        /// <param name="File">The file.</param>
        /// <param name="path">The path inside the HDF5 file.</param>
        /// <param name="type">The type of the H5 object: Dataset, Group or commited datatype</param>
        /// <returns>A new instance of all derived H5 objects except Attributes.</returns>
        protected static T Create<T>(H5File File, String path, Layer_I.H5O.type_t type = Layer_I.H5O.type_t.H5O_TYPE_UNKNOWN) where T : H5Object
        {
            try
            {
                // With an explicit type, the object class comes from the switch and T only casts
                // it; a mismatching T gives null, not an exception.
                if (type != Layer_I.H5O.type_t.H5O_TYPE_UNKNOWN)  
                {
                    switch (type)
                    {
                        case (Layer_I.H5O.type_t.H5O_TYPE_GROUP):
                            return (new H5Group(File, path)) as T;

                        case Layer_I.H5O.type_t.H5O_TYPE_DATASET:
                            return (new H5Dataset(File, path)) as T;

                        case Layer_I.H5O.type_t.H5O_TYPE_NAMED_DATATYPE:
                            return (new H5Datatype(File, path)) as T;

                        default:
                            throw new H5Exception("Unable to create a HDF5 object of the requested type. The type is currently not supported.");
                    }
                }
                else
                {
                    // Requires T to have a constructor taking (H5File, String); when it is
                    // missing, MissingMethodException is caught and null is returned.
                    return Activator.CreateInstance(typeof(T), new Object[] { File, path }) as T;
                }
            }
            catch (MissingMethodException) { return default(T); }
        }
        #endregion Create

        #region Equality and unequality
        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
        /// <returns>
        /// 	<c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            H5Object other = obj as H5Object;
            // Equality uses path and file ID only; the object type is not compared. Objects without
            // a file are equal only to objects without a file at the same path.
            return !Object.Equals(other,null) && (other.Path == this.Path
                && (Object.ReferenceEquals(other.File, this.File)
                    || (!Object.Equals(other.File, null) && !Object.Equals(this.File, null) && other.File.ID == this.File.ID)));
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override int GetHashCode()
        {
            // The hash includes H5Type while Equals does not, so equal objects of different types
            // would hash differently.
            return this.Path.GetHashCode() ^ this.File.ID.GetHashCode() ^ this.H5Type.GetHashCode() ;
        }

        public static bool operator ==(H5Object obj1, H5Object obj2)
        {
            // Object.Equals is used instead of == so that this operator does not call itself.
            if (!Object.Equals(obj1, null) && !Object.Equals(obj2, null))
                return obj1.Equals(obj2);
            else //(one object is null)
                return !(Object.Equals(obj1, null) ^ Object.Equals(obj2, null));
        }

        public static bool operator !=(H5Object obj1, H5Object obj2)
        {
            if (!Object.Equals(obj1, null) && !Object.Equals(obj2, null)) // both are not null
                return !obj1.Equals(obj2);
            else
                return !(Object.Equals(obj1, null) && Object.Equals(obj2, null));
        }
        #endregion Equality and unequality

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return this.Path + " " + this.H5Type.ToString();
        }
    }
}
