using System;
using System.Collections.Generic;
using System.Linq;

namespace MiroMex.Utility
{
    /// <summary>
    /// 共通処理
    /// </summary>
    public static class CommonUtility
    {
        /// <summary>
        /// 値が存在する場合に、指定した処理を実行する
        /// </summary>
        /// <typeparam name="T">チェック値型</typeparam>
        /// <param name="value">チェック値</param>
        /// <param name="executeAction">実行処理</param>
        public static void HasValueAction<T>(this T value, Action<T> executeAction)
        {
            // The check compares against default(T). A value type at its default, such as 0 or
            // false, is skipped just like null.
            if (!object.Equals(default(T), value))
            {
                executeAction(value);
            }
        }

        /// <summary>
        /// 値が存在する場合に、指定した処理を実行する
        /// </summary>
        /// <typeparam name="T">チェック値型</typeparam>
        /// <param name="values">チェック値</param>
        /// <param name="exrcuteAction">実行処理</param>
        public static void HasValuesAction<T>(this IEnumerable<T> values, Action<IEnumerable<T>> exrcuteAction)
        {
            // Any() starts enumerating, so a lazy sequence is enumerated once here and again by
            // the action.
            if (values != null && values.Any())
            {
                exrcuteAction(values);
            }
        }

        /// <summary>
        /// 値が存在する場合に、指定した処理を実行(値の戻値あり)
        /// </summary>
        /// <typeparam name="TValue">チェック値型</typeparam>
        /// <typeparam name="TResult">戻り値</typeparam>
        /// <param name="value">チェック値</param>
        /// <param name="executeFunction">実行処理</param>
        /// <returns>戻り値</returns>
        public static TResult HasValueFunc<TValue, TResult>(this TValue value, Func<TValue, TResult> executeFunction) where TValue : class
        {
            // The class constraint makes this a plain null check. The non-null value is passed to
            // the function unchanged.
            return HasValueFuncProc(value, executeFunction);
        }

        /// <summary>
        /// 値が存在する場合に、指定した処理を実行(値の戻値あり)
        /// </summary>
        /// <typeparam name="TValue">チェック値型</typeparam>
        /// <typeparam name="TResult">戻り値</typeparam>
        /// <param name="value">チェック値</param>
        /// <param name="executeFunction">実行処理</param>
        /// <returns>戻り値</returns>
        /// <remarks>ToList()[0]的な存在チェックはここに渡して実行</remarks>
        static TResult HasValueFuncProc<TValue, TResult>(TValue value, Func<TValue, TResult> executeFunction)
        {
            if (!object.Equals(default(TValue), value))
            {
                return executeFunction(value);
            }
            // When the value is null, the result is default(TResult) and the function is never
            // called.
            return default(TResult);
        }
    }
}
