/*
 * Exercises ObjectModelRepository against the fixture's database: adding, finding, updating,
 * deleting, moving, keyword search, folder renames, branch lookups and revision ranges. Each test
 * opens repositories on fresh connections from DBServiceManager.GetConnection and often reads back
 * through a second repository, so it sees what reached the database. Add's result is read back by
 * a second repository without a Save call, while Update, Delete and Move are followed by Save
 * before anything reads them. Each test makes its own rows, with its own names and keywords, in
 * the shared database.
 */
using System.Collections.Generic;
using System.Linq;
using IQAPDBService;
using IQAPDBService.DataModel;
using IQAPDBService.Repository;
using IQAPDBService.Util;
using Xunit;

namespace DBService.Tests
{
    [Collection("db")]
    public class ObjectModelRepositoryTests
    {
        private const uint OK = (uint)ReturnCode.OK;
        private readonly DatabaseFixture m_db;

        public ObjectModelRepositoryTests(DatabaseFixture db)
        {
            m_db = db;
        }

        /// <summary>
        /// Each call opens a new connection and repository; callers dispose it with using.
        /// </summary>
        private ObjectModelRepository Open()
        {
            return new ObjectModelRepository(new DBServiceManager().GetConnection(m_db.Port, 1));
        }

        /// <summary>
        /// Fills every text field with fixed values so each test only passes what it checks.
        /// ObjectID stays unset for Add to fill, and remarks carries the keywords the search test
        /// looks for.
        /// </summary>
        internal static ObjectModel NewObject(string name, string type, long parentID, string path, string remarks = "remarks")
        {
            return new ObjectModel
            {
                ObjectName = name, ObjectType = type, ObjectSubType = "", ObjectSupportModel = "model", ObjectFileName = name,
                Creator = "creator", Remarks = remarks, ParentObjectID = parentID, ObjectRelativePath = path,
                RegistratedDate = "2024/01/02", RegistratedTime = "10:00:00", ObjectModifiedDate = "2024/01/02", ObjectModifiedTime = "10:00:00",
            };
        }

        /// <summary>
        /// Asserts that the add succeeded with OK, then returns the ObjectID the repository wrote
        /// back into the passed model.
        /// </summary>
        internal static long Add(ObjectModelRepository repo, ObjectModel model)
        {
            uint code;
            Assert.True(repo.Add(model, out code));
            Assert.Equal(OK, code);
            return model.ObjectID;
        }

        [Fact]
        public void Add_FindById_FindChildren()
        {
            using (var repo = Open())
            {
                long folder = Add(repo, NewObject("AddFolder", "Folder", 0, "AddFolder"));
                // b.txt is added first with Position 2 and a.txt second with Position 1. The
                // expected ["a.txt","b.txt"] order therefore matches Position and name, but not
                // insertion order.
                var second = NewObject("b.txt", "MISC", folder, @"AddFolder\b.txt");
                second.Position = 2;
                Add(repo, second);
                var first = NewObject("a.txt", "MISC", folder, @"AddFolder\a.txt");
                first.Position = 1;
                Add(repo, first);

                ObjectModel found;
                uint code;
                using (var other = Open())
                {
                    Assert.True(other.FindById(folder, out found, out code));
                    Assert.Equal("AddFolder", found.ObjectName);

                    List<ObjectModel> children;
                    // false leaves deleted children out; the delete test shows true bringing them
                    // back.
                    Assert.True(other.FindChildren(folder, false, out children, out code));
                    Assert.Equal(new[] { "a.txt", "b.txt" }, children.Select(c => c.ObjectName));
                }
            }
        }

