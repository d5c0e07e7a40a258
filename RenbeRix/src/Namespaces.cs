// Namespaces that files of this part import without using a member of them.
namespace RenbeRix.Internal
{
    internal static class NamespacePlaceholder { }
}

namespace ILNumerics.Core.Platforms
{
    internal static class RenbeRixNamespacePlaceholder { }
}
