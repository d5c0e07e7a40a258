namespace ILNumerics.IO.HDF5 {
    /// <summary>Specifies the permanent storage format for datasets of character strings.</summary>
    public enum StringEncoding {
	    /// <summary>
	    /// No explicit values, so inserting members shifts any stored numeric values.
	    /// </summary>
	    ASCII,
	    UTF8
    }

    /// <summary>Specifies the padding of character strings stored in datasets.</summary>
    public enum StringPadding {
	    /// <summary>
	    /// Order sets the numeric values; keep it stable when values are persisted.
	    /// </summary>
	    NULLTERM,
	    ZEROPAD,
	    SPACEPAD,
	    ERROR,
	    ROUNDTRIP
    }
}
