using System.Collections.Generic;
using System.Linq;
using FENREVIAServerLogic;
using IQAPWCFService;
using MiroMex.DataModel;
using ServerLogic.Tests;
using Xunit;

namespace WCFService.Tests
{
    [Collection("service")]
    public class ServiceTests
    {
        private const uint OK = 1;
        private readonly ServiceFixture m_fx;
        private readonly IAPServerFunction m_client;

        public ServiceTests(ServiceFixture fx)
        {
            m_fx = fx;
            m_client = fx.Client;
        }

        private static ObjectDetail New(string name, string type, string path)
        {
            return new ObjectDetail { ObjectName = name, ObjectType = type, ObjectFileName = name, ObjectRelativePath = path, Creator = "client", Remarks = "", ObjectSupportModel = "" };
        }

        [Fact]
        public void Start_MigratedTheVersion1DatabaseToTheLatest()
        {
            // OnStart already migrated the database, so a second migration has nothing to do and
            // reports that.
            Assert.Equal((uint)EnReturnCode.RETURN_ERROR_MIGRATION_NOT_EXECUTED, m_fx.Logic.MigrateDB());
        }

        [Fact]
        public void CheckConnection_SameVersionAndRepository_OtherMajorOrUnknownRepositoryRefused()
        {
            string version;
            uint code;
            Assert.True(m_client.CheckConnection(ServiceFixture.Repo, 1, 0, out version, out code));
            Assert.Equal("1.0.0.0", version);
            // A different major version (2 against 1) is refused even for a valid repository.
            Assert.False(m_client.CheckConnection(ServiceFixture.Repo, 2, 0, out version, out code));
            Assert.Equal((uint)Def.RESULT_CD.VERSION_MISMATCH, code);
            // An unknown repository gives the same code from every call, whatever the version.
            Assert.False(m_client.CheckConnection(99, 1, 0, out version, out code));
            Assert.Equal(0x05000001u, code);
            List<UserDefinedTag> tags;
            Assert.False(m_client.GetCategoryList(99, out tags, out code));
            Assert.Equal(0x05000001u, code);
        }

        [Fact]
        public void SaveObjects_NewTreeThenReorderAndDelete_ReadBackThroughEveryTreeRead()
        {
            var root = New("Plant", "Folder", "Plant");
            root.ObjectOutlineChildren = new System.Collections.ObjectModel.ObservableCollection<ObjectOutline>
            {
                New("pump.gx3", "GX Works3", @"Plant\pump.gx3"), New("valve.gx3", "GX Works3", @"Plant\valve.gx3"),
            };
            long rootID;
            List<UserDefinedTag> tags;
            uint code;
            // With parent 0 the root is saved at top level, and its ObjectOutlineChildren are
            // saved in the same call.
            Assert.True(m_client.SaveObjects(new List<ObjectDetail> { root }, 0, ServiceFixture.Repo, out rootID, out tags, out code));
            List<ObjectDetail> list;
            Assert.True(m_client.GetAllObjectDetail(false, true, ServiceFixture.Repo, out list, out tags, out code));
            // The cast holds because GetAllObjectDetail returns ObjectDetail children, not plain
            // outlines.
            var children = list.Single(o => o.ObjectID == rootID).ObjectOutlineChildren.Cast<ObjectDetail>().ToList();
            Assert.Equal(new[] { "pump.gx3", "valve.gx3" }, children.Select(c => c.ObjectName));

            // the client sends the parent's children in their new order, the pump deleted
            children.Reverse();
            // After Reverse the list is valve then pump, so index 1 is the pump.
            children[1].DeletedFlg = true;
            Assert.True(m_client.SaveObjects(children, rootID, ServiceFixture.Repo, out long unused, out tags, out code));
            Assert.True(m_client.GetAllObjectOutline(false, true, ServiceFixture.Repo, out list, out tags, out code));
            // The first argument false leaves deleted children out.
            Assert.Equal(new[] { "valve.gx3" }, list.Single(o => o.ObjectID == rootID).ObjectOutlineChildren.Select(c => c.ObjectName));
            Assert.True(m_client.GetAllObjectOutline(true, true, ServiceFixture.Repo, out list, out tags, out code));
            // With deleted children included, the order is the one sent: valve first, then the
            // deleted pump.
            Assert.Equal(new[] { "valve.gx3", "pump.gx3" }, list.Single(o => o.ObjectID == rootID).ObjectOutlineChildren.Select(c => c.ObjectName));
            Assert.True(m_client.GetObjectOutlines(new List<long> { rootID }, true, ServiceFixture.Repo, out list, out code));
            // Deleted children are counted here as well, because the second argument is true.
            Assert.Equal(2, list.Single().ObjectOutlineChildren.Count);

            ObjectDetail detail;
            // Given a child's ID, this returns the detail of the folder above it.
            Assert.True(m_client.GetObjectDetailsInfo(children[0].ObjectID, false, ServiceFixture.Repo, out detail, out tags, out code));
            Assert.Equal(rootID, detail.ObjectID);
            Assert.True(m_client.GetObjectParentOutline(new List<long> { children[0].ObjectID }, ServiceFixture.Repo, out list, false, out code));
            Assert.Equal(rootID, list.Single().ObjectID);
            List<bool> exist;
            Assert.True(m_client.CheckObjectExistence(new List<long> { children[0].ObjectID, children[1].ObjectID }, ServiceFixture.Repo, out exist, out code));
            // Results follow the order of the IDs sent; the deleted pump reports false.
            Assert.Equal(new[] { true, false }, exist);
            bool over;
            Assert.True(m_client.IsOverTotalObjectCount(1, ServiceFixture.Repo, out over, out code));
            Assert.False(over);
        }

