// Stand-in for Microsoft.Xna.Framework.Net, which MonoGame does not have. The code imports the
// namespace and uses none of its types; a namespace only exists with a type in it, so it holds
// one empty placeholder.
namespace Microsoft.Xna.Framework.Net
{
    internal static class NetPlaceholder
    {
    }
}
