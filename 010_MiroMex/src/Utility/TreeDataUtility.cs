/*
 * Recursive helpers for a tree that is given only through a child selector. One flattens the nodes
 * into a list; the other builds a converted copy by converting each node and passing its converted
 * children to a registration callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiroMex.Utility
{
    public static class TreeDataUtility
    {

        /// <summary>
        /// 再帰的にすべてのノードを取得します
        /// </summary>
        public static IReadOnlyCollection<T> GetDatasTreeStruct<T>(IEnumerable<T> source, Func<T, IEnumerable<T>> getChildren)
        {
            var resultList = new List<T>();

            // The delegate is declared null first so the lambda can call itself, and the recursion
            // depth follows the tree depth.
            Action<IEnumerable<T>> searchAction = null;
            searchAction = items =>
            {
                items.ForEach(item =>
                {
                    resultList.AddDistinct(item);
                    getChildren(item).HasValueAction(x => searchAction(x));
                });
            };
            searchAction(source);

            return resultList;
        }

        /// <summary>
        /// 再帰的に型を変換します
        /// </summary>
        public static TResult ConvertTreeData<TSource, TResult>(TSource source, Func<TSource, TResult> convertor, Func<TSource, IEnumerable<TSource>> getChildren, Action<TResult, IEnumerable<TResult>> registerChildren)
        {
            Func<TSource, TResult> convertFunc = null;
            convertFunc = parent =>
            {
                var convParent = convertor(parent);
                // The children are passed as a deferred Select, so they are converted only when
                // registerChildren enumerates it, and converted again on every later enumeration.
                getChildren(parent).HasValuesAction(x => registerChildren(convParent, x.Select(c => convertFunc(c))));
                return convParent;
            };

            return convertFunc(source);
        }

    }
}