        [Fact]
        public void SaveObject_AddsAndUpdates_DeletedCategoryRefused()
        {
            var obj = New("single.gx3", "GX Works3", "single.gx3");
            uint code;
            Assert.True(m_client.SaveObject(obj, false, ServiceFixture.Repo, out code));
            List<ObjectDetail> list;
            List<string> types;
            List<UserDefinedTag> tags;
            // Single() relies on no other test in the shared repository saving a name that matches
            // "single".
            Assert.True(m_client.GetObjectSearchInfo(new List<string> { "single" }, false, true, ServiceFixture.Repo, out list, out types, out tags, out code));
            obj = list.Single();
            obj.Remarks = "checked";
            // true updates the object read back with its ObjectID; the first save passed false to
            // add it.
            Assert.True(m_client.SaveObject(obj, true, ServiceFixture.Repo, out code));
            ObjectDetail detail;
            Assert.True(m_client.GetObjectDetailInfo(obj.ObjectID, ServiceFixture.Repo, out detail, out code));
            Assert.Equal("checked", detail.Remarks);

            obj.UseTagDetail.Add(new UseTagDetail { TagID = 987654 });
            // Tag 987654 was never created, so the save is refused as if the category had been
            // deleted or changed.
            Assert.False(m_client.SaveObject(obj, true, ServiceFixture.Repo, out code));
            Assert.Equal((uint)EFUNCTION_RESULT.FUNCTION_TAGREVIEW_TAG_DELETED_MODIFIED, code);
        }

        [Fact]
        public void CheckBeforeRegisterObjects_SameObjectTwiceRefused()
        {
            uint code;
            Assert.True(m_client.CheckBeforeRegisterObjects(new List<ObjectDetail> { New("a.gx3", "GX Works3", @"A\a.gx3"), New("b.gx3", "GX Works3", @"A\b.gx3") }, ServiceFixture.Repo, out code));
            // The same object listed twice in one batch is refused, even though it is not yet in
            // the repository.
            Assert.False(m_client.CheckBeforeRegisterObjects(new List<ObjectDetail> { New("a.gx3", "GX Works3", @"A\a.gx3"), New("a.gx3", "GX Works3", @"A\a.gx3") }, ServiceFixture.Repo, out code));
            Assert.Equal((uint)EnReturnCode.RETURN_ERROR_SAME_OBJECT, code);
        }

        [Fact]
        public void Categories_SaveThenList()
        {
            List<UserDefinedTag> updated, listed;
            ReturnInfo info;
            uint code;
            Assert.True(m_client.SaveCategory(null, new List<UserDefinedTag> { new UserDefinedTag { TagID = -1, TagName = "WcfTag" } }, ServiceFixture.Repo, out updated, out info));
            Assert.True(m_client.GetCategoryList(ServiceFixture.Repo, out listed, out code));
            // Contains rather than Equal, because other tests add categories to the same
            // repository.
            Assert.Contains(listed, t => t.TagName == "WcfTag");
        }

