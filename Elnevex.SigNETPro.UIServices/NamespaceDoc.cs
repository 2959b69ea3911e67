/*
 * Declares an empty internal class with no members in the UIServices namespace.
 */
namespace Elnevex.SigNETPro.UIServices
{
    class NamespaceDoc
    {
    }
}
