using System.Collections.Generic;
using System.Linq;
using FENREVIAServerLogic;
using IQAPDBService.DataModel;
using MiroMex.DataModel;
using Xunit;

namespace ServerLogic.Tests
{
    [Collection("server")]
    public class DatabaseJobsTests
    {
        private const uint OK = 1, NotExistent = 0x05000006, MigrationOK = 0x0500000B;
        private readonly ServerFixture m_fx;
        private readonly ServerLogicManager m_logic;

        public DatabaseJobsTests(ServerFixture fx)
        {
            m_fx = fx;
            m_logic = fx.Logic;
        }

        // Line1 (Folder) > pump.gx3 (outline, URL, a SUMMARY feature, tag Valve) and old.gx3 (deleted)
        private long[] Tree(string root)
        {
            long tag = m_fx.AddTag(root + "-Valve");
            long folder = m_fx.Add(root, "Folder", 0, root);
            long pump = m_fx.Add("pump.gx3", "GX Works3", folder, root + @"\pump.gx3", m =>
            {
                m.Position = 1;
                m.RelationItemsModels = new List<RelationItemsModel>
                {
                    new RelationItemsModel { SubID = 1, DataType = 1, Data = "first change" },
                    new RelationItemsModel { SubID = 2, DataType = 2, Data = "http://localhost/doc" },
                };
                m.FeatureModels = new List<FeatureModel> { new FeatureModel { SubID = 0, FeatureName = "Speed", Category = "SUMMARY", DataType = "INT", Data = "10", Align = 1 } };
                m.UseTagDetailModels = new List<UseTagDetailModel> { new UseTagDetailModel { TagID = tag, UpdateDate = "2024/01/02", UpdateTime = "10:00:00" } };
            });
            // DelFlg 1 marks old.gx3 as deleted. It shows up only when deleted objects are
            // requested.
            long old = m_fx.Add("old.gx3", "GX Works3", folder, root + @"\old.gx3", m => { m.DelFlg = 1; m.Position = 2; });
            return new[] { folder, pump, old, tag };
        }

        [Fact]
        public void MigrateDB_OneVersionPerCall_ThenNothingLeft()
        {
            // The fixture's migration calls run one version each, and the third call finds nothing
            // left to run.
            Assert.Equal(new[] { MigrationOK, MigrationOK, (uint)EnReturnCode.RETURN_ERROR_MIGRATION_NOT_EXECUTED }, m_fx.Migrations);
        }

        [Fact]
        public void GetAllObjectOutlineAndDetail_DeletedOnlyWhenAsked_ReadOnlyFoldersOnlyWhenAsked()
        {
            long[] ids = Tree("AllLine");
            long readOnly = m_fx.Add("Shared", "ReadOnly Folder", 0, "Shared");
            List<ObjectDetail> list;
            List<UserDefinedTag> tags;
            uint code;

            // The first flag includes deleted objects and the second includes read-only folders.
            // With both false, old.gx3 and Shared are left out.
            Assert.True(m_logic.GetAllObjectOutline(false, false, out list, out tags, out code));
            Assert.DoesNotContain(list, o => o.ObjectID == readOnly);
            Assert.Equal(new[] { ids[1] }, list.Single(o => o.ObjectID == ids[0]).ObjectOutlineChildren.Select(c => c.ObjectID));
            Assert.Contains(tags, t => t.TagID == ids[3] && t.TagName == "AllLine-Valve");

            Assert.True(m_logic.GetAllObjectOutline(true, true, out list, out tags, out code));
            Assert.Contains(list, o => o.ObjectID == readOnly);
            Assert.Equal(new[] { ids[1], ids[2] }, list.Single(o => o.ObjectID == ids[0]).ObjectOutlineChildren.Select(c => c.ObjectID));

            // Deleted objects are excluded here, so the folder has only pump.gx3 as a child.
            Assert.True(m_logic.GetAllObjectDetail(false, true, out list, out tags, out code));
            var pump = (ObjectDetail)list.Single(o => o.ObjectID == ids[0]).ObjectOutlineChildren.Single();
            Assert.Equal(new[] { "first change" }, pump.OutLine);
            Assert.Equal(new[] { "http://localhost/doc" }, pump.URL);
            Assert.Equal("10", pump.Feature.Single().Data);
            Assert.Equal(ids[3], pump.UseTagDetail.Single().TagID);
            Assert.True(m_logic.GetAllObjectDetail(true, true, out list, out tags, out code));
            Assert.Equal(2, list.Single(o => o.ObjectID == ids[0]).ObjectOutlineChildren.Count);
        }

