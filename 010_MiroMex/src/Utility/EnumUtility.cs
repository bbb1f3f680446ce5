/*
 * Copies each value of enum type T into a list, casting each boxed value back to T.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiroMex.Utility
{

    /// <summary>
    /// Enumのユーティリティクラス
    /// </summary>
    public static class EnumUtility
    {

        /// <summary>
        /// 引数に渡されたEnum型を対象に、列挙したEnumの値を返します
        /// </summary>
        /// <typeparam name="T">Enum型</typeparam>
        /// <returns>指定したEnumの値を返却。</returns>
        /// <exception cref="ArgumentException">型パラメータにEnum型を設定しなかった場合</exception>
        public static IEnumerable<T> GetMembers<T>()
        {
            List<T> vals = new List<T>();
            // Enum.GetValues throws ArgumentException here when T is not an enum type.
            foreach (var val in Enum.GetValues(typeof(T)))
            {
                vals.Add((T)val);
            }

            // The caller receives the list itself, typed as a sequence.
            return vals.AsEnumerable();
        }
    }
}
