using System;
using System.Runtime.InteropServices;

namespace TagParserCliDll
{
    /// <summary>
    /// Result codes of the tag parser core (Read, Write, UpdateForMAP).
    /// </summary>
    public static class TAGPARSER_RESULT
    {
        public const uint RETURN_TAG_SUCCESS = 0xF30AE000;
        /// <summary>The tag file does not exist or cannot be opened.</summary>
        public const uint RETURN_TAG_ERROR_FILE_NOT_EXIST = 0xF30AE001;
        /// <summary>A section that the read asks for is not in the file.</summary>
        public const uint RETURN_TAG_ERROR_FILE_NOT_EXIST_SECTION = 0xF30AE002;
        /// <summary>The file is not in tag-file syntax.</summary>
        public const uint RETURN_TAG_ERROR_SYNTAX = 0xF30AE003;
        /// <summary>Unknown read kind (not TAG1 or TAG2), or no part list.</summary>
        public const uint RETURN_TAG_ERROR_PARAMETER = 0xF30AE004;
        /// <summary>The file cannot be written.</summary>
        public const uint RETURN_TAG_ERROR_WRITE = 0xF30AE005;
    }

    /// <summary>
    /// Module handle type of m_hdll. The core is built into this library, so no DLL is loaded and
    /// the handle stays null.
    /// </summary>
    public struct HINSTANCE__
    {
        public int unused;
    }

    /// <summary>
    /// A null-terminated UTF-16 string in native memory; a null buffer reads as "".
    /// </summary>
    public unsafe struct CTAGPARSER_String
    {
        private char* m_pszData;

        public void Construct()
        {
            m_pszData = null;
        }

        public void Set(string str)
        {
            Destroy();
            if (null != str)
            {
                m_pszData = (char*)Marshal.StringToHGlobalUni(str);
            }
        }

        public char* GetString()
        {
            return m_pszData;
        }

        public bool IsEqual(string str)
        {
            return new string(m_pszData) == str;
        }

        public void Destroy()
        {
            if (null != m_pszData)
            {
                Marshal.FreeHGlobal((IntPtr)m_pszData);
                m_pszData = null;
            }
        }
    }

    /// <summary>
    /// A growing array of pointers in native memory, kept in insertion (file) order.
    /// </summary>
    public unsafe struct CTAGPARSER_PtrArray
    {
        private void** m_ppData;
        private int m_iCount;
        private int m_iCapacity;

        public int Count
        {
            get { return m_iCount; }
        }

        public void* Get(int iIndex)
        {
            return m_ppData[iIndex];
        }

        public void Construct()
        {
            m_ppData = null;
            m_iCount = 0;
            m_iCapacity = 0;
        }

        public void Add(void* p)
        {
            if (m_iCount == m_iCapacity)
            {
                m_iCapacity = (0 == m_iCapacity) ? 8 : m_iCapacity * 2;
                m_ppData = (null == m_ppData)
                    ? (void**)Marshal.AllocHGlobal(m_iCapacity * sizeof(void*))
                    : (void**)Marshal.ReAllocHGlobal((IntPtr)m_ppData, (IntPtr)(m_iCapacity * sizeof(void*)));
            }
            m_ppData[m_iCount++] = p;
        }

        /// <summary>
        /// Frees the array itself; what the pointers point to is the owner's to free.
        /// </summary>
        public void Destroy()
        {
            if (null != m_ppData)
            {
                Marshal.FreeHGlobal((IntPtr)m_ppData);
            }
            Construct();
        }

        public static T* Alloc<T>() where T : unmanaged
        {
            return (T*)Marshal.AllocHGlobal(sizeof(T));
        }
    }

    /// <summary>
    /// Value of an item: its strings, and for a struct-typed data type item the part that defines
    /// the struct (owned by the section, not by the item).
    /// </summary>
    public unsafe struct CTAGPARSER_Value
    {
        public CTAGPARSER_PtrArray m_Strings;
        public CTAGPARSER_PartInfo* m_Children;

        public void Construct()
        {
            m_Strings.Construct();
            m_Children = null;
        }

        public void Add(string str)
        {
            m_Strings.Add((void*)Marshal.StringToHGlobalUni(str ?? string.Empty));
        }

        public int Count
        {
            get { return m_Strings.Count; }
        }

        public string Get(int iIndex)
        {
            return new string((char*)m_Strings.Get(iIndex));
        }

        public void Destroy()
        {
            for (int i = 0; i < m_Strings.Count; i++)
            {
                Marshal.FreeHGlobal((IntPtr)m_Strings.Get(i));
            }
            m_Strings.Destroy();
            m_Children = null;
        }
    }

