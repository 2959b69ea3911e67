namespace Elnevex.SigNETPro.TechnicalServices.UserManagement
{
    /// <summary>
    /// Namespace for the user management classes.
    /// </summary>
    internal class NamespaceDoc
    {
    }
}
