using System;
using System.IO;
using System.Linq;
using OpenMcdf;
using StructuredUtil;
using Xunit;

/// <summary>
/// Each test gets its own directory and compound file, both removed in Dispose.
/// </summary>
public class DorvaDexTests : IDisposable
{
    private readonly string m_dir = Path.Combine(Path.GetTempPath(), "dorvadex-" + Guid.NewGuid().ToString("N"));
    private readonly string m_file;

    public DorvaDexTests()
    {
        Directory.CreateDirectory(m_dir);
        m_file = Path.Combine(m_dir, "a.cfb");
        // Docs holds One (3 bytes) and Two (1 byte). The root is disposed so the file is complete
        // before the tests open it.
        using (RootStorage root = RootStorage.Create(m_file, OpenMcdf.Version.V3, StorageModeFlags.None))
        {
            Storage docs = root.CreateStorage("Docs");
            using (CfbStream s = docs.CreateStream("One")) { s.Write(new byte[] { 1, 2, 3 }, 0, 3); }
            using (CfbStream s = docs.CreateStream("Two")) { s.Write(new byte[] { 4 }, 0, 1); }
        }
    }

    public void Dispose()
    {
        Directory.Delete(m_dir, true);
    }

    private static string[] Names(Storage storage)
    {
        // Sorted so the comparison does not depend on enumeration order.
        return storage.EnumerateEntries().Select(e => e.Name).OrderBy(n => n).ToArray();
    }

    [Fact]
    public void RemoveDeletesTheStream()
    {
        // 0 means success, and a backslash separates storage from stream.
        Assert.Equal(0, new DorvaDex().Remove(m_file, "Docs\\Two"));
        using (RootStorage root = RootStorage.OpenRead(m_file))
        {
            Assert.Equal(new[] { "One" }, Names(root.OpenStorage("Docs")));
        }
    }

    [Fact]
    public void RenameMovesTheStorageWithItsStreams()
    {
        // Renaming a storage keeps its streams under the new name.
        Assert.Equal(0, new DorvaDex().Rename(m_file, "Docs", "Papers"));
        using (RootStorage root = RootStorage.OpenRead(m_file))
        {
            Assert.Equal(new[] { "Papers" }, Names(root));
            Assert.Equal(new[] { "One", "Two" }, Names(root.OpenStorage("Papers")));
            // The 3 bytes written to One in the constructor.
            Assert.Equal(3, root.OpenStorage("Papers").OpenStream("One").Length);
        }
    }

    [Fact]
    public void CopyToWritesTheRootIntoAnotherFile()
    {
        string copy = Path.Combine(m_dir, "b.cfb");
        Assert.Equal(0, new DorvaDex().CopyTo(m_file, copy));
        using (RootStorage root = RootStorage.OpenRead(copy))
        {
            Assert.Equal(new[] { "One", "Two" }, Names(root.OpenStorage("Docs")));
        }
    }

    [Fact]
    public void ErrorsComeBackAsStorageResults()
    {
        DorvaDex dex = new DorvaDex();
        // A missing file and a missing stream both give STG_E_FILENOTFOUND.
        Assert.Equal(CStructuredStorageManager.STG_E_FILENOTFOUND, dex.Remove(Path.Combine(m_dir, "none.cfb"), "Docs"));
        Assert.Equal(CStructuredStorageManager.STG_E_FILENOTFOUND, dex.Remove(m_file, "Docs\\Three"));
        // A missing storage along the path gives STG_E_PATHNOTFOUND instead.
        Assert.Equal(CStructuredStorageManager.STG_E_PATHNOTFOUND, dex.Remove(m_file, "Nope\\One"));
        // The target name already exists as a sibling.
        Assert.Equal(CStructuredStorageManager.STG_E_FILEALREADYEXISTS, dex.Rename(m_file, "Docs\\One", "Two"));
        Assert.Equal(CStructuredStorageManager.STG_E_INVALIDPOINTER, dex.Remove(m_file, null));
        File.WriteAllText(Path.Combine(m_dir, "plain.txt"), "not a compound file");
        // A plain text file is rejected by its header.
        Assert.Equal(CStructuredStorageManager.STG_E_INVALIDHEADER, dex.CopyTo(Path.Combine(m_dir, "plain.txt"), Path.Combine(m_dir, "c.cfb")));
    }
}
