/*
 * Holds the documentation placeholder class for the Localization namespace.
 */
namespace Elnevex.SigNETPro.UIServices.Localization
{
    internal class NamespaceDoc
    {
    }
}
