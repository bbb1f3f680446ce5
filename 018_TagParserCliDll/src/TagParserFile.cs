using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace TagParserCliDll
{
    /// <summary>
    /// A tag file as read from or written to disk. The syntax is UTF-8 text, one record a line,
    /// fields separated by tabs, backslash escapes (\\ \t \n \r) inside fields, leading spaces
    /// ignored:
    /// <code>
    /// TAGFILE   format  language
    /// SECTION   type    label    comment
    ///   PART    type    label    comment
    ///     ELEM  label
    ///       NAME | CATEGORY | DATATYPE | UNIT | ALIGN | COMMENT   text
    ///       DATA  text  text ...
    /// </code>
    /// A PART belongs to the SECTION above it, an ELEM to the PART above it, an item line to the
    /// ELEM above it.
    /// </summary>
    internal class TagFileModel
    {
        /// <summary>
        /// Item types index s_astrItemKeyword, so each constant must stay equal to the position of
        /// its keyword there (4 is "DATATYPE", 5 is "DATA").
        /// </summary>
        public const uint ITEM_LABEL = 1;
        public const uint ITEM_DATA_TYPE = 4;
        public const uint ITEM_DATA = 5;

        /// <summary>Item keywords by item type (1 label is the ELEM line itself).</summary>
        private static readonly string[] s_astrItemKeyword = { null, null, "NAME", "CATEGORY", "DATATYPE", "DATA", "UNIT", "ALIGN", "COMMENT" };

        public int Format;
        public string Language = string.Empty;
        public List<TagSectionModel> Sections = new List<TagSectionModel>();

        /// <summary>
        /// Reads the file at strPath; the result code tells why it could not.
        /// </summary>
        public static uint Load(string strPath, out TagFileModel cFile)
        {
            cFile = null;
            string[] astrLines;
            try
            {
                // Any read failure, not only a missing file (locked, no access, bad path), is
                // reported as FILE_NOT_EXIST.
                astrLines = File.ReadAllLines(strPath, Encoding.UTF8);
            }
            catch (Exception)
            {
                return TAGPARSER_RESULT.RETURN_TAG_ERROR_FILE_NOT_EXIST;
            }

            TagFileModel cRead = null;
            TagSectionModel cSection = null;
            TagPartModel cPart = null;
            TagElemModel cElem = null;
            foreach (string strLine in astrLines)
            {
                // Blank and whitespace-only lines are skipped anywhere in the file.
                if (0 == strLine.Trim().Length)
                {
                    continue;
                }
                // Only spaces are stripped, so a line indented with a tab has an empty keyword and
                // is a syntax error. The keyword field itself is not unescaped.
                string[] astrFields = strLine.TrimStart(' ').Split('\t');
                for (int i = 1; i < astrFields.Length; i++)
                {
                    astrFields[i] = Unescape(astrFields[i]);
                }
                string strKeyword = astrFields[0];
                int iType;
                // The first non-blank line must be TAGFILE with an integer format. A missing
                // language reads as empty.
                if (null == cRead)
                {
                    if ("TAGFILE" != strKeyword || !int.TryParse(Field(astrFields, 1), out iType))
                    {
                        return TAGPARSER_RESULT.RETURN_TAG_ERROR_SYNTAX;
                    }
                    cRead = new TagFileModel();
                    cRead.Format = iType;
                    cRead.Language = Field(astrFields, 2);
                }
                else if ("SECTION" == strKeyword && int.TryParse(Field(astrFields, 1), out iType))
                {
                    cSection = new TagSectionModel(iType, Field(astrFields, 2), Field(astrFields, 3));
                    cRead.Sections.Add(cSection);
                    cPart = null;
                    cElem = null;
                }
                else if ("PART" == strKeyword && null != cSection && int.TryParse(Field(astrFields, 1), out iType))
                {
                    cPart = new TagPartModel(iType, Field(astrFields, 2), Field(astrFields, 3));
                    cSection.Parts.Add(cPart);
                    cElem = null;
                }
                else if ("ELEM" == strKeyword && null != cPart)
                {
                    cElem = new TagElemModel(Field(astrFields, 1));
                    cPart.Elems.Add(cElem);
                }
                else if (0 < (iType = Array.IndexOf(s_astrItemKeyword, strKeyword)) && null != cElem)
                {
                    List<string> cValues = new List<string>();
                    for (int i = 1; i < astrFields.Length; i++)
                    {
                        cValues.Add(astrFields[i]);
                    }
                    cElem.Items.Add(new TagItemModel((uint)iType, cValues));
                }
                else
                {
                    return TAGPARSER_RESULT.RETURN_TAG_ERROR_SYNTAX;
                }
            }
            // An empty or all-blank file is a syntax error, and cFile stays null.
            if (null == cRead)
            {
                return TAGPARSER_RESULT.RETURN_TAG_ERROR_SYNTAX;
            }
            cFile = cRead;
            return TAGPARSER_RESULT.RETURN_TAG_SUCCESS;
        }

        /// <summary>
        /// Writes the file anew at strPath.
        /// </summary>
        public uint Save(string strPath)
        {
            StringBuilder cText = new StringBuilder();
            // Values are escaped so a tab or line break inside one can't split a field or a line.
            // Lines end in '\n' only; the leading spaces are cosmetic, since Load strips them.
            cText.Append("TAGFILE\t").Append(Format).Append('\t').Append(Escape(Language)).Append('\n');
            foreach (TagSectionModel cSection in Sections)
            {
                cText.Append("SECTION\t").Append(cSection.Type).Append('\t').Append(Escape(cSection.Label)).Append('\t').Append(Escape(cSection.Comment)).Append('\n');
                foreach (TagPartModel cPart in cSection.Parts)
                {
                    cText.Append("  PART\t").Append(cPart.Type).Append('\t').Append(Escape(cPart.Label)).Append('\t').Append(Escape(cPart.Comment)).Append('\n');
                    foreach (TagElemModel cElem in cPart.Elems)
                    {
                        cText.Append("    ELEM\t").Append(Escape(cElem.Label)).Append('\n');
                        foreach (TagItemModel cItem in cElem.Items)
                        {
                            // cItem.Type picks the keyword from the same table Load used, so a
                            // loaded file writes back with the same keywords.
                            cText.Append("      ").Append(s_astrItemKeyword[cItem.Type]);
                            foreach (string str in cItem.Values)
                            {
                                cText.Append('\t').Append(Escape(str));
                            }
                            cText.Append('\n');
                        }
                    }
                }
            }
            try
            {
                // Writes without a BOM and replaces an existing file. Any I/O failure becomes
                // RETURN_TAG_ERROR_WRITE.
                File.WriteAllText(strPath, cText.ToString(), new UTF8Encoding(false));
            }
            catch (Exception)
            {
                return TAGPARSER_RESULT.RETURN_TAG_ERROR_WRITE;
            }
            return TAGPARSER_RESULT.RETURN_TAG_SUCCESS;
        }

        /// <summary>
        /// Puts each part of the list into its section (found by label, else added at the end): a
        /// part of the same label is replaced, another is added at the end of the section.
        /// </summary>
        public void Merge(List<STTagParserPartInfo> cPartInfoList)
        {
            foreach (STTagParserPartInfo stPartInfo in cPartInfoList)
            {
                // Stored labels are never null (the constructors map null to empty), so a null
                // SectionLabel must be compared as empty. A section found by label keeps its own
                // type and comment.
                TagSectionModel cSection = Sections.Find(s => s.Label == (stPartInfo.SectionLabel ?? string.Empty));
                if (null == cSection)
                {
                    cSection = new TagSectionModel((int)stPartInfo.SectionType, stPartInfo.SectionLabel, stPartInfo.SectionComment);
                    Sections.Add(cSection);
                }
                // The part label is normalized by the constructor before the FindIndex below, so
                // null and empty labels replace each other.
                TagPartModel cPart = new TagPartModel((int)stPartInfo.PartType, stPartInfo.PartLabel, stPartInfo.PartComment);
                foreach (STTagParserTagInfo stTagInfo in stPartInfo.TagInfoArray)
                {
                    TagElemModel cElem = new TagElemModel(stTagInfo.Label);
                    // Items are added in keyword order NAME to COMMENT (2 to 8). A null field
                    // gives no line.
                    cElem.Add(2, stTagInfo.Name);
                    cElem.Add(3, stTagInfo.Category);
                    cElem.Add(4, stTagInfo.DataType);
                    // A null DataArray gives no DATA line, while an empty array gives a DATA line
                    // without values.
                    if (null != stTagInfo.DataArray)
                    {
                        cElem.Items.Add(new TagItemModel(ITEM_DATA, new List<string>(stTagInfo.DataArray)));
                    }
                    cElem.Add(6, stTagInfo.Unit);
                    cElem.Add(7, stTagInfo.Align);
                    cElem.Add(8, stTagInfo.Comment);
                    cPart.Elems.Add(cElem);
                }
                // A replaced part keeps its place in the section. If the list holds two parts with
                // one label, the later one wins.
                int iIndex = cSection.Parts.FindIndex(p => p.Label == cPart.Label);
                if (0 <= iIndex)
                {
                    cSection.Parts[iIndex] = cPart;
                }
                else
                {
                    cSection.Parts.Add(cPart);
                }
            }
        }

        private static string Field(string[] astrFields, int iIndex)
        {
            // Missing trailing fields read as empty, so short lines still parse.
            return (iIndex < astrFields.Length) ? astrFields[iIndex] : string.Empty;
        }

        private static string Escape(string str)
        {
            // The backslash must be doubled first, otherwise the backslashes added for \t, \n and
            // \r would be doubled too. Example: a, tab, b becomes a, \, t, b. \r is escaped as
            // well, because ReadAllLines also breaks lines at a carriage return.
            return (str ?? string.Empty).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string str)
        {
            if (0 > str.IndexOf('\\'))
            {
                return str;
            }
            StringBuilder cText = new StringBuilder();
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                // Any other escaped character stands for itself, so \\ gives one backslash. A lone
                // backslash at the end of a field is kept as it is.
                if ('\\' == c && i + 1 < str.Length)
                {
                    c = str[++i];
                    c = ('t' == c) ? '\t' : ('n' == c) ? '\n' : ('r' == c) ? '\r' : c;
                }
                cText.Append(c);
            }
            return cText.ToString();
        }
    }

    internal class TagSectionModel
    {
        public int Type;
        public string Label;
        public string Comment;
        public List<TagPartModel> Parts = new List<TagPartModel>();

        public TagSectionModel(int iType, string strLabel, string strComment)
        {
            Type = iType;
            Label = strLabel ?? string.Empty;
            Comment = strComment ?? string.Empty;
        }
    }

    internal class TagPartModel
    {
        public int Type;
        public string Label;
        public string Comment;
        public List<TagElemModel> Elems = new List<TagElemModel>();

        public TagPartModel(int iType, string strLabel, string strComment)
        {
            Type = iType;
            Label = strLabel ?? string.Empty;
            Comment = strComment ?? string.Empty;
        }
    }

    internal class TagElemModel
    {
        public string Label;
        public List<TagItemModel> Items = new List<TagItemModel>();

        public TagElemModel(string strLabel)
        {
            Label = strLabel ?? string.Empty;
        }

        /// <summary>
        /// Adds a one-string item; an unset (null) value gives no item.
        /// </summary>
        public void Add(uint uiType, string strValue)
        {
            if (null != strValue)
            {
                Items.Add(new TagItemModel(uiType, new List<string> { strValue }));
            }
        }
    }

    internal class TagItemModel
    {
        public uint Type;
        public List<string> Values;

        public TagItemModel(uint uiType, List<string> cValues)
        {
            Type = uiType;
            Values = cValues;
        }
    }

    /// <summary>
    /// Reader behind CTagParserCli_Read. The read file stays in managed memory behind a handle
    /// until GetTagFileInfo copies it into native records.
    /// </summary>
    public unsafe struct ITAGPARSER_Read
    {
        /// <summary>Section types that each read kind loads: management, object, cache.</summary>
        private static readonly Dictionary<string, int[]> s_cSectionTypes = new Dictionary<string, int[]>
        {
            { "TAG1", new int[] { 1, 2, 3 } },
            { "TAG2", new int[] { 1, 2 } },
        };

        /// <summary>
        /// The struct lives in AllocHGlobal memory and, to be used through a pointer, can hold no
        /// managed reference. The GCHandle keeps State alive and reachable until Destroy frees it.
        /// </summary>
        private IntPtr m_hState;

        private class State
        {
            public string Path;
            public string TagType;
            public TagFileModel File;
        }

        public void Construct(string strPath, string strTagType)
        {
            State cState = new State();
            cState.Path = strPath;
            cState.TagType = strTagType;
            m_hState = GCHandle.ToIntPtr(GCHandle.Alloc(cState));
        }

        /// <summary>
        /// Reads the sections of the read kind. When one of them is missing the others are still
        /// read and RETURN_TAG_ERROR_FILE_NOT_EXIST_SECTION is returned.
        /// </summary>
        public uint Read()
        {
            State cState = (State)GCHandle.FromIntPtr(m_hState).Target;
            int[] aiTypes;
            if (null == cState.TagType || !s_cSectionTypes.TryGetValue(cState.TagType, out aiTypes))
            {
                return TAGPARSER_RESULT.RETURN_TAG_ERROR_PARAMETER;
            }
            TagFileModel cFile;
            // State.File is only set after a successful load, so a failed Read leaves the previous
            // result for GetTagFileInfo.
            uint uiResult = TagFileModel.Load(cState.Path, out cFile);
            if (TAGPARSER_RESULT.RETURN_TAG_SUCCESS != uiResult)
            {
                return uiResult;
            }
            // Sections of types outside the read kind are dropped before the result is stored.
            cFile.Sections.RemoveAll(s => 0 > Array.IndexOf(aiTypes, s.Type));
            cState.File = cFile;
            // Every missing type gives the same single code. The sections found are still kept.
            foreach (int iType in aiTypes)
            {
                if (!cFile.Sections.Exists(s => s.Type == iType))
                {
                    uiResult = TAGPARSER_RESULT.RETURN_TAG_ERROR_FILE_NOT_EXIST_SECTION;
                }
            }
            return uiResult;
        }

        /// <summary>
        /// Fills pTagFileInfo with the sections read last (none before a Read).
        /// </summary>
        public void GetTagFileInfo(CTAGPARSER_TagFileInfo* pTagFileInfo)
        {
            State cState = (State)GCHandle.FromIntPtr(m_hState).Target;
            pTagFileInfo->Load(cState.File ?? new TagFileModel());
        }

        public void Destroy()
        {
            // The zero check makes a second Destroy harmless.
            if (IntPtr.Zero != m_hState)
            {
                GCHandle.FromIntPtr(m_hState).Free();
                m_hState = IntPtr.Zero;
            }
        }
    }

    /// <summary>
    /// Writer behind CTagParserCli_Write.
    /// </summary>
    public unsafe struct ITAGPARSER_WriteInfo
    {
        private IntPtr m_hState;

        private class State
        {
            public int Format;
            public string Language;
            public string Path;
        }

        public void Construct(int iFormat, string strLanguage, string strPath)
        {
            State cState = new State();
            cState.Format = iFormat;
            cState.Language = strLanguage ?? string.Empty;
            cState.Path = strPath;
            m_hState = GCHandle.ToIntPtr(GCHandle.Alloc(cState));
        }

        /// <summary>
        /// Writes a new file holding the parts of the list (an existing file is replaced); with
        /// bUpdate the parts go into the file that is there, which must be a tag file.
        /// </summary>
        public uint Write(List<STTagParserPartInfo> cPartInfoList, bool bUpdate)
        {
            State cState = (State)GCHandle.FromIntPtr(m_hState).Target;
            if (null == cPartInfoList)
            {
                return TAGPARSER_RESULT.RETURN_TAG_ERROR_PARAMETER;
            }
            // Without bUpdate the model starts empty, so whatever the file held is replaced.
            TagFileModel cFile = new TagFileModel();
            if (bUpdate)
            {
                // With bUpdate a missing or unreadable file, or one that isn't a tag file, returns
                // the load error, and nothing is written.
                uint uiResult = TagFileModel.Load(cState.Path, out cFile);
                if (TAGPARSER_RESULT.RETURN_TAG_SUCCESS != uiResult)
                {
                    return uiResult;
                }
            }
            // The constructor's format and language always override those loaded from the file.
            cFile.Format = cState.Format;
            cFile.Language = cState.Language;
            cFile.Merge(cPartInfoList);
            return cFile.Save(cState.Path);
        }

        public void Destroy()
        {
            if (IntPtr.Zero != m_hState)
            {
                GCHandle.FromIntPtr(m_hState).Free();
                m_hState = IntPtr.Zero;
            }
        }
    }
}
