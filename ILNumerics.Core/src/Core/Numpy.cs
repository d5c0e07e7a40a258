using System;

namespace ILNumerics
{
    /// <summary>
    /// How put treats indices outside the array: raise an error, wrap them around, or clip them to the ends.
    /// </summary>
    public enum PutModes
    {
        Raise,
        Wrap,
        Clip
    }
}

namespace ILNumerics.Core
{
    /// <summary>Optional feature sets of the library.</summary>
    public enum Feature
    {
        Numpy
    }

    /// <summary>Marks a member as part of an optional feature set.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Class)]
    public sealed class FeatureExtensionAttribute : Attribute
    {
        public FeatureExtensionAttribute(Feature feature) { Feature = feature; }

        public Feature Feature { get; }
    }
}
