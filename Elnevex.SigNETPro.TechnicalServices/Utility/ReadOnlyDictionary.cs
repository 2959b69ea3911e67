using System.Collections.Generic;

namespace Elnevex.SigNETPro.TechnicalServices.Utility
{
    /// <summary>
    /// A read-only view of a dictionary that the managers hand out instead of their own.
    /// </summary>
    public class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
    {
        public ReadOnlyDictionary(Dictionary<TKey, TValue> dictionary) : base(dictionary)
        {
        }
    }
}