        [Fact]
        public void ObjectReads_DetailsOutlinesParentsExistence()
        {
            long[] ids = Tree("ReadLine");
            ObjectDetail detail;
            List<UserDefinedTag> tags;
            List<ObjectDetail> list;
            uint code;

            // GetObjectDetailsInfo climbs to the root and returns its tree
            Assert.True(m_logic.GetObjectDetailsInfo(ids[1], false, out detail, out tags, out code));
            Assert.Equal(ids[0], detail.ObjectID);
            Assert.Equal(ids[1], detail.ObjectOutlineChildren.Single().ObjectID);

            Assert.True(m_logic.GetObjectDetailInfo(ids[1], out detail, out code));
            Assert.Equal("pump.gx3", detail.ObjectName);
            Assert.Equal(new System.DateTime(2024, 1, 3, 11, 0, 0), detail.ObjectModifiedDateTime);
            // An Align value of 1 is read back as "VERTICAL".
            Assert.Equal("VERTICAL", detail.Feature.Single().Align);

            Assert.True(m_logic.GetObjectOutlines(new List<long> { ids[0] }, true, out list, out code));
            Assert.Equal(2, list.Single().ObjectOutlineChildren.Count);

            // Both ids share one parent, which is returned only once, even though old.gx3 is
            // deleted.
            Assert.True(m_logic.GetObjectParentOutline(new List<long> { ids[1], ids[2] }, out list, false, out code));
            Assert.Equal(ids[0], list.Single().ObjectID);

            List<bool> exists;
            Assert.True(m_logic.CheckObjectExistence(new List<long> { ids[1], ids[2] }, out exists, out code));
            // A deleted object reports false. An id that does not exist fails the whole call with
            // NotExistent.
            Assert.Equal(new[] { true, false }, exists);
            Assert.False(m_logic.CheckObjectExistence(new List<long> { 987654321 }, out exists, out code));
            Assert.Equal(NotExistent, code);
        }

        [Fact]
        public void UnknownObjectOrBadInputOrNoDatabase_GiveErrorCodes()
        {
            ObjectDetail detail;
            List<ObjectDetail> list;
            List<UserDefinedTag> tags;
            uint code;
            Assert.False(m_logic.GetObjectDetailInfo(987654321, out detail, out code));
            Assert.Equal(NotExistent, code);
            Assert.False(m_logic.GetObjectDetailsInfo(987654321, false, out detail, out tags, out code));
            Assert.Equal(NotExistent, code);
            // An empty id list is rejected as illegal input.
            Assert.False(m_logic.GetObjectOutlines(new List<long>(), false, out list, out code));
            Assert.Equal((uint)FENREVIAServerLogic.ServerConst.ServerConst.LOGIC_RESULTCD.INPUT_PARAM_ILLEGALL, code);

            // no PostgreSQL on port 1: every job stops at the connection check
            using (var nowhere = new ServerLogicManager(1, ServerFixture.Repo))
            {
                Assert.False(nowhere.GetCategoryList(out tags, out code));
                Assert.Equal(0x05000001u, code);
                Assert.NotEqual(OK, nowhere.GetObjectRevisionRange(1, out long[] range));
            }
        }

        [Fact]
        public void SaveCategory_AddsTagAndAssignsIt_SameNameRefused()
        {
            long obj = m_fx.Add("cat.gx3", "GX Works3", 0, "cat.gx3");
            var outline = new ObjectOutline { ObjectID = obj };
            // TagID -1 refers to the new tag with the same id in the tag list. SaveCategory
            // replaces it with the real id.
            outline.UseTagDetail.Add(new UseTagDetail { TagID = -1, UpdateDate = "2024/02/01", UpdateTime = "08:00:00" });
            List<UserDefinedTag> updated;
            ReturnInfo info;
            Assert.True(m_logic.SaveCategory(outline, new List<UserDefinedTag> { new UserDefinedTag { TagID = -1, TagName = "Motor" } }, out updated, out info));
            long motor = updated.Single(t => t.TagName == "Motor").TagID;

            List<UserDefinedTag> listed;
            uint code;
            Assert.True(m_logic.GetCategoryList(out listed, out code));
            Assert.Contains(listed, t => t.TagID == motor);
            ObjectDetail detail;
            Assert.True(m_logic.GetObjectDetailInfo(obj, out detail, out code));
            Assert.Equal(motor, detail.UseTagDetail.Single().TagID);

            // A new tag with an existing tag's name is refused, even without an outline. The
            // clashing name is returned in info.
            Assert.False(m_logic.SaveCategory(null, new List<UserDefinedTag> { new UserDefinedTag { TagID = -2, TagName = "Motor" } }, out updated, out info));
            Assert.Equal((uint)EFUNCTION_RESULT.FUNCTION_TAGREVIEW_REGISTER_SAME_TAG, info.uiReturnCode);
            Assert.Equal("Motor", info.strCategoryName);
        }

