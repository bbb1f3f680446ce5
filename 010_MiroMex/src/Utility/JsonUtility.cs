/*
 * Converts objects to and from JSON text with DataContractJsonSerializer over UTF-8 memory
 * streams. The public methods accept only types implementing IConvertibleJson<T>. Each delegates
 * to a private helper that catches every exception and reports failure as an empty string or
 * default(T). ReadJson copies a parsed result into an existing object through SetDeserializeValue.
 */
using MiroMex.Interface;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace MiroMex.Utility
{
    public static class JsonUtility
    {
        /// <summary>
        /// JSONへのシリアライズ
        /// </summary>
        /// <typeparam name="T">JSON変換クラス</typeparam>
        /// <param name="source">JSON変換対象データクラス</param>
        /// <returns>JSON文字列</returns>
        /// <remarks>IConvertibleJson(JSON変換対象データのクラスが実装するIF)を使用するのはTに制約を持たす為</remarks>
        public static string ToJson<T>(this T source) where T : IConvertibleJson<T>
        {
            return SerializeProc(source);
        }

        /// <summary>
        /// JSON文字列をJSON変換クラス[T]に
        /// </summary>
        /// <param name="jsonCode">JSON文字列</param>
        /// <typeparam name="T">JSON変換クラス[T]</typeparam>
        public static T Desirialize<T>(string jsonCode) where T : IConvertibleJson<T>
        {
            return DesirializeProc<T>(jsonCode);
        }

        /// <summary>
        /// JSON文字列をJSON変換クラスにする
        /// </summary>
        /// <param name="jsonCode">JSON文字列</param>
        /// <returns>JSON変換クラス</returns>
        static T DesirializeProc<T>(string jsonCode)
        {
            try
            {
                // A null jsonCode makes GetBytes throw, and the catch turns that into default(T),
                // just as it does for malformed JSON.
                MemoryStream mst = new MemoryStream(Encoding.UTF8.GetBytes(jsonCode));
                mst.Position = 0;
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                // For a class T the failure result is null, which ReadJson relies on to return
                // false.
                return (T)serializer.ReadObject(mst);
            }
            catch
            {
                // 変換できない内容がはいっている場合は既定値を返す
                return default(T);
            }
        }

        static string SerializeProc<T>(T serializeModel)
        {
            try
            {
                MemoryStream mstJson = new MemoryStream();
                DataContractJsonSerializer dataJson = new DataContractJsonSerializer(typeof(T));
                dataJson.WriteObject(mstJson, serializeModel);
                // Writing leaves the stream positioned at its end; rewinding lets ReadToEnd return
                // the whole text instead of an empty string.
                mstJson.Position = 0;
                StreamReader srReadJson = new StreamReader(mstJson, Encoding.UTF8);
                return srReadJson.ReadToEnd();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// JSON文字列を自身に読み込む
        /// </summary>
        /// <param name="jsonCode">JSON文字列</param>
        /// <returns>設定可否</returns>
        /// <remarks>読み込んだ結果nullの場合を想定する為、戻り値にて可否チェック</remarks>
        public static bool ReadJson<T>(this T source, string jsonCode) where T : IConvertibleJson<T>
        {
            var deserializeModel = DesirializeProc<T>(jsonCode);
            // The parsed object reaches SetDeserializeValue only when it is non-default, so a
            // failed parse leaves source untouched.
            CommonUtility.HasValueAction(deserializeModel, (x) => source.SetDeserializeValue(x));
            // For example, jsonCode "{" fails to parse, nothing is copied, and the method returns
            // false.
            return !(null == deserializeModel);
        }

    }
}
