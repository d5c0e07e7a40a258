// Namespaces that the files of this part import without using anything from them: each needs to be declared.
namespace ILNumerics.Accelerator.Intermediate { }
namespace ILNumerics.Accelerator.Intermediate.Writer { }
namespace ILNumerics.Accelerator.Types { }
namespace ILNumerics.Memory { }
namespace ILNumerics.Storage { }
namespace ILNumerics.Compute { }
namespace ILNumerics.Compute.Wrapper { }
namespace ILNumerics.Core.Arrays.Linq { }
namespace ILNumerics.Core.Arrays.Misc { }
namespace ILNumerics.Core.Comparers { }
namespace ILNumerics.Core.ComputeLayer { }
namespace ILNumerics.Core.ComputeLayer.OpenCL { }
namespace ILNumerics.Core.DataProcessing { }
namespace ILNumerics.Core.Logging.Datasets { }
namespace ILNumerics.Core.Runtime { }

namespace ILNumerics.Core
{
    // Target of the alias TypeConverter, which ZerosNode.cs declares and does not use.
    internal static class TypeConverter { }
}

namespace ILNumerics.Misc.Text
{
    public static class StringExtensions
    {
        /// <summary>Formats <paramref name="format"/> with <paramref name="args"/> (string.Format).</summary>
        public static string Build(this string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}
