namespace Elnevex.SigNETPro.TechnicalServices.DatabaseManager
{
	/// <summary>
	/// Holds the namespace-level documentation and has no runtime role.
	/// </summary>
	internal class NamespaceDoc
	{
		public NamespaceDoc()
		{
		}
	}
}