    /// <summary>
    /// One item of an element: 1 label, 2 name, 3 category, 4 data type, 5 data, 6 unit, 7 align,
    /// 8 comment. DataType is 1 for plain text, 2 for a data type that names a struct.
    /// </summary>
    public unsafe struct CTAGPARSER_ItemInfo
    {
        public const int DATA_TYPE_TEXT = 1;
        public const int DATA_TYPE_STRUCT = 2;

        public int ItemType;
        public int DataType;
        public CTAGPARSER_Value Value;
        public CTAGPARSER_ElemInfo* Parent;

        public void Construct()
        {
            ItemType = 0;
            DataType = DATA_TYPE_TEXT;
            Value.Construct();
            Parent = null;
        }

        public CTAGPARSER_PartInfo* GetStructData()
        {
            return Value.m_Children;
        }
    }

    /// <summary>
    /// One element (a tag) of a part: its label and its items.
    /// </summary>
    public unsafe struct CTAGPARSER_ElemInfo
    {
        public CTAGPARSER_String Label;
        public CTAGPARSER_PartInfo* Parent;
        public CTAGPARSER_PtrArray m_Items;

        public void Construct()
        {
            Label.Construct();
            Parent = null;
            m_Items.Construct();
        }

        /// <summary>
        /// The item of the given type; when there is none, a new empty one if iCreate is not 0,
        /// else null.
        /// </summary>
        public CTAGPARSER_ItemInfo* Get(uint uiItemType, int iCreate)
        {
            CTAGPARSER_ItemInfo* pItem;
            for (int i = 0; i < m_Items.Count; i++)
            {
                pItem = (CTAGPARSER_ItemInfo*)m_Items.Get(i);
                if ((int)uiItemType == pItem->ItemType)
                {
                    return pItem;
                }
            }
            if (0 == iCreate)
            {
                return null;
            }
            pItem = CTAGPARSER_PtrArray.Alloc<CTAGPARSER_ItemInfo>();
            pItem->Construct();
            pItem->ItemType = (int)uiItemType;
            fixed (CTAGPARSER_ElemInfo* pThis = &this)
            {
                pItem->Parent = pThis;
            }
            m_Items.Add(pItem);
            return pItem;
        }