        [Fact]
        public void UnknownId_GivesTargetDataNonExistent()
        {
            using (var repo = Open())
            {
                ObjectModel found;
                uint code;
                // An ID far above any the tests create. FindById, GetObjectRevisionRange and
                // RenameFolder all report the missing row as TargetDataNonExistent.
                Assert.False(repo.FindById(987654321, out found, out code));
                Assert.Equal((uint)ReturnCode.TargetDataNonExistent, code);
                long[] range;
                Assert.Equal((uint)ReturnCode.TargetDataNonExistent, repo.GetObjectRevisionRange(987654321, out range));
                Assert.Equal((uint)ReturnCode.TargetDataNonExistent, repo.RenameFolder(987654321, 1, "x"));
                // Update and Delete look the row up with Single, which reports a DB access error
                Assert.False(repo.Delete(new ObjectModel { ObjectID = 987654321 }, out code));
                Assert.Equal((uint)ReturnCode.DBAccessError, code);
            }
        }

        [Fact]
        public void Update_ReplacesRelationItemsTagsAndFeatures()
        {
            long id;
            using (var repo = Open())
            {
                id = Add(repo, NewObject("upd.txt", "MISC", 0, "upd.txt"));
            }
            using (var repo = Open())
            {
                var model = NewObject("upd2.txt", "MISC", 0, "moved\\upd2.txt");
                model.ObjectID = id;
                model.Position = 7;
                model.RelationItemsModels = new List<RelationItemsModel> { new RelationItemsModel { ObjectID = id, SubID = 0, DataType = 2, Data = "http://x" } };
                model.UseTagDetailModels = new List<UseTagDetailModel> { new UseTagDetailModel { ObjectID = id, TagID = 11 }, new UseTagDetailModel { ObjectID = id, TagID = 12 } };
                model.FeatureModels = new List<FeatureModel>
                {
                    new FeatureModel { ObjectID = id, SubID = 0, FeatureName = "f", Data = "d",
                        FeatureDetailModels = new List<FeatureDetailModel> { new FeatureDetailModel { ObjectID = id, SubID = 0, FeatureDetailID = 1, Data = "dd" } } },
                };
                uint code;
                // Passed true. This is the update whose relative path and Position the final read
                // still shows.
                Assert.True(repo.Update(model, true, out code));
                Assert.True(repo.Save(out code));
            }
            using (var repo = Open())
            {
                // a second update replaces the child rows instead of adding to them
                var model = NewObject("upd3.txt", "MISC", 0, "upd3.txt");
                model.ObjectID = id;
                model.RelationItemsModels = new List<RelationItemsModel>();
                model.UseTagDetailModels = new List<UseTagDetailModel> { new UseTagDetailModel { ObjectID = id, TagID = 12 } };
                model.FeatureModels = new List<FeatureModel> { new FeatureModel { ObjectID = id, SubID = 0, FeatureName = "g", Data = "e" } };
                uint code;
                // Passed false this time. The final checks expect the name to change, while the
                // relative path and Position from the first update stay.
                Assert.True(repo.Update(model, false, out code));
                Assert.True(repo.Save(out code));
            }
            using (var repo = Open())
            {
                // the instance FindById tracks, edited and handed back, keeps its child rows
                ObjectModel tracked;
                uint code;
                Assert.True(repo.FindById(id, out tracked, out code));
                tracked.Remarks = "edited";
                Assert.True(repo.Update(tracked, false, out code));
                Assert.True(repo.Save(out code));
            }
            using (var repo = Open())
            {
                ObjectModel found;
                uint code;
                Assert.True(repo.FindById(id, out found, out code));
                Assert.Equal("upd3.txt", found.ObjectName);
                Assert.Equal("edited", found.Remarks);
                Assert.Equal(@"moved\upd2.txt", found.ObjectRelativePath);
                Assert.Equal(7, found.Position);
                // An empty relation list, only tag 12, and feature g without details show that the
                // second update replaced each child table, including the feature details the first
                // update added.
                Assert.Empty(found.RelationItemsModels);
                Assert.Equal(new long[] { 12 }, found.UseTagDetailModels.Select(t => t.TagID));
                Assert.Equal("g", found.FeatureModels.Single().FeatureName);
                Assert.Empty(found.FeatureModels.Single().FeatureDetailModels);
            }
        }

