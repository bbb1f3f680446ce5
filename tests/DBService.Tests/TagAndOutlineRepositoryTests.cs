using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IQAPDBService;
using IQAPDBService.DataModel;
using IQAPDBService.Repository;
using MiroMex.DataModel;
using Xunit;

namespace DBService.Tests
{
    /// <summary>
    /// The "db" collection shares one DatabaseFixture, and xUnit runs no two of its tests at the
    /// same time.
    /// </summary>
    [Collection("db")]
    public class TagAndOutlineRepositoryTests
    {
        private readonly DatabaseFixture m_db;

        public TagAndOutlineRepositoryTests(DatabaseFixture db)
        {
            m_db = db;
        }

        private System.Data.Common.DbConnection Connection()
        {
            // Each repository gets its own new connection on the fixture's port.
            return new DBServiceManager().GetConnection(m_db.Port, 1);
        }

        [Fact]
        public void ObjectOutline_FindAll_FindChildren_GetObjectCount()
        {
            long folder, child;
            // Other tests add objects to the same database, so the count is compared as a
            // difference from this starting value.
            int before;
            uint code;
            using (var outline = new ObjectOutlineModelRepository(Connection()))
            {
                Assert.True(outline.GetObjectCount(out before, out code));
            }
            using (var repo = new ObjectModelRepository(Connection()))
            {
                folder = ObjectModelRepositoryTests.Add(repo, ObjectModelRepositoryTests.NewObject("OutlineFolder", "Folder", 0, "OutlineFolder"));
                child = ObjectModelRepositoryTests.Add(repo, ObjectModelRepositoryTests.NewObject("o.txt", "MISC", folder, @"OutlineFolder\o.txt"));
                // This third object is deleted before Save, so the count rises by 2 (folder and
                // o.txt), not 3.
                long gone = ObjectModelRepositoryTests.Add(repo, ObjectModelRepositoryTests.NewObject("x.txt", "MISC", folder, @"OutlineFolder\x.txt"));
                Assert.True(repo.Delete(new ObjectModel { ObjectID = gone }, out code));
                Assert.True(repo.Save(out code));
            }
            using (var outline = new ObjectOutlineModelRepository(Connection()))
            {
                int after;
                Assert.True(outline.GetObjectCount(out after, out code));
                Assert.Equal(before + 2, after);

                List<ObjectOutlineModel> list;
                // With false only o.txt comes back. With true the deleted x.txt is listed as well,
                // giving 2.
                Assert.True(outline.FindChildren(folder, false, out list, out code));
                Assert.Equal(new[] { child }, list.Select(o => o.ObjectID));
                Assert.True(outline.FindChildren(folder, true, out list, out code));
                Assert.Equal(2, list.Count);
                Assert.True(outline.FindAll(false, out list, out code));
                Assert.Contains(list, o => o.ObjectID == child && o.ObjectName == "o.txt");
                // A successful find leaves code 1.
                Assert.Equal(1u, code);

                ObjectOutlineModel one;
                Assert.False(outline.FindById(987654321, out one, out code));
                // A missing ID answers false with this code and does not throw.
                Assert.Equal(83886086u, code);
            }
        }

        [Fact]
        public void UserDefinedTag_Add_Update_FindActiveAll()
        {
            uint code;
            var added = new UserDefinedTagModel { TagName = "tag-red", TagColor_R = 255 };
            var removed = new UserDefinedTagModel { TagName = "tag-old" };
            using (var tags = new UserDefinedTagModelRepository(Connection()))
            {
                Assert.True(tags.Add(added, false, out code));
                Assert.True(tags.Add(removed, true, out code));
            }
            using (var tags = new UserDefinedTagModelRepository(Connection()))
            {
                // The update object sets only TagColorB, so its other colours go in as 0.
                Assert.True(tags.Update(new UserDefinedTag { TagID = added.TagID, TagName = "tag-blue", TagColorB = 200 }, true, out code));
                // DelFlg marks the tag deleted, which keeps it out of FindActiveAll.
                Assert.True(tags.Update(new UserDefinedTag { TagID = removed.TagID, TagName = "tag-old", DelFlg = true }, true, out code));
            }
            using (var tags = new UserDefinedTagModelRepository(Connection()))
            {
                List<UserDefinedTagModel> active;
                Assert.True(tags.FindActiveAll(out active, out code));
                var tag = active.Single(t => t.TagID == added.TagID);
                Assert.Equal("tag-blue", tag.TagName);
                // R was 255 when added and reads 0 now, so Update overwrites all colours rather
                // than merging.
                Assert.Equal(0, tag.TagColor_R);
                Assert.Equal(200, tag.TagColor_B);
                Assert.DoesNotContain(active, t => t.TagID == removed.TagID);

                // A null tag answers false with DB_ARGUMENT_ERROR instead of throwing.
                Assert.False(tags.Update(null, true, out code));
                Assert.Equal(MiroMex.CommonDefine.RETURN_CODE.DB_ARGUMENT_ERROR, code);
            }
        }

        [Fact]
        public void UseTagDetail_Update_DeletebyCategoryID()
        {
            uint code;
            // The fixed ObjectID is what the final query filters on.
            var outline = new ObjectOutline { ObjectID = 424242 };
            outline.UseTagDetail = new ObservableCollection<UseTagDetail>
            {
                new UseTagDetail { TagID = 31, UpdateDate = "2024/01/02", UpdateTime = "10:00:00" },
                new UseTagDetail { TagID = 32 },
            };
            using (var details = new UseTagDetailModelRepository(Connection()))
            {
                Assert.True(details.Update(outline, true, out code));
            }
            // The second Update sends 31 and 33. Tag 32 is gone afterwards, so Update replaces the
            // stored set.
            outline.UseTagDetail.RemoveAt(1);
            outline.UseTagDetail.Add(new UseTagDetail { TagID = 33 });
            using (var details = new UseTagDetailModelRepository(Connection()))
            {
                Assert.True(details.Update(outline, true, out code));
                // DeletebyCategoryID(31) takes out the row with 31, leaving only 33.
                Assert.True(details.DeletebyCategoryID(31, out code));
                // Save follows the delete here, as with ObjectModelRepository above.
                Assert.True(details.Save(out code));
            }
            using (var details = new UseTagDetailModelRepository(Connection()))
            {
                List<UseTagDetailModel> all;
                Assert.True(details.FindAll(out all, out code));
                Assert.Equal(new long[] { 33 }, all.Where(d => d.ObjectID == 424242).Select(d => d.TagID));
            }
        }
    }
}
