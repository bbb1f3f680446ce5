/*
 * Exercises the tag-file reader and writer end to end. Each test writes a file, either through
 * CTagParserCli_Write or as raw text, reads it back with CTagParserCli_Read into a
 * CTagParserCli_TagFileInfo, and walks the section, part, element and item objects to check
 * values. Every test instance gets its own temporary directory, created in the constructor and
 * deleted recursively in Dispose. Part and Tag build the input records, Write and Read wrap the
 * writer and reader in using blocks, and Data fetches one string item. The tests cover round trips
 * with both read kinds, updates to an existing file, struct-typed elements and the error results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TagParserCliDll;
using Xunit;

public class TagParserTests : IDisposable
{
    /// <summary>
    /// The Guid suffix in "N" format gives each test instance a directory of its own, so no two
    /// tests share a file.
    /// </summary>
    private readonly string m_dir = Path.Combine(Path.GetTempPath(), "tagparser-" + Guid.NewGuid().ToString("N"));
    private readonly string m_file;

    public TagParserTests()
    {
        Directory.CreateDirectory(m_dir);
        // Only the path is set here; the file itself appears only when a test writes it.
        m_file = Path.Combine(m_dir, "temp.fenrevia");
    }

    public void Dispose()
    {
        Directory.Delete(m_dir, true);
    }

    /// <summary>
    /// Comments are set to empty strings, and the tags are appended in the order given, which is
    /// the element order the reads later expect.
    /// </summary>
    private static STTagParserPartInfo Part(uint sectionType, string section, uint partType, string part, params STTagParserTagInfo[] tags)
    {
        STTagParserPartInfo info = new STTagParserPartInfo();
        info.SectionType = sectionType;
        info.SectionLabel = section;
        info.SectionComment = "";
        info.PartType = partType;
        info.PartLabel = part;
        info.PartComment = "";
        info.TagInfoArray.AddRange(tags);
        return info;
    }

    /// <summary>
    /// With no data arguments, DataArray stays empty, as for the "Hits" tag; several values, as for
    /// Outline_1, come back as a list from one item.
    /// </summary>
    private static STTagParserTagInfo Tag(string label, string name, string dataType, params string[] data)
    {
        STTagParserTagInfo tag = new STTagParserTagInfo();
        tag.Label = label;
        tag.Name = name;
        tag.DataType = dataType;
        tag.DataArray.AddRange(data);
        return tag;
    }

    /// <summary>
    /// Always targets m_file with the same first two constructor arguments; the writer is disposed
    /// before the result reaches the caller.
    /// </summary>
    private uint Write(params STTagParserPartInfo[] parts)
    {
        using (CTagParserCli_Write writer = new CTagParserCli_Write(1, "ja-JP", m_file))
        {
            return writer.Write(parts.ToList());
        }
    }

    /// <summary>
    /// GetTagFileInfo runs even when Read returns an error code, so the error test can still check
    /// which sections were filled.
    /// </summary>
    private static uint Read(string path, string kind, CTagParserCli_TagFileInfo info)
    {
        using (CTagParserCli_Read reader = new CTagParserCli_Read(path, kind))
        {
            uint result = reader.Read();
            reader.GetTagFileInfo(info);
            return result;
        }
    }

    /// <summary>
    /// Chains the element and item lookups with no null check, so a missing element or item throws
    /// NullReferenceException; tests that expect absence call Get directly instead.
    /// </summary>
    private static string Data(CTagParserCli_PartInfo part, string elem, uint item)
    {
        string value = null;
        part.Get(elem).Get(item).GetStringData(ref value);
        return value;
    }

    [Fact]
    public void WrittenFileReadsBackWithTag1AndTag2()
    {
        // The value mixes a tab, a semicolon, a backslash and CRLF, so the round trip checks that
        // these characters come back unchanged.
        STTagParserTagInfo remarks = Tag("Remarks", "Remarks", "STRING(256)", "a\tb;c\\d\r\nline 2");
        remarks.Comment = "note";
        // Four parts in three sections: two parts share ObjectSection, and the cache tag carries
        // no data at all.
        Assert.Equal(TAGPARSER_RESULT.RETURN_TAG_SUCCESS, Write(
            Part(2, "ObjectSection", 2, "ObjectInformation", Tag("ObjectName", "ObjectName", "STRING(256)", "Pump"), remarks, Tag("Outline_1", "Outline_1", "STRING(256)", "x", "y")),
            Part(2, "ObjectSection", 3, "ObjectExtraInformation", Tag("UserDefinedTag_1", "Red", "INT", "1")),
            Part(1, "ManagementSection", 1, "ManagementInformation", Tag("RegistratedDate", null, "STRING(10)", "2020/01/02")),
            Part(3, "CacheSection", 1, "CacheInformation", Tag("Hits", null, "INT"))));

        using (CTagParserCli_TagFileInfo info = new CTagParserCli_TagFileInfo())
        {
            // The test expects this same code from both the TAG1 and the TAG2 read of this file.
            Assert.Equal(0xF30AE000u, Read(m_file, "TAG1", info));
            Assert.NotNull(info.Get("CacheSection"));
            CTagParserCli_SectionInfo section = info.Get("ObjectSection");
            Assert.Equal(2u, section.SectionType);
            // the section's Parent only borrows the file's record: disposing it leaves the record readable
            section.Parent.Dispose();
            Assert.Equal(2u, info.Get("ObjectSection").SectionType);
            CTagParserCli_PartInfo part = section.Get("ObjectInformation");
            Assert.Equal("ObjectSection", part.Parent.Label);
            List<CTagParserCli_ElemInfo> elems = new List<CTagParserCli_ElemInfo>();
            part.Get(elems);
            Assert.Equal(new[] { "ObjectName", "Remarks", "Outline_1" }, elems.Select(e => e.Label));
            Assert.Equal("Pump", Data(part, "ObjectName", 5));
            Assert.Equal("a\tb;c\\d\r\nline 2", Data(part, "Remarks", 5));
            // Items 5, 8 and 1 of one element are expected to return the written data, the Comment
            // set on the tag, and its label.
            Assert.Equal("note", Data(part, "Remarks", 8));
            Assert.Equal("Remarks", Data(part, "Remarks", 1));
            // No value was given for item 6 on this tag, so Get returns null rather than an empty
            // item.
            Assert.Null(part.Get("Remarks").Get(6u));
            CTagParserCli_ItemInfo outline = part.Get("Outline_1").Get(5u);
            Assert.Equal("Outline_1", outline.Parent.Label);
            List<string> data = new List<string>();
            // The list overload returns every value of a multi-valued tag in written order.
            outline.GetStringData(data);
            Assert.Equal(new[] { "x", "y" }, data);
            Assert.False(part.Get("ObjectName").Get(4u).IsStructData());
            Assert.Equal("Red", Data(section.Get("ObjectExtraInformation"), "UserDefinedTag_1", 2));
            // This tag was written with a null name, so item 2 is absent after reading.
            Assert.Null(info.Get("ManagementSection").Get("ManagementInformation").Get("RegistratedDate").Get(2u));

            // TAG2 leaves the cache section out; the same info object is refilled.
            Assert.Equal(0xF30AE000u, Read(m_file, "TAG2", info));
            Assert.Null(info.Get("CacheSection"));
            Assert.Equal("2020/01/02", Data(info.Get("ManagementSection").Get("ManagementInformation"), "RegistratedDate", 5));
        }
    }

    [Fact]
    public void UpdateForMAPReplacesAndAddsPartsOfAnExistingFile()
    {
        // The file starts with two user tags in ObjectExtraInformation, while the update below
        // lists only one, so UserDefinedTag_2 vanishing shows that the whole part is replaced.
        Write(Part(2, "ObjectSection", 2, "ObjectInformation", Tag("ObjectName", "ObjectName", "STRING(256)", "Pump")),
              Part(2, "ObjectSection", 3, "ObjectExtraInformation", Tag("UserDefinedTag_1", "Red", "INT", "1"), Tag("UserDefinedTag_2", "Blue", "INT", "1")));

        using (CTagParserCli_Write writer = new CTagParserCli_Write(1, "ja-JP", m_file))
        {
            // ManagementSection is not in the file before this call, so the same update also adds
            // a new section and part.
            Assert.Equal(TAGPARSER_RESULT.RETURN_TAG_SUCCESS, writer.UpdateForMAP(new List<STTagParserPartInfo> {
                Part(2, "ObjectSection", 3, "ObjectExtraInformation", Tag("UserDefinedTag_1", "Green", "INT", "1")),
                Part(1, "ManagementSection", 1, "ManagementInformation", Tag("TagFileModifiedDate", null, "STRING(10)", "2021/03/04")) }));
        }

        using (CTagParserCli_TagFileInfo info = new CTagParserCli_TagFileInfo())
        {
            Assert.Equal(0xF30AE000u, Read(m_file, "TAG2", info));
            CTagParserCli_SectionInfo section = info.Get("ObjectSection");
            Assert.Equal("Pump", Data(section.Get("ObjectInformation"), "ObjectName", 5));
            CTagParserCli_PartInfo extra = section.Get("ObjectExtraInformation");
            Assert.Equal("Green", Data(extra, "UserDefinedTag_1", 2));
            Assert.Null(extra.Get("UserDefinedTag_2"));
            Assert.Equal("2021/03/04", Data(info.Get("ManagementSection").Get("ManagementInformation"), "TagFileModifiedDate", 5));
        }
    }

    [Fact]
    public void StructDataTypeNamesAPartOfTheSection()
    {
        // Part 4 "Point" defines members X and Y, and element Origin names Point as its DATATYPE,
        // so the reader links Origin to that part as struct data.
        File.WriteAllText(m_file, "TAGFILE\t1\ten\nSECTION\t2\tObjectSection\t\n PART\t4\tPoint\t\n  ELEM\tX\n   DATATYPE\tINT\n   UNIT\tmm\n  ELEM\tY\n   DATATYPE\tINT\n"
            + " PART\t2\tElviviaObjectInformation\t\n  ELEM\tOrigin\n   CATEGORY\tDETAIL\n   DATATYPE\tPoint\n   DATA\t3\t4\n");
        using (CTagParserCli_TagFileInfo info = new CTagParserCli_TagFileInfo())
        {
            // The result is not success, yet the parsed data is still checked below.
            Assert.Equal(TAGPARSER_RESULT.RETURN_TAG_ERROR_FILE_NOT_EXIST_SECTION, Read(m_file, "TAG2", info));
            CTagParserCli_ItemInfo type = info.Get("ObjectSection").Get("ElviviaObjectInformation").Get("Origin").Get(4u);
            Assert.True(type.IsStructData());
            List<CTagParserCli_ElemInfo> members = new List<CTagParserCli_ElemInfo>();
            type.GetStructData().Get(members);
            Assert.Equal(new[] { "X", "Y" }, members.Select(m => m.Label));
            // Member items come from the Point part returned by GetStructData; here it is the UNIT
            // line under X.
            Assert.Equal("mm", Data(type.GetStructData(), "X", 6));
            List<string> data = new List<string>();
            // The DATA values stay on Origin itself: type.Parent leads from item 4 back to Origin,
            // whose item 5 holds both values.
            type.Parent.Get(5u).GetStringData(data);
            Assert.Equal(new[] { "3", "4" }, data);
        }
    }

    [Fact]
    public void ReadAndUpdateReportTheirErrors()
    {
        string missing = Path.Combine(m_dir, "missing.fenrevia");
        using (CTagParserCli_TagFileInfo info = new CTagParserCli_TagFileInfo())
        {
            // The same info object is reused across every read in this block, starting from this
            // failed one.
            Assert.Equal(TAGPARSER_RESULT.RETURN_TAG_ERROR_FILE_NOT_EXIST, Read(missing, "TAG1", info));
            Assert.Null(info.Get("ObjectSection"));

            // No cache section: TAG1 reports it and still reads the others, TAG2 succeeds.
            Write(Part(1, "ManagementSection", 1, "ManagementInformation"), Part(2, "ObjectSection", 2, "ObjectInformation"));
            Assert.Equal(TAGPARSER_RESULT.RETURN_TAG_ERROR_FILE_NOT_EXIST_SECTION, Read(m_file, "TAG1", info));
            Assert.NotNull(info.Get("ObjectSection"));
            Assert.Equal(TAGPARSER_RESULT.RETURN_TAG_SUCCESS, Read(m_file, "TAG2", info));
            // A kind string other than TAG1 or TAG2 gives a parameter error.
            Assert.Equal(TAGPARSER_RESULT.RETURN_TAG_ERROR_PARAMETER, Read(m_file, "TAG3", info));

            // An ELEM line that appears before any SECTION or PART is reported as a syntax error.
            File.WriteAllText(m_file, "TAGFILE\t1\ten\nELEM\tOrphan\n");
            Assert.Equal(TAGPARSER_RESULT.RETURN_TAG_ERROR_SYNTAX, Read(m_file, "TAG2", info));
            // Arbitrary binary content is also reported as a syntax error.
            File.WriteAllBytes(m_file, new byte[] { 0xD0, 0xCF, 0x11, 0xE0 });
            Assert.Equal(TAGPARSER_RESULT.RETURN_TAG_ERROR_SYNTAX, Read(m_file, "TAG2", info));
        }
        using (CTagParserCli_Write writer = new CTagParserCli_Write(1, "en", missing))
        {
            // UpdateForMAP needs an existing file and does not create one, even when given an
            // empty part list.
            Assert.Equal(TAGPARSER_RESULT.RETURN_TAG_ERROR_FILE_NOT_EXIST, writer.UpdateForMAP(new List<STTagParserPartInfo>()));
            Assert.False(File.Exists(missing));
        }
        // The parent directory does not exist, and Write is expected to return a write error
        // rather than throw.
        using (CTagParserCli_Write writer = new CTagParserCli_Write(1, "en", Path.Combine(m_dir, "no-such-dir", "x.fenrevia")))
        {
            Assert.Equal(TAGPARSER_RESULT.RETURN_TAG_ERROR_WRITE, writer.Write(new List<STTagParserPartInfo>()));
        }
    }
}
