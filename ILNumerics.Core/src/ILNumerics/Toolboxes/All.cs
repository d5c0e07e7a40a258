namespace ILNumerics.Toolboxes {

    /// <summary>Enumeration of distance metrics. Provides convinience in case the dist.. method gets too specific.</summary>
    public enum DistanceMetrics {
	    /// <summary>
	    /// Members carry no explicit values, so reordering them changes their numeric values.
	    /// </summary>
	    Euclidian_L2,	
	    Mahalanobis,	
	    Manhattan_L1,
	    Minkowski,	
	    Chebychev,	
	    Cosine,	    
	    Pearsons,	    
	    Hamming,	    
	    Jaccard,	    
	    Spearman	   
    }

    /// <summary>
    /// With User, the caller must supply the model structure.
    /// </summary>
    public enum EMInitializationMethod
    {
        /// <summary>
        /// Uses an initial kmeans clustering and takes the random k-fold cluster selections
        /// as initial model
        /// </summary>
        KMeans_random,
        /// <summary>
        /// Compute a regular Kmeans model and take the first K clusters as the EM model
        /// </summary>
        KMeans_firstK,
        /// <summary>
        /// Use a user supplied model structure
        /// </summary>
        User
    }
}
