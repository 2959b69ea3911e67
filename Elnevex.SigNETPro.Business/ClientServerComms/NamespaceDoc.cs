namespace Elnevex.SigNETPro.Business.ClientServerComms
{
    /// <summary>
    /// empty NamespaceDoc class used for documetation tool
    /// </summary>
    class NamespaceDoc
    {
        //empty namespace docs
    }
}
