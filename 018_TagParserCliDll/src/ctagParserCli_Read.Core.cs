using System;
using System.Runtime.InteropServices;

namespace TagParserCliDll
{
    /// <summary>
    /// 解析読込用クラス: reads the sections of one read kind ("TAG1": management, object and cache
    /// sections; "TAG2": management and object sections) from a tag file.
    /// </summary>
    public partial class CTagParserCli_Read
    {
        public unsafe CTagParserCli_Read(string strFilePath, string strTagType)
        {
            ITAGPARSER_Read* pcTmp;
            // The core is built into this library, so m_hdll holds no loaded DLL.
            m_hdll = null;
            pcTmp = (ITAGPARSER_Read*)Marshal.AllocHGlobal(sizeof(ITAGPARSER_Read));
            pcTmp->Construct(strFilePath, strTagType);
            m_pcTagParserRead = pcTmp;
        }

        /// <summary>
        /// 読込: RETURN_TAG_SUCCESS (0xF30AE000) or a TAGPARSER_RESULT error code.
        /// </summary>
        public unsafe uint Read()
        {
            return m_pcTagParserRead->Read();
        }

        /// <summary>
        /// 読込結果取得: fills cTagFileInfo with the sections read, replacing what it held.
        /// </summary>
        public unsafe void GetTagFileInfo(CTagParserCli_TagFileInfo cTagFileInfo)
        {
            m_pcTagParserRead->GetTagFileInfo(cTagFileInfo.GetCppPointer());
        }

        public unsafe void Destroy()
        {
            if (null != m_pcTagParserRead)
            {
                m_pcTagParserRead->Destroy();
                Marshal.FreeHGlobal((IntPtr)m_pcTagParserRead);
                m_pcTagParserRead = null;
            }
        }
    }
}
