/*
 * String extension helpers: a substring that clamps its bounds instead of throwing, a
 * case-insensitive ordinal comparison, exact-format date parsing that returns null on failure,
 * null-to-empty replacement, and wrapping with a delimiter.
 */
using System;
using System.Linq;

namespace MiroMex.Utility
{
    /// <summary>
    /// 文字関連のユーティリティクラス
    /// </summary>
    public static class StringUtility
    {

        /// <summary>
        /// 安全に文字列を切り取ります
        /// </summary>
        /// <param name="source">元となる文字列</param>
        /// <param name="startIndex">開始位置</param>
        /// <returns></returns>
        public static string SubstringSafe(this string source, int startIndex)
        {
            // Passing the full length as the count takes everything from startIndex to the end,
            // because the end index is clamped to the last character.
            return source.SubstringSafe(startIndex, source.Length);
        }

        /// <summary>
        /// 安全に文字列を切り取ります
        /// </summary>
        /// <param name="source">元となる文字列</param>
        /// <param name="startIndex">開始位置</param>
        /// <param name="length">抽出長さ</param>
        /// <returns></returns>
        public static string SubstringSafe(this string source, int startIndex, int length)
        {
            // A null source throws here. A non-positive length, or a start at or past the end,
            // gives an empty string.
            if (0 >= length || startIndex >= source.Length)
            {
                return string.Empty;
            }

            // The pair holds an inclusive start and end index, so start 2 with length 3 gives [2,
            // 4].
            var indexs = new[]
            {
                startIndex,
                startIndex + ToIndex(length),
            };

            int MaxValue = ToIndex(source.Length);
            int MinValue = 0;

            if (indexs[0] > indexs[1])
            {
                return string.Empty;
            }

            // Both indexes are clamped to 0..Length-1. On "abcdef", start -2 with length 3 goes
            // [-2, 0] → [0, 0] → "a", and start 4 with length 10 goes [4, 13] → [4, 5] → "ef".
            foreach (int i in Enumerable.Range(0, indexs.Length))
            {
                indexs[i] = (indexs[i] > MaxValue) ? MaxValue : indexs[i];
                indexs[i] = (indexs[i] < MinValue) ? MinValue : indexs[i];
            }

            // ToLength turns the inclusive span back into a count, so [2, 4] on "abcdef" gives
            // Substring(2, 3) = "cde".
            return source.Substring(indexs[0], (indexs[1] - indexs[0]).ToLength());
        }

        /// <summary>
        /// 位置数値の数値レンジを合せます
        /// </summary>
        private static int ToIndex(this int source) => (source >= 1) ? source - 1 : 0;

        /// <summary>
        /// 長さ数値の数値レンジを合せます
        /// </summary>
        private static int ToLength(this int source) => source + 1;

        /// <summary>
        /// 大文字小文字を無視して文字列を比較します
        /// </summary>
        public static bool EqualsOrdinalIgnoreCase(this string source, string value) => source.Equals(value, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// 日時変換可能か判定
        /// </summary>
        public static DateTime? ToDateTime(this string value, string format = "yyyy/MM/dd H:mm:ss", IFormatProvider provider = null)
        {
            // Any exception, including a null value or text that does not match format, becomes
            // null. A null provider makes ParseExact use the current culture.
            try
            {
                return DateTime.ParseExact(value, format, provider);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 文字列が空であれば、空文字列を取得します
        /// </summary>
        public static string ValueOrEmpty(this string source) => source ?? string.Empty;

        /// <summary>
        /// 文字列を任意文字で囲みます
        /// </summary>
        /// <param name="source"></param>
        /// <param name="wrapChar"></param>
        /// <returns></returns>
        public static string Wrap(this string source, string wrapChar) => $"{wrapChar}{source}{wrapChar}";


    }
}
