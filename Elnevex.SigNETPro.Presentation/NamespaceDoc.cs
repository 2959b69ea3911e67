using System.Runtime.CompilerServices;

namespace Elnevex.SigNETPro.Presentation
{
	/// <summary>
	/// This class is used to comment the namespace 
	/// </summary>
	internal class NamespaceDoc
	{
	}
}
