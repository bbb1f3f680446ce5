using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// A list of <typeparamref name="TItem"/> objects that callers see as a
    /// <typeparamref name="TCollectionInterface"/> of <typeparamref name="TInterface"/> items.
    /// </summary>
    public abstract class ListBase<TItem, TInterface, TCollectionInterface> : Collection<TItem>, IEnumerable<TInterface>
        where TItem : TInterface
        where TCollectionInterface : IEnumerable<TInterface>
    {
        IEnumerator<TInterface> IEnumerable<TInterface>.GetEnumerator()
        {
            foreach (TItem item in this)
            {
                yield return item;
            }
        }
    }
}