        [Fact]
        public void Delete_SetsDelFlg_And_Move_SetsPosition()
        {
            long keep, gone;
            using (var repo = Open())
            {
                long folder = Add(repo, NewObject("DelFolder", "Folder", 0, "DelFolder"));
                keep = Add(repo, NewObject("keep.txt", "MISC", folder, @"DelFolder\keep.txt"));
                gone = Add(repo, NewObject("gone.txt", "MISC", folder, @"DelFolder\gone.txt"));
                uint code;
                // The row stays in the table. FindChildren with false no longer returns it, but
                // FindChildren with true returns it with DelFlg 1 and the DeletedRevision given
                // here.
                Assert.True(repo.Delete(new ObjectModel { ObjectID = gone, Position = 9, DeletedRevision = 4 }, out code));
                // Move is given only ObjectID and Position, and the read-back shows Position 5 on
                // keep.txt.
                Assert.True(repo.Move(new ObjectModel { ObjectID = keep, Position = 5 }, out code));
                Assert.True(repo.Save(out code));

                List<ObjectModel> children;
                using (var other = Open())
                {
                    Assert.True(other.FindChildren(folder, false, out children, out code));
                    Assert.Equal(new[] { keep }, children.Select(c => c.ObjectID));
                    Assert.Equal(5, children[0].Position);
                    Assert.True(other.FindChildren(folder, true, out children, out code));
                    var deleted = children.Single(c => c.ObjectID == gone);
                    Assert.Equal(1, deleted.DelFlg);
                    Assert.Equal(4, deleted.DeletedRevision);
                }
            }
        }

        [Fact]
        public void SearchInfo_ReturnsObjectsMatchingEveryKeyword()
        {
            long both, one;
            using (var repo = Open())
            {
                both = Add(repo, NewObject("s1.txt", "MISC", 0, "s1.txt", "kw-alpha"));
                one = Add(repo, NewObject("s2.txt", "MISC", 0, "s2.txt", "kw-alpha"));
            }
            using (var repo = Open())
            {
                var model = NewObject("s1.txt", "MISC", 0, "s1.txt", "kw-alpha");
                model.ObjectID = both;
                model.RelationItemsModels = new List<RelationItemsModel>();
                model.UseTagDetailModels = new List<UseTagDetailModel>();
                // kw-beta goes only into a feature's Data on the first object, so its keywords
                // match in two places: remarks and a feature.
                model.FeatureModels = new List<FeatureModel> { new FeatureModel { ObjectID = both, SubID = 0, FeatureName = "f", Data = "kw-beta" } };
                uint code;
                Assert.True(repo.Update(model, false, out code));
                Assert.True(repo.Save(out code));

                List<ObjectModel> found;
                // An object must match every keyword to be returned, so only s1, which carries
                // both, is found.
                Assert.True(repo.SearchInfo(new List<string> { "kw-alpha", "kw-beta" }, out found, out code));
                Assert.Equal(new[] { both }, found.Select(o => o.ObjectID));
                Assert.True(repo.SearchInfo(new List<string> { "kw-alpha" }, out found, out code));
                // The order of this search result is not asserted, so the IDs are sorted before
                // comparing.
                Assert.Equal(new[] { both, one }, found.Select(o => o.ObjectID).OrderBy(i => i));

                // An empty keyword list fails with ArgumentError instead of matching everything.
                Assert.False(repo.SearchInfo(new List<string>(), out found, out code));
                Assert.Equal((uint)ReturnCode.ArgumentError, code);
            }
        }

