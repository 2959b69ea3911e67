namespace Elnevex.SigNETPro.UIServices.FormTemplates
{
    #region XML comments

///<Summary>
/// The namespace FormTemplates contains base classes for most of the forms found in SigNETPro. 
///</Summary>
///<remarks>The classes in this namespace are not abstract and as such can be instantiated directly.
/// The default behaviour of most of the classes is to simply display the required data and 
/// provide limited interfaces to implement programmer defined actions relation to user input.
/// </remarks>

    [System.Runtime.CompilerServices.CompilerGenerated]
    internal class NamespaceDoc
    {
    }

    #endregion
}
