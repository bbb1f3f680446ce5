/*
 * Holds a library handle and a writer interface pointer. The private destroy and Dispose(bool)
 * with either flag all call Destroy, and public Dispose then suppresses finalization.
 */
using System;
using System.Runtime.ExceptionServices;
using Microsoft.VisualC;

namespace TagParserCliDll
{
    /// <summary>
    /// 解析出力用クラス
    /// </summary>
    public partial class CTagParserCli_Write : IDisposable
    {
        private unsafe HINSTANCE__* m_hdll;
        private unsafe ITAGPARSER_WriteInfo* m_pcTagParserWrite;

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
            // The flag does not change behavior: both branches call Destroy.
            if (t)
            {
                Destroy();
            }
            else
            {
                Destroy();
            }
        }

        /// <summary>
        /// メモリ解放処理要求
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
