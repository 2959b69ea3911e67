#region Namespace Doc
namespace Elnevex.SigNETPro.UIServices.ClientUserManager
{
    /// <summary>
    /// Summary description for NamespaceDoc.
    /// </summary>
    internal class NamespaceDoc
    {
        /// <summary>
        /// Exists only to carry the namespace summary; holds no state.
        /// </summary>
        public NamespaceDoc()
        {
		}
    }
}
#endregion
