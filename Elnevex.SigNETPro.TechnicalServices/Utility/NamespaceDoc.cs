namespace Elnevex.SigNETPro.TechnicalServices.Utility
{
    /// <summary>
    /// Primary entry point for consumers of the technical services library. Holds
    /// shared code used by all other library classes
    /// </summary>
    /// <remarks>
    /// <P>It is split into parts that each handle a specific task/concern.</P>
    /// <P>These can be instantiated but do not expose other objects</P>
    /// <P>There is a general startup objects that exposes common methods and properties</P>
    /// </remarks>
    class NamespaceDoc
    {
    }
}
