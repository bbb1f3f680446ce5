namespace MiroMex.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using MiroMex.Def;
    using MiroMex.Utility;

    /// <summary>
    /// List up all objects of the parent object
    /// </summary>
    public static class ObjectOutlineHelper
    {
        /// <summary>
        /// GetAllObjectList
        /// Add all elements to the list
        /// </summary>
        /// <typeparam name="T">
        /// Type of argument
        /// </typeparam>
        /// <param name="source">
        /// Objects to be added to list
        /// </param>
        /// <returns>
        /// list
        /// </returns>
        public static List<T> GetAllObjectList<T>(this T source) where T : ObjectOutline
        {
            // The result always starts with the source itself, followed by its descendants in
            // depth-first, pre-order order.
            var list = new List<T>();
            list.Add(source); // include myself

            if (source.ObjectOutlineChildren == null || !source.ObjectOutlineChildren.Any())
            {
                // With no children, the result is just the source.
                return list;
            }

            // The delegate is declared null first and assigned after, so the lambda can call
            // itself recursively through the variable.
            Action<IEnumerable<T>> search = null;
 
            // internal function
            search = new Action<IEnumerable<T>>(collection =>
            {
                foreach (var item in collection)
                {
                    // A reference-equality scan keeps duplicates out: a node reachable through two
                    // parents is listed once. Each node costs a scan of the whole list, so the
                    // total is quadratic in tree size. The recursion into children still runs for
                    // repeated nodes, so a cycle in the tree never terminates.
                    if (!list.Any(o => o == item))
                    {
                        list.Add(item);
                    }

                    if (item.ObjectOutlineChildren != null && item.ObjectOutlineChildren.Any())
                    {
                        // Each child is cast to T. A child whose runtime type is not T throws
                        // InvalidCastException when enumerated.
                        search(item.ObjectOutlineChildren.Select(o => (T)o));
                    }
                }
            });
            
            search(source.ObjectOutlineChildren.Select(o => (T)o));
            return list;
        }
    }
}
