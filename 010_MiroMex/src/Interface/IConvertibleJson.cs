namespace MiroMex.Interface
{
    /// <summary>
    /// JsonConvert系の変換を行うためのインターフェイスです
    /// 変換結果を明確にするためにコードに記載しています。
    /// </summary>
    public interface IConvertibleJson<T>
    {
        /// <summary>
        /// デシリアライズしたモデルをプロパティにセットする
        /// </summary>
        /// <param name="deserializeModel"></param>
        void SetDeserializeValue(T deserializeModel);
    }
}
