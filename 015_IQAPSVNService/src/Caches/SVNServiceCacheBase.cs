/*
 * Provides in-memory caches that each switch on or off according to one flag within a shared
 * setting value. The base class keeps the flag a cache answers to and sets EnabledCache from
 * whatever setting value is passed to UpdateCacheSetting, clearing the cache when it ends up
 * disabled. SVNServiceCache stores entries in a dictionary and passes every key through ConvertKey
 * before both reads and writes. The path-keyed variant upper-cases keys, so paths that differ only
 * in letter case share one entry.
 */
using System.Collections.Generic;

using MiroMex.Def.common;
using MiroMex.Core;

namespace IQAPSVNService.Caches
{

    /// <summary>
    /// キャッシュ機能の基底クラス
    /// </summary>
    internal abstract class SVNServiceCacheBase : FENREVIAClassBase
    {
        /// <summary>
        /// The flag (or flags) this cache needs; HasFlag is true only when every bit of it is also
        /// set in the incoming settings.
        /// </summary>
        private readonly SvnServiceManagerCache m_cacheSetting;

        /// <summary>
        /// Starts false, so AddCache stores nothing until UpdateCacheSetting has been called with a
        /// matching setting.
        /// </summary>
        protected bool EnabledCache { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cacheSetting">対象するキャッシュ設定</param>
        public SVNServiceCacheBase(SvnServiceManagerCache cacheSetting)
        {
            this.m_cacheSetting = cacheSetting;
        }

        /// <summary>
        /// キャッシュ設定を更新する
        /// </summary>
        /// <param name="cacheSettings">更新するキャッシュ設定</param>
        public void UpdateCacheSetting(SvnServiceManagerCache cacheSettings)
        {
            // Example: if this cache's flag is B and the settings passed in are A|B, the cache is
            // enabled; with A alone it is disabled.
            EnabledCache = cacheSettings.HasFlag(m_cacheSetting);

            if (!EnabledCache) 
            {
                // ReadCache does not check EnabledCache, so clearing here is what stops entries
                // stored earlier from being returned while disabled.
                CacheClear();
            }
        }


        protected abstract void CacheClear();

    }


    /// <summary>
    /// SVN キャッシュクラス
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    internal class SVNServiceCache<TKey,TValue> : SVNServiceCacheBase
    {
        private readonly Dictionary<TKey, TValue> m_cache = new Dictionary<TKey, TValue>();

        public SVNServiceCache(SvnServiceManagerCache cacheSetting)
            : base(cacheSetting)
        {
        }

        /// <summary>
        /// Entries are dropped whether or not disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            m_cache.Clear();

            base.Dispose(disposing);
        }

        /// <summary>
        /// キャッシュから読み込み
        /// </summary>
        /// <param name="key">取得キー</param>
        /// <param name="value">取得データ</param>
        /// <returns>取得の成功/失敗</returns>
        public bool ReadCache(TKey key , out TValue value)
        {
            // The key is normalized the same way as in AddCache, so both methods address the same
            // entry.
            TKey convKey = ConvertKey(key);

            bool result = m_cache.ContainsKey(convKey);
            // On a miss the out value is default(TValue), for example null or 0.
            value = result ? m_cache[convKey] : default(TValue);

            return result;
        }

        /// <summary>
        /// キャッシュに保存
        /// </summary>
        /// <param name="key">書き込みキー</param>
        /// <param name="value">書き込むバリュー</param>
        /// <returns></returns>
        public void AddCache(TKey key, TValue value)
        {
            if (!EnabledCache)
                return;

            TKey convKey = ConvertKey(key);

            // An existing key is overwritten, because Dictionary.Add would throw ArgumentException
            // on a duplicate key.
            if (m_cache.ContainsKey(convKey))
            {
                m_cache[convKey] = value;
                return;
            }

            m_cache.Add(convKey, value);
        }



        /// <summary>
        /// キャッシュをクリアする
        /// </summary>
        protected override void CacheClear()
        {
            m_cache.Clear();
        }

        /// <summary>
        /// Returns the key unchanged by default; subclasses override it to normalize keys.
        /// </summary>
        protected virtual TKey ConvertKey(TKey key)
        {
            return key;
        }
    }


    /// <summary>
    /// パスをキーとして利用するキャッシュ クラス
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    internal sealed class SVNServiceCachePathKey<TValue> : SVNServiceCache<string, TValue>
    {
        public SVNServiceCachePathKey(SvnServiceManagerCache cacheSetting)
            : base(cacheSetting )
        {
        }

        protected override string ConvertKey(string key)
        {
                // ToUpper uses the current culture; a null key throws NullReferenceException here.
                return key.ToUpper();
        }
    }
}