        [Fact]
        public void RenameFolder_KeepsHistoryAndRewritesPaths()
        {
            using (var repo = Open())
            {
                long folder = Add(repo, NewObject("OldName", "Folder", 0, "OldName"));
                // The folder name also appears inside a later path segment as OldName##. The
                // expected path after the rename shows that segment rewritten too.
                long misc = Add(repo, NewObject("m", "MISC", folder, @"OldName\OldName##\m"));
                // deep's parent is misc, yet its stored path starts with the folder's name, and
                // that path is rewritten as well.
                long deep = Add(repo, NewObject("d", "GX Works3", misc, @"OldName\sub\d"));

                // 10 is the revision from which the new name counts: GetFolderNameAtRevision gives
                // the old name at 5 and the new one at 10.
                Assert.Equal(OK, repo.RenameFolder(folder, 10, "NewName"));

                using (var other = Open())
                {
                    ObjectModel found;
                    uint code;
                    Assert.True(other.FindById(misc, out found, out code));
                    Assert.Equal(@"NewName\NewName##\m", found.ObjectRelativePath);
                    Assert.True(other.FindById(deep, out found, out code));
                    Assert.Equal(@"NewName\sub\d", found.ObjectRelativePath);

                    string name;
                    Assert.Equal(OK, other.GetFolderNameAtRevision(folder, 5, out name));
                    Assert.Equal("OldName", name);
                    Assert.Equal(OK, other.GetFolderNameAtRevision(folder, 10, out name));
                    Assert.Equal("NewName", name);

                    bool renamed;
                    // True for a former name of the renamed folder. It is false for misc, which
                    // was never a renamed folder, even when asked with the new name in other case.
                    Assert.Equal(OK, other.IsRenamedFolder(folder, "OldName", out renamed));
                    Assert.True(renamed);
                    Assert.Equal(OK, other.IsRenamedFolder(misc, "newname", out renamed));
                    Assert.False(renamed);

                    List<string> names;
                    // The forward match ignores case: "newn" finds NewName.
                    Assert.Equal(OK, other.GetMatchForwardFolderNames("newn", out names));
                    Assert.Equal(new[] { "NewName" }, names);

                    bool exists;
                    // The existence check compares current names without regard to case, and the
                    // old name no longer counts.
                    Assert.Equal(OK, other.IsFolderNameExisted("NEWNAME", out exists));
                    Assert.True(exists);
                    Assert.Equal(OK, other.IsFolderNameExisted("OldName", out exists));
                    Assert.False(exists);
                }
            }
        }

        [Fact]
        public void GetAllRelateBranches_ReturnsRootAndBranches()
        {
            using (var repo = Open())
            {
                long root = Add(repo, NewObject("trunk", "MISC", 0, "trunk"));
                var branch = NewObject("branch", "MISC", 0, "branch");
                // The branch points at the root as both its root and its parent.
                branch.BranchRootObjectID = root;
                branch.BranchParentObjectID = root;
                long branchID = Add(repo, branch);

                List<ObjectModel> related;
                // Asking from the branch or from the root gives the same list, root first.
                Assert.Equal(OK, repo.GetAllRelateBranches(branchID, out related));
                Assert.Equal(new[] { root, branchID }, related.Select(o => o.ObjectID));
                Assert.Equal(OK, repo.GetAllRelateBranches(root, out related));
                Assert.Equal(new[] { root, branchID }, related.Select(o => o.ObjectID));
            }
        }

        [Fact]
        public void GetObjectRevisionRange_FromAddedDeletedAndStep2Revision()
        {
            using (var repo = Open())
            {
                // old has neither AddedRevision nor DeletedRevision set.
                long old = Add(repo, NewObject("old", "MISC", 0, "old"));
                var added = NewObject("added", "MISC", 0, "added");
                added.AddedRevision = 5;
                long addedID = Add(repo, added);
                var deleted = NewObject("deleted", "MISC", 0, "deleted");
                deleted.AddedRevision = 5;
                deleted.DeletedRevision = 8;
                long deletedID = Add(repo, deleted);

                long[] range;
                Assert.Equal(OK, repo.GetObjectRevisionRange(old, out range));
                // With no added or deleted revision the range is 0 to 1. The 1 matches the
                // SvnRevisionBeforeStep2 row the fixture's migration stored.
                Assert.Equal(new long[] { 0, 1 }, range);
                Assert.Equal(OK, repo.GetObjectRevisionRange(addedID, out range));
                // An object added at 5 and never deleted gets -1 as its end.
                Assert.Equal(new long[] { 5, -1 }, range);
                Assert.Equal(OK, repo.GetObjectRevisionRange(deletedID, out range));
                // Both stored revisions come back as they were set.
                Assert.Equal(new long[] { 5, 8 }, range);
            }
        }
    }
}
