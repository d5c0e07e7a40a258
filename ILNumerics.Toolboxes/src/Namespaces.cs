// Namespaces that the toolbox files import without using anything from them: each needs to be declared.
namespace ILNumerics.NumericExtensions { }
namespace ILNumerics.LSG { }
namespace ILNumerics.Exceptions { }
namespace ILNumerics.Core.Factorization { }
namespace ILNumerics.Core.Diagnostics { }