        [Fact]
        public void SearchInfo_FindsByKeywords_ListsTypes()
        {
            long[] ids = Tree("SearchLine");
            List<ObjectDetail> found;
            List<string> types;
            List<UserDefinedTag> tags;
            uint code;
            // The keywords match pump.gx3's change text and name. The folder holding it is not
            // returned.
            Assert.True(m_logic.SearchInfo(new List<string> { "first change", "pump" }, false, true, out found, out types, out tags, out code));
            Assert.Contains(found, o => o.ObjectID == ids[1]);
            Assert.DoesNotContain(found, o => o.ObjectID == ids[0]);
            Assert.Contains("GX Works3", types);

            Assert.False(m_logic.SearchInfo(null, false, true, out found, out types, out tags, out code));
            Assert.Equal((uint)FENREVIAServerLogic.DataModel.Def.def.SERVERLOGIC_RESULT_CODE.ILLEGAL_ARGUMENT, code);
        }

        [Fact]
        public void BranchesAndRevisionRange()
        {
            long root = m_fx.Add("branchroot.gx3", "GX Works3", 0, "branchroot.gx3", m => m.AddedRevision = 5);
            long branch = m_fx.Add("branch.gx3", "GX Works3", 0, "branch.gx3", m => { m.BranchRootObjectID = root; m.BranchParentObjectID = root; m.AddedRevision = 6; m.DeletedRevision = 9; });
            List<BranchInfo> branches;
            List<UserDefinedTag> tags;
            Assert.Equal(OK, m_logic.GetAllRelateBranches(branch, out branches, out tags));
            Assert.Equal(new[] { root, branch }, branches.Select(b => b.ObjectID));

            long[] range;
            Assert.Equal(OK, m_logic.GetObjectRevisionRange(root, out range));
            // With no DeletedRevision set, the upper end of the range is -1.
            Assert.Equal(new long[] { 5, -1 }, range);
            Assert.Equal(OK, m_logic.GetObjectRevisionRange(branch, out range));
            Assert.Equal(new long[] { 6, 9 }, range);
            Assert.Equal(NotExistent, m_logic.GetAllRelateBranches(987654321, out branches, out tags));
        }

        [Fact]
        public void FolderNames_RenameThenAskByRevision()
        {
            long folder = m_fx.Add("Alpha", "Folder", 0, "Alpha");
            // The folder name appears twice in the path, also as "Alpha##". Renaming rewrites both
            // places.
            long file = m_fx.Add("a.txt", "MISC", folder, @"Alpha\Alpha##\a.txt");
            bool flag;
            Assert.Equal(OK, m_logic.IsRenamedFolder(folder, "Alpha", out flag));
            Assert.False(flag);
            Assert.Equal(OK, m_logic.RenameFolder(folder, 7, "Beta"));
            Assert.Equal(OK, m_logic.IsRenamedFolder(folder, "Alpha", out flag));
            Assert.True(flag);

            string name;
            Assert.Equal(OK, m_logic.GetFolderNameAtRevision(folder, 7, out name));
            Assert.Equal("Beta", name);
            // Revision 3 comes before the rename at 7, so the old name is returned.
            Assert.Equal(OK, m_logic.GetFolderNameAtRevision(folder, 3, out name));
            Assert.Equal("Alpha", name);
            ObjectDetail detail;
            uint code;
            Assert.True(m_logic.GetObjectDetailInfo(file, out detail, out code));
            Assert.Equal(@"Beta\Beta##\a.txt", detail.ObjectRelativePath);

            List<string> names;
            // Prefix matching ignores case, so "be" finds "Beta".
            Assert.Equal(OK, m_logic.GetMatchForwardFolderNames("be", out names));
            Assert.Contains("Beta", names);
            // The name check ignores case. After the rename, the old name no longer exists.
            Assert.Equal(OK, m_logic.IsFolderNameExisted("BETA", out flag));
            Assert.True(flag);
            Assert.Equal(OK, m_logic.IsFolderNameExisted("Alpha", out flag));
            Assert.False(flag);
        }

        [Fact]
        public void IsOverTotalObjectCount_CapIsTenThousand()
        {
            bool over;
            uint code;
            Assert.True(m_logic.IsOverTotalObjectCount(0, out over, out code));
            Assert.False(over);
            // A count of 10000 already counts as over the cap.
            Assert.True(m_logic.IsOverTotalObjectCount(10000, out over, out code));
            Assert.True(over);
        }

        [Fact]
        public void ConvertDBVersionTo2_PrefixesBranchFolder()
        {
            // A path starting with a "##" branch folder and no parent folder gets the branch's
            // name prepended, as "trunk\".
            long obj = m_fx.Add("x.txt", "MISC", 0, @"trunk##\x.txt");
            uint code;
            Assert.True(m_logic.ConvertDBVersionTo2(out code));
            ObjectDetail detail;
            Assert.True(m_logic.GetObjectDetailInfo(obj, out detail, out code));
            Assert.Equal(@"trunk\trunk##\x.txt", detail.ObjectRelativePath);
        }
    }
}
