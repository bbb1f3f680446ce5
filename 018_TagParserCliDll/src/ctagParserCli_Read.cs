/*
 * Holds a library handle and a reader interface pointer. The private destroy and both branches of
 * Dispose(bool) call Destroy, so every disposal route ends in Destroy, after which public Dispose
 * suppresses finalization.
 */
using System;
using System.Runtime.ExceptionServices;
using Microsoft.VisualC;

namespace TagParserCliDll
{
    public partial class CTagParserCli_Read : IDisposable
    {

        /// <summary>
        /// TagParserDll用ハンドル
        /// </summary>
        private unsafe HINSTANCE__* m_hdll;

        /// <summary>
        /// TagParser用オブジェクト
        /// </summary>
        private unsafe ITAGPARSER_Read* m_pcTagParserRead;
        
        private void destroy()
        {
            Destroy();
        }

        /// <summary>
        /// 解放要求
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool t)
        {
            // Both branches call Destroy, so the flag does not change what is released.
            if(t)
            {
                Destroy();
            }
            else
            {
                Destroy();
            }
        }
        
        /// <summary>
        /// メモリ解放要求
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
