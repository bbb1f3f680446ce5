using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENREVIAServerLogic;
using MiroMex.DataModel;
using TagParserCliDll;
using Xunit;

namespace ServerLogic.Tests
{
    [Collection("server")]
    public class TagFileJobsTests
    {
        private readonly ServerFixture m_fx;
        private readonly ServerLogicManager m_logic;

        public TagFileJobsTests(ServerFixture fx)
        {
            m_fx = fx;
            m_logic = fx.Logic;
        }

        [Fact]
        public void AnalyzeTagFiles_ReadsManagementObjectAndFeatureParts()
        {
            // def fills what the file lacks: Creator comes from def, while the file's ObjectName
            // takes precedence.
            var def = new ObjectDetail { ObjectName = "default", Creator = "def-creator" };
            List<ObjectDetail> details;
            List<ReturnInfo> infos;
            Assert.True(m_logic.AnalyzeTagFiles(new List<byte[]> { ServerFixture.ClientTagFile("motor.gx3") }, new List<ObjectDetail> { def }, out details, out infos));
            ObjectDetail d = details.Single();
            Assert.Equal("motor.gx3", d.ObjectName);
            Assert.Equal("def-creator", d.Creator);
            // The RegistratedDate and RegistratedTime tags combine into one DateTime.
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), d.RegistratedDateTime);
            Assert.Equal("2.00", d.TagSpecVersion);
            // The REAL text "1234" becomes a number.
            Assert.Equal(1234, d.ObjectFileSize);
            Assert.Equal(new[] { "made by client" }, d.OutLine);
            // Feature follows the tag order of ElviviaObjectInformation, so F1 comes first.
            Assert.Equal("10", d.Feature[0].Data);
            // F2_2 has category F2, so its data follows F2's own in F2's detail list.
            Assert.Equal(new[] { "X", "Y" }, d.Feature[1].FeatureDetailList.Select(x => x.Data));
        }

        [Fact]
        public void UpdateTagFiles_WritesNewFile_UpdateTagFileCategory_ReplacesTagsInClientFile()
        {
            long valve = m_fx.AddTag("TagValve"), pipe = m_fx.AddTag("TagPipe");
            var detail = new ObjectDetail
            {
                ObjectName = "valve.gx3", ObjectType = "GX Works3", Creator = "server", ObjectFileName = "valve.gx3", Remarks = "r",
                ObjectSupportModel = "R04CPU", RegistratedDateTime = new DateTime(2024, 6, 1, 12, 0, 0),
            };
            detail.OutLine.Add("line one");
            detail.UseTagDetail.Add(new UseTagDetail { TagID = valve });
            List<byte[]> written;
            ReturnInfo info;
            // The client file's object name "old" gives way to the detail's.
            Assert.True(m_logic.UpdateTagFiles(new List<byte[]> { ServerFixture.ClientTagFile("old") }, new List<ObjectDetail> { detail }, out written, out info));

            // the new file holds the server's object and management parts; read it back with the 018 parser
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".fenrevia");
            File.WriteAllBytes(file, written[0]);
            // TAG2 does not require a cache section, unlike TAG1.
            using (var reader = new CTagParserCli_Read(file, "TAG2"))
            using (var tagFile = new CTagParserCli_TagFileInfo())
            {
                Assert.Equal(0xF30AE000u, reader.Read());
                reader.GetTagFileInfo(tagFile);
                string value = null;
                // Item 5 holds an element's data and item 2 its name.
                tagFile.Get("ObjectSection").Get("ObjectInformation").Get("ObjectName").Get(5u).GetStringData(ref value);
                Assert.Equal("valve.gx3", value);
                // The tag name is looked up from the database by TagID.
                tagFile.Get("ObjectSection").Get("ObjectExtraInformation").Get("UserDefinedTag_1").Get(2u).GetStringData(ref value);
                Assert.Equal("TagValve", value);
                tagFile.Get("ManagementSection").Get("ManagementInformation").Get("RegistratedDate").Get(5u).GetStringData(ref value);
                // The date part of RegistratedDateTime, in the client's slash format.
                Assert.Equal("2024/06/01", value);
            }
            File.Delete(file);

            // The tag is swapped to show UpdateTagFileCategory replaces the tag list rather than
            // appending to it.
            detail.UseTagDetail.Clear();
            detail.UseTagDetail.Add(new UseTagDetail { TagID = pipe });
            byte[] updated;
            uint code;
            // The client file keeps its own object name; only the tags change.
            Assert.True(m_logic.UpdateTagFileCategory(ServerFixture.ClientTagFile("pipe.gx3"), detail, "ja-JP", out updated, out code));
            List<ObjectDetail> read;
            List<ReturnInfo> infos;
            // A blank default detail is enough because the file supplies the fields checked.
            Assert.True(m_logic.AnalyzeTagFiles(new List<byte[]> { updated }, new List<ObjectDetail> { new ObjectDetail() }, out read, out infos));
            Assert.Equal("pipe.gx3", read[0].ObjectName);
            Assert.Equal(new[] { pipe }, read[0].UseTagDetail.Select(t => t.TagID));
        }

        [Fact]
        public void TagFileThatCannotBeParsedOrIsEmpty_IsReported()
        {
            List<ObjectDetail> read;
            List<ReturnInfo> infos;
            var def = new ObjectDetail { ObjectName = "broken.gx3" };
            // Three bytes that are not a tag file.
            Assert.False(m_logic.AnalyzeTagFiles(new List<byte[]> { new byte[] { 1, 2, 3 } }, new List<ObjectDetail> { def }, out read, out infos));
            Assert.Equal(0xF30AE003u, infos.Single().uiReturnCode);
            // With nothing readable, the failure carries the name from the matching default
            // detail.
            Assert.Equal("broken.gx3", infos.Single().strObjectName);

            Assert.False(m_logic.AnalyzeTagFiles(new List<byte[]> { new byte[0] }, new List<ObjectDetail> { def }, out read, out infos));
            // Empty input gets a different code from unparsable input.
            Assert.Equal((uint)EnReturnCode.RETURN_ERROR_TAG_INPUT, infos.Single().uiReturnCode);
            byte[] updated;
            uint code;
            Assert.False(m_logic.UpdateTagFileCategory(new byte[] { 1, 2, 3 }, def, "ja-JP", out updated, out code));
            // UpdateTagFileCategory reports the same parse code as AnalyzeTagFiles.
            Assert.Equal(0xF30AE003u, code);
        }
    }
}
