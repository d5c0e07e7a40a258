// Namespaces that the segmenter's files import without using anything from them: each needs to be declared.
namespace ILNumerics.Accelerator.Segmenter.DataTypes { }
namespace ILNumerics.Accelerator.Segmenter.CodeAnalysis { }
namespace ILNumerics.Accelerator.Segmenter.Kernels { }
namespace ILNumerics.Accelerator.CodePreparation { }
namespace ILNumerics.Accelerator.Defaults { }
namespace ILNumerics.Accelerator.Disposal { }
namespace ILNumerics.Accelerator.Exceptions { }
namespace ILNumerics.Accelerator.ExecutionPlanning { }
namespace ILNumerics.Accelerator.Initialisation { }
namespace ILNumerics.Accelerator.LateBound { }
namespace ILNumerics.Accelerator.Providers { }
namespace ILNumerics.Accelerator.Utils { }
namespace ILNumerics.Accelerator.Messages {
    // CSharpSegmenter.Parse.cs imports this class with 'using static' and uses none of its members.
    internal static class ACClientCommonStrings { }
}
