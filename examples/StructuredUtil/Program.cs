// Example: DorvaDex removes, renames and copies elements of an OLE compound file.
using System;
using System.IO;
using OpenMcdf;
using StructuredUtil;

class Program
{
    static void Main(string[] args)
    {
        string dir = args.Length > 0 ? args[0] : Path.GetTempPath();
        string file = Path.Combine(dir, "example.cfb");
        string copy = Path.Combine(dir, "example-copy.cfb");

        // A compound file with one storage holding two streams.
        using (RootStorage root = RootStorage.Create(file, OpenMcdf.Version.V3, StorageModeFlags.None))
        {
            // The using block closes the file before DorvaDex opens it.
            Storage docs = root.CreateStorage("Docs");
            using (CfbStream s = docs.CreateStream("Keep")) { s.Write(new byte[] { 1, 2, 3 }, 0, 3); }
            using (CfbStream s = docs.CreateStream("Drop")) { s.Write(new byte[] { 4 }, 0, 1); }
        }

        DorvaDex dex = new DorvaDex();
        // Each result is printed as eight hex digits. Remove runs before Rename, so the renamed
        // storage holds only Keep, and the copy is taken after both.
        Console.WriteLine("Remove Docs\\Drop      -> 0x{0:X8}", dex.Remove(file, "Docs\\Drop"));
        Console.WriteLine("Rename Docs to Papers -> 0x{0:X8}", dex.Rename(file, "Docs", "Papers"));
        Console.WriteLine("CopyTo {0} -> 0x{1:X8}", copy, dex.CopyTo(file, copy));
        Console.WriteLine("Remove from a missing file -> 0x{0:X8}", dex.Remove(Path.Combine(dir, "missing.cfb"), "Docs"));

        using (RootStorage root = RootStorage.OpenRead(copy))
        {
            // Each root entry is opened as a storage, which matches the file built above, where
            // the root holds only one storage.
            foreach (EntryInfo storage in root.EnumerateEntries())
            {
                Console.WriteLine("{0}", storage.Name);
                foreach (EntryInfo stream in root.OpenStorage(storage.Name).EnumerateEntries())
                {
                    Console.WriteLine("  {0} ({1} bytes)", stream.Name, stream.Length);
                }
            }
        }
    }
}
