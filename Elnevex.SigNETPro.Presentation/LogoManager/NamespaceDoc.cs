namespace Elnevex.SigNETPro.Presentation.LogoManager
{
    /// <summary> 
    /// Summary description for Presentation Namespace.	
    /// </summary> 
    class NamespaceDoc
    {
		
	}
}