        public void Destroy()
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                CTAGPARSER_ItemInfo* pItem = (CTAGPARSER_ItemInfo*)m_Items.Get(i);
                pItem->Value.Destroy();
                Marshal.FreeHGlobal((IntPtr)pItem);
            }
            m_Items.Destroy();
            Label.Destroy();
        }
    }

    /// <summary>
    /// One part of a section: type, label, comment and its elements in file order.
    /// </summary>
    public unsafe struct CTAGPARSER_PartInfo
    {
        public int PartType;
        public CTAGPARSER_String Label;
        public CTAGPARSER_String Comment;
        public CTAGPARSER_SectionInfo* Parent;
        public CTAGPARSER_PtrArray m_Elems;

        public void Construct()
        {
            PartType = 0;
            Label.Construct();
            Comment.Construct();
            Parent = null;
            m_Elems.Construct();
        }

        public CTAGPARSER_ElemInfo* Get(string strLabel)
        {
            for (int i = 0; i < m_Elems.Count; i++)
            {
                CTAGPARSER_ElemInfo* pElem = (CTAGPARSER_ElemInfo*)m_Elems.Get(i);
                if (pElem->Label.IsEqual(strLabel))
                {
                    return pElem;
                }
            }
            return null;
        }

        public void Destroy()
        {
            for (int i = 0; i < m_Elems.Count; i++)
            {
                CTAGPARSER_ElemInfo* pElem = (CTAGPARSER_ElemInfo*)m_Elems.Get(i);
                pElem->Destroy();
                Marshal.FreeHGlobal((IntPtr)pElem);
            }
            m_Elems.Destroy();
            Label.Destroy();
            Comment.Destroy();
        }
    }

    /// <summary>
    /// One section of a tag file: type, label, comment and its parts in file order.
    /// </summary>
    public unsafe struct CTAGPARSER_SectionInfo
    {
        public int SectionType;
        public CTAGPARSER_String Label;
        public CTAGPARSER_String Comment;
        public CTAGPARSER_TagFileInfo* Parent;
        public CTAGPARSER_PtrArray m_Parts;

        public void Construct()
        {
            SectionType = 0;
            Label.Construct();
            Comment.Construct();
            Parent = null;
            m_Parts.Construct();
        }

        public CTAGPARSER_PartInfo* Get(string strLabel)
        {
            for (int i = 0; i < m_Parts.Count; i++)
            {
                CTAGPARSER_PartInfo* pPart = (CTAGPARSER_PartInfo*)m_Parts.Get(i);
                if (pPart->Label.IsEqual(strLabel))
                {
                    return pPart;
                }
            }
            return null;
        }

        public void Destroy()
        {
            for (int i = 0; i < m_Parts.Count; i++)
            {
                CTAGPARSER_PartInfo* pPart = (CTAGPARSER_PartInfo*)m_Parts.Get(i);
                pPart->Destroy();
                Marshal.FreeHGlobal((IntPtr)pPart);
            }
            m_Parts.Destroy();
            Label.Destroy();
            Comment.Destroy();
        }
    }

    /// <summary>
    /// The sections of a read tag file.
    /// </summary>
    public unsafe struct CTAGPARSER_TagFileInfo
    {
        public CTAGPARSER_PtrArray m_Sections;

        public void Construct()
        {
            m_Sections.Construct();
        }

        public CTAGPARSER_SectionInfo* Get(string strLabel)
        {
            for (int i = 0; i < m_Sections.Count; i++)
            {
                CTAGPARSER_SectionInfo* pSection = (CTAGPARSER_SectionInfo*)m_Sections.Get(i);
                if (pSection->Label.IsEqual(strLabel))
                {
                    return pSection;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the records with the sections of a read file.
        /// </summary>
        internal void Load(TagFileModel cFile)
        {
            Destroy();
            fixed (CTAGPARSER_TagFileInfo* pThis = &this)
            {
                foreach (TagSectionModel cSection in cFile.Sections)
                {
                    CTAGPARSER_SectionInfo* pSection = CTAGPARSER_PtrArray.Alloc<CTAGPARSER_SectionInfo>();
                    pSection->Construct();
                    pSection->SectionType = cSection.Type;
                    pSection->Label.Set(cSection.Label);
                    pSection->Comment.Set(cSection.Comment);
                    pSection->Parent = pThis;
                    m_Sections.Add(pSection);
                    foreach (TagPartModel cPart in cSection.Parts)
                    {
                        LoadPart(pSection, cPart);
                    }
                    LinkStructs(pSection);
                }
            }
        }

        private static void LoadPart(CTAGPARSER_SectionInfo* pSection, TagPartModel cPart)
        {
            CTAGPARSER_PartInfo* pPart = CTAGPARSER_PtrArray.Alloc<CTAGPARSER_PartInfo>();
            pPart->Construct();
            pPart->PartType = cPart.Type;
            pPart->Label.Set(cPart.Label);
            pPart->Comment.Set(cPart.Comment);
            pPart->Parent = pSection;
            pSection->m_Parts.Add(pPart);
            foreach (TagElemModel cElem in cPart.Elems)
            {
                CTAGPARSER_ElemInfo* pElem = CTAGPARSER_PtrArray.Alloc<CTAGPARSER_ElemInfo>();
                pElem->Construct();
                pElem->Label.Set(cElem.Label);
                pElem->Parent = pPart;
                pPart->m_Elems.Add(pElem);
                pElem->Get(TagFileModel.ITEM_LABEL, 1)->Value.Add(cElem.Label);
                foreach (TagItemModel cItem in cElem.Items)
                {
                    CTAGPARSER_ItemInfo* pItem = pElem->Get(cItem.Type, 1);
                    foreach (string str in cItem.Values)
                    {
                        pItem->Value.Add(str);
                    }
                }
            }
        }

        /// <summary>
        /// A data type item whose text is the label of a part of the same section is struct
        /// typed: that part holds the struct's members.
        /// </summary>
        private static void LinkStructs(CTAGPARSER_SectionInfo* pSection)
        {
            for (int i = 0; i < pSection->m_Parts.Count; i++)
            {
                CTAGPARSER_PartInfo* pPart = (CTAGPARSER_PartInfo*)pSection->m_Parts.Get(i);
                for (int j = 0; j < pPart->m_Elems.Count; j++)
                {
                    CTAGPARSER_ItemInfo* pItem = ((CTAGPARSER_ElemInfo*)pPart->m_Elems.Get(j))->Get(TagFileModel.ITEM_DATA_TYPE, 0);
                    if (null != pItem && 0 < pItem->Value.Count)
                    {
                        CTAGPARSER_PartInfo* pStruct = pSection->Get(pItem->Value.Get(0));
                        if (null != pStruct && pStruct != pPart)
                        {
                            pItem->DataType = CTAGPARSER_ItemInfo.DATA_TYPE_STRUCT;
                            pItem->Value.m_Children = pStruct;
                        }
                    }
                }
            }
        }

        public void Destroy()
        {
            for (int i = 0; i < m_Sections.Count; i++)
            {
                CTAGPARSER_SectionInfo* pSection = (CTAGPARSER_SectionInfo*)m_Sections.Get(i);
                pSection->Destroy();
                Marshal.FreeHGlobal((IntPtr)pSection);
            }
            m_Sections.Destroy();
        }
    }
}
