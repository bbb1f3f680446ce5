/*
 * Holds the registered caches and pushes the setting value to each of them whenever CacheSettings
 * is assigned. A cache registered after an assignment keeps EnabledCache false until the next
 * assignment. Disposing the manager disposes every registered cache.
 */
using System.Collections.Generic;

using MiroMex.Def.common;
using MiroMex.Core;

namespace IQAPSVNService.Caches
{
    /// <summary>
    /// キャッシュを管理するクラス
    /// </summary>
    internal sealed class SVNServiceCacheManager : FENREVIAClassBase
    {
        /// <summary>
        /// 管理対象のキャッシュ機能リスト
        /// </summary>
        private readonly List<SVNServiceCacheBase> m_caches = new List<SVNServiceCacheBase>();
        private SvnServiceManagerCache m_cacheSettings;

        /// <summary>
        /// キャッシュ設定
        /// </summary>
        internal SvnServiceManagerCache CacheSettings
        {
            get { return m_cacheSettings; }
            set
            {
                m_cacheSettings = value;
                // Each assignment re-evaluates every cache, even when the value has not changed,
                // and clears any cache that ends up disabled.
                UpdateCacheSettings();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                foreach (var cache in m_caches)
                {
                    cache.Dispose();
                }   
            }
            // The list is emptied in both cases, but the caches themselves are disposed only when
            // disposing is true.
            m_caches.Clear();

            base.Dispose(disposing);
        }

        /// <summary>
        /// キャッシュ設定を更新する
        /// </summary>
        private void UpdateCacheSettings()
        {
            foreach (var cache in m_caches)
            {
                cache.UpdateCacheSetting(CacheSettings);
            }
        }

        /// <summary>
        /// キャッシュ対象クラスを登録する
        /// </summary>
        /// <typeparam name="T">対象クラス</typeparam>
        /// <param name="registerClass">登録対象</param>
        public void RegisterCacheClass<T>(T registerClass) where T : SVNServiceCacheBase
        {
            m_caches.Add(registerClass);
        }
	}
}
