namespace Elnevex.SigNETPro.Business.Entity
{
    /// <summary>
    /// This namespace contains all the entities for the SigNETPro Namespace i.e. all the object representations 
    /// of the Xml request and response messages. 
    /// </summary>
    class NamespaceDoc
    {
    }
}