        [Fact]
        public void TagFiles_AnalyzeUpdateAndUpdateCategory()
        {
            long tag = m_fx.AddTag("WcfValve");
            List<ObjectDetail> read;
            List<ReturnInfo> infos;
            // Files and details are parallel lists, one empty detail per file; the name is read
            // from the file itself.
            Assert.True(m_client.AnalyzeTagFiles(new List<byte[]> { ServerFixture.ClientTagFile("wcf.gx3") }, new List<ObjectDetail> { new ObjectDetail() }, ServiceFixture.Repo, out read, out infos));
            Assert.Equal("wcf.gx3", read.Single().ObjectName);

            var detail = New("wcf.gx3", "GX Works3", "wcf.gx3");
            detail.UseTagDetail.Add(new UseTagDetail { TagID = tag });
            List<byte[]> written;
            ReturnInfo info;
            Assert.True(m_client.UpdateTagFiles(new List<byte[]> { ServerFixture.ClientTagFile("wcf.gx3") }, new List<ObjectDetail> { detail }, ServiceFixture.Repo, out written, out info));
            Assert.NotEmpty(written.Single());
            byte[] updated;
            uint code;
            // This starts from the untagged file, not from the bytes written above, so the result
            // carries only this category.
            Assert.True(m_client.UpdateTagFileCategory(ServerFixture.ClientTagFile("wcf.gx3"), detail, "ja-JP", ServiceFixture.Repo, out updated, out code));
            Assert.True(m_client.AnalyzeTagFiles(new List<byte[]> { updated }, new List<ObjectDetail> { new ObjectDetail() }, ServiceFixture.Repo, out read, out infos));
            Assert.Equal(new[] { tag }, read.Single().UseTagDetail.Select(t => t.TagID));
        }

        [Fact]
        public void BranchesRevisionsAndFolderNames()
        {
            long folder = m_fx.Add("Gamma", "Folder", 0, "Gamma", m => m.AddedRevision = 3);
            List<BranchInfo> branches;
            List<UserDefinedTag> tags;
            long[] range;
            uint code;
            Assert.True(m_client.GetBranchInfoList(folder, ServiceFixture.Repo, out branches, out tags, out code));
            Assert.Equal(folder, branches.Single().ObjectID);
            Assert.True(m_client.GetObjectRevisionRange(folder, ServiceFixture.Repo, out range, out code));
            // AddedRevision 3 gives a lower bound of 3, and an object not yet removed has -1 as
            // its upper bound.
            Assert.Equal(new long[] { 3, -1 }, range);
            Assert.False(m_client.GetObjectRevisionRange(987654321, ServiceFixture.Repo, out range, out code));

            bool flag;
            string name;
            List<string> names;
            Assert.True(m_client.RenameFolder(folder, 4, "Delta", ServiceFixture.Repo, out code));
            Assert.True(m_client.IsRenamedFolder(folder, "Gamma", ServiceFixture.Repo, out flag, out code));
            Assert.True(flag);
            // Revision 2 comes before the rename at revision 4, so the old name is returned.
            Assert.True(m_client.GetFolderNameAtRevision(folder, 2, ServiceFixture.Repo, out name, out code));
            Assert.Equal("Gamma", name);
            // Matching ignores case: "del" finds "Delta", and "delta" counts as existing.
            Assert.True(m_client.GetMatchForwardFolderNames("del", ServiceFixture.Repo, out names, out code));
            Assert.Equal(new[] { "Delta" }, names);
            Assert.True(m_client.IsFolderNameExisted("delta", ServiceFixture.Repo, out flag, out code));
            Assert.True(flag);
        }

        [Fact]
        public void ConvertDBVersionTo2_KeepAlive_EchoAndLabels()
        {
            long obj = m_fx.Add("y.txt", "MISC", 0, @"main##\y.txt");
            uint code;
            Assert.True(m_client.ConvertDBVersionTo2(ServiceFixture.Repo, out code));
            ObjectDetail detail;
            Assert.True(m_client.GetObjectDetailInfo(obj, ServiceFixture.Repo, out detail, out code));
            // The conversion puts "main\" in front of the stored path.
            Assert.Equal(@"main\main##\y.txt", detail.ObjectRelativePath);

            var alive = new MiroMex.Def.common.KeepAliveData();
            Assert.True(m_client.KeepAliveMessage(1, alive, ServiceFixture.Repo, out code));
            // KeepAliveList is keyed by the repository number as an int.
            Assert.True(IQAPWCFWindowsService.KeepAliveList.ContainsKey((int)ServiceFixture.Repo));

            Assert.Equal("hello", m_client.GetEchoText("hello"));
            List<RepositoryLabel> labels;
            Assert.True(m_client.GetRepositoryLabels(out labels, out code));
            // Only the repository named in App.config is listed.
            Assert.Equal("12:WCF tests", string.Join(",", labels.Select(l => l.RepositoryID + ":" + l.RepositoryName)));
        }
    }
}
