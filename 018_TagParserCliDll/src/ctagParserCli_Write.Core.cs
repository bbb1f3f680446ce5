using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace TagParserCliDll
{
    public partial class CTagParserCli_Write
    {
        /// <summary>
        /// iFormat and strLanguage go into the file's TAGFILE line.
        /// </summary>
        public unsafe CTagParserCli_Write(int iFormat, string strLanguage, string strFilePath)
        {
            ITAGPARSER_WriteInfo* pcTmp;
            // The core is built into this library, so m_hdll holds no loaded DLL.
            m_hdll = null;
            pcTmp = (ITAGPARSER_WriteInfo*)Marshal.AllocHGlobal(sizeof(ITAGPARSER_WriteInfo));
            pcTmp->Construct(iFormat, strLanguage, strFilePath);
            m_pcTagParserWrite = pcTmp;
        }

        /// <summary>
        /// 新規書き込み: writes a new tag file holding the given parts.
        /// </summary>
        public unsafe uint Write(List<STTagParserPartInfo> cPartInfoList)
        {
            return m_pcTagParserWrite->Write(cPartInfoList, false);
        }

        /// <summary>
        /// ロードして書き込む: loads the tag file, replaces or adds the given parts and writes it back.
        /// </summary>
        public unsafe uint UpdateForMAP(List<STTagParserPartInfo> cPartInfoList)
        {
            return m_pcTagParserWrite->Write(cPartInfoList, true);
        }

        public unsafe void Destroy()
        {
            if (null != m_pcTagParserWrite)
            {
                m_pcTagParserWrite->Destroy();
                Marshal.FreeHGlobal((IntPtr)m_pcTagParserWrite);
                m_pcTagParserWrite = null;
            }
        }
    }
}
