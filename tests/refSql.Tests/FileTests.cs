/*
 * Exercises the refSql.FileCls routines against real files: copying and moving with preserved
 * timestamps, backups, deletion, file and folder metadata, path strings, filtered listings,
 * hashing and folder comparison, block-wise copying with progress and cancel, CSV and text I/O,
 * export, and App_Data paths. Each test takes a new folder from LogSetup.NewFolder and builds its
 * inputs with Make. By default Make stamps files with the fixed Old write time, so a copy that
 * keeps dates can be told apart from one written now. Many routines return an empty string on
 * success and an error text otherwise, and the tests check those texts' prefixes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using refSql.FileCls;
using Xunit;

namespace refSql.Tests
{
    /// <summary>
    /// Holds a Uri, a reference-type column that the CSV export test leaves null.
    /// </summary>
    public class Link
    {
        public string Name { get; set; }
        public Uri Url { get; set; }
    }

    public class FileJobTests
    {
        /// <summary>
        /// Fixed past timestamp, unlike any time a test runs at, used to detect preserved dates.
        /// </summary>
        static readonly DateTime Old = new DateTime(2020, 5, 6, 7, 8, 9);

        /// <summary>
        /// Creates missing parent folders, writes the text and, unless old is false, sets the write
        /// time to Old; returns the full path.
        /// </summary>
        static string Make(string folder, string relative, string content, bool old = true)
        {
            string path = Path.Combine(folder, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            if (old) File.SetLastWriteTime(path, Old);
            return path;
        }

        [Fact]
        public void FileCopyPathFromTo_CopiesKeepsDatesAndSkipsSameContent()
        {
            string dir = LogSetup.NewFolder("copy1");
            string from = Make(dir, "a.txt", "hello");
            string to = Path.Combine(dir, "out", "a.txt");
            // Copying creates the out folder and carries the source's write time over.
            Assert.Equal("", from.FileCopyPathFromTo(to, true));
            Assert.Equal("hello", File.ReadAllText(to));
            Assert.Equal(Old, File.GetLastWriteTime(to));
            // After the target's date is moved to now, copying the same content again brings the
            // date back to Old.
            File.SetLastWriteTime(to, DateTime.Now);
            Assert.Equal("", from.FileCopyPathFromTo(to, true));
            Assert.Equal(Old, File.GetLastWriteTime(to));
            // A missing source is reported with a message starting with from.FileDoesntExist().
            Assert.StartsWith("from.FileDoesntExist()", (from + "x").FileCopyPathFromTo(to, true));
            // Ten MiB plus 7 bytes, so the copy must handle data larger than a single buffer and a
            // short last piece.
            var big = new byte[10 * 1024 * 1024 + 7];
            new Random(2).NextBytes(big);
            string bigFrom = Path.Combine(dir, "big.bin");
            File.WriteAllBytes(bigFrom, big);
            Assert.Equal("", bigFrom.FileCopyPathFromTo(Path.Combine(dir, "out", "big.bin"), true));
            Assert.Equal(big, File.ReadAllBytes(Path.Combine(dir, "out", "big.bin")));
            // With these flags CopyFile into a folder keeps the date; the second call with default
            // flags returns false once a.txt is already there. CopyFileInfo likewise returns Ok
            // the first time and something else on repeat.
            Assert.True(FileMod.CopyFile(from, Path.Combine(dir, "m"), false, false, true));
            Assert.Equal(Old, File.GetLastWriteTime(Path.Combine(dir, "m", "a.txt")));
            Assert.False(FileMod.CopyFile(from, Path.Combine(dir, "m")));
            Assert.Equal("Ok", FileMod.CopyFileInfo(from, Path.Combine(dir, "n")));
            Assert.NotEqual("Ok", FileMod.CopyFileInfo(from, Path.Combine(dir, "n")));
        }

        [Fact]
        public void FolderCopyMove_KeepsEmptyFoldersAndDates()
        {
            string dir = LogSetup.NewFolder("tree");
            string src = Path.Combine(dir, "src");
            Make(src, "sub/b.txt", "b");
            Directory.CreateDirectory(Path.Combine(src, "empty"));
            Directory.SetLastWriteTime(Path.Combine(src, "empty"), Old);
            string paste = Path.Combine(dir, "paste");
            // CopyPaste puts the source folder itself inside the target, so files land under
            // paste/src, and the empty folder is copied with its date.
            Assert.Equal("", FileDir.CopyPaste(src, paste));
            Assert.Equal("b", File.ReadAllText(Path.Combine(paste, "src", "sub", "b.txt")));
            Assert.Equal(Old, Directory.GetLastWriteTime(Path.Combine(paste, "src", "empty")));
            // After MoveCopyPaste nothing remains at the source, while empty folders reach the
            // target.
            Assert.Equal("", FileDir.MoveCopyPaste(src, Path.Combine(dir, "cut")));
            Assert.False(Directory.Exists(src));
            Assert.True(Directory.Exists(Path.Combine(dir, "cut", "src", "empty")));
            Assert.Equal("", FileDir.Move(Path.Combine(dir, "cut"), Path.Combine(dir, "moved")));
            // Moving a folder that no longer exists returns dirFrom.DirectoryExistsFalse().
            Assert.Equal("dirFrom.DirectoryExistsFalse()", FileDir.Move(Path.Combine(dir, "cut"), dir));
            // CopyFolder and CopyFilesWithSubFolders keep the nested layout, the latter including
            // empty folders; CopyFileFromFolder copies the files straight into the target.
            FileMod.CopyFolder(Path.Combine(dir, "moved"), Path.Combine(dir, "folder"));
            Assert.True(File.Exists(Path.Combine(dir, "folder", "src", "sub", "b.txt")));
            FileMod.CopyFilesWithSubFolders(Path.Combine(dir, "moved"), Path.Combine(dir, "with"));
            Assert.True(Directory.Exists(Path.Combine(dir, "with", "src", "empty")));
            FileMod.CopyFileFromFolder(Path.Combine(dir, "moved", "src", "sub"), Path.Combine(dir, "top"));
            Assert.True(File.Exists(Path.Combine(dir, "top", "b.txt")));
        }

        [Fact]
        public void Backup_MakesTimeStampedBakFolders()
        {
            string dir = LogSetup.NewFolder("bak");
            string src = Path.Combine(dir, "site");
            Make(src, "a.txt", "a");
            // Backup makes one timestamped folder ending in _bak under site/bak, or under the
            // given target's bak folder. BackupFolderUp puts it in the parent's bak folder with
            // the name ending _bak_site.
            FileMod.Backup(src);
            string bak = Directory.GetDirectories(Path.Combine(src, "bak")).Single();
            Assert.EndsWith("_bak", bak);
            Assert.True(File.Exists(Path.Combine(bak, "a.txt")));
            FileMod.Backup(src, Path.Combine(dir, "other"));
            Assert.Single(Directory.GetDirectories(Path.Combine(dir, "other", "bak")));
            FileMod.BackupFolderUp(src);
            string up = Directory.GetDirectories(Path.Combine(dir, "bak")).Single();
            Assert.EndsWith("_bak_site", up);
            Assert.True(File.Exists(Path.Combine(up, "a.txt")));
        }

        [Fact]
        public void Delete_FilesAndFolders()
        {
            string dir = LogSetup.NewFolder("del");
            string ro = Make(dir, "a/ro.txt", "x");
            // A read-only file is still deleted, and deleting a file that is already gone also
            // returns an empty string.
            File.SetAttributes(ro, FileAttributes.ReadOnly);
            Assert.Equal("", FileDel.DeleteFile(ro));
            Assert.False(File.Exists(ro));
            Assert.Equal("", FileDel.DeleteFile(ro));
            Make(dir, "b/c/d.txt", "x");
            // A listed folder is removed with everything in it; DeleteDir on it afterwards reports
            // !Directory.Exists.
            FileDel.DeleteListDirFiles(new List<string> { Path.Combine(dir, "b") }, new List<string>());
            Assert.False(Directory.Exists(Path.Combine(dir, "b")));
            Assert.Equal("!Directory.Exists", FileDir.DeleteDir(Path.Combine(dir, "b")));
            Make(dir, "full/f.txt", "x");
            Directory.CreateDirectory(Path.Combine(dir, "empty", "inner"));
            // A folder holding only empty subfolders counts as empty and is removed, while one
            // holding a file stays.
            FileDir.DeleteDirIfEmpty(Path.Combine(dir, "full"));
            FileDir.DeleteDirIfEmpty(Path.Combine(dir, "empty"));
            Assert.True(Directory.Exists(Path.Combine(dir, "full")));
            Assert.False(Directory.Exists(Path.Combine(dir, "empty")));
            // With true the folder's contents are deleted but the folder remains; without it the
            // folder itself is removed.
            FileMod.DeleteDirectory(Path.Combine(dir, "full"), true);
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(dir, "full")));
            FileMod.DeleteDirectory(dir);
            Assert.False(Directory.Exists(dir));
        }

        [Fact]
        public void FileAndFolderFacts_RenamesAndDates()
        {
            string dir = LogSetup.NewFolder("facts");
            string file = Path.Combine(dir, "x", "a.txt");
            // default(DateTime) is passed as the creation date and Old as the write date; the
            // file's folder is created as needed.
            Assert.Equal("", FileExt.CreateFile(file, default(DateTime), Old));
            Assert.Equal(Old, FileExt.GetFileDate(file).LastWriteTime);
            File.WriteAllText(file, "12345");
            var info = FileExt.GetFileInfoExt(file);
            Assert.Equal(5, info.FileLength);
            Assert.Equal("a.txt", info.GetFileName());
            Assert.Equal("", FileExt.SetFileDate(file, Old, Old));
            Assert.Equal(Old, File.GetLastWriteTime(file));
            // Rename takes a new name rather than a path and stays in the same folder. Renaming
            // the old, now-missing path fails with a "Rename pathFile.FileDoesntExist()" prefix.
            Assert.Equal("", FileExt.Rename(file, "b.txt"));
            Assert.True(File.Exists(Path.Combine(dir, "x", "b.txt")));
            Assert.StartsWith("Rename pathFile.FileDoesntExist()", FileExt.Rename(file, "c.txt"));
            Assert.Equal("", FileDirExt.Rename(Path.Combine(dir, "x"), "y"));
            Assert.True(Directory.Exists(Path.Combine(dir, "y")));
            Assert.Equal("", FileDirExt.CreateDir(Path.Combine(dir, "z"), default(DateTime), Old));
            Assert.Equal(Old, Directory.GetLastWriteTime(Path.Combine(dir, "z")));
            // At this point the tree holds one 5-byte file, y/b.txt, plus the empty z folder,
            // giving one file and 5 bytes.
            var dirInfo = FileDirExt.GetDirExtInfo(dir);
            Assert.Equal(1, dirInfo.FileCount);
            Assert.Equal(5, dirInfo.DirLength);
            Assert.Equal(5, FileDirExt.GetDirLength(dir).Ti.Length);
            Assert.StartsWith("!Directory.Exists(path)", FileDirExt.GetDirExtInfo(Path.Combine(dir, "none")).Err);
            Assert.Equal("5 B", FileMod.GetFileSize(new List<string> { Path.Combine(dir, "y", "b.txt") }));
        }

        [Fact]
        public void FileDirPath_PathStrings()
        {
            // The trailing subpath b\c is removed from the end, and the Replace keeps the
            // comparison independent of the platform's separator. A subpath that is not a suffix
            // gives an empty string.
            Assert.Equal(@"C:\a", FileDirPath.GetDirSub(@"C:\a\b\c", @"b\c").Replace('/', '\\'));
            Assert.Equal("", FileDirPath.GetDirSub(@"C:\a\b\c", @"x"));
            char s = Path.DirectorySeparatorChar;
            // Results use the platform separator, and the parent of a file at the root is the
            // separator alone.
            Assert.Equal($"{s}a{s}b", FileDirPath.GetParent("/a/b/c.txt"));
            Assert.Equal($"{s}", FileDirPath.GetParent("/readme.txt"));
            Assert.Equal("c.txt", FileDirPath.GetFileName("/a/b/c.txt"));
            Assert.Equal($"{s}a{s}b{s}c", FileDirPath.Combine("/a/b/", "c"));
            // With true, overlap is merged: the base ends in b and the subpath starts with b, so
            // they share that segment and give C:/a/b/c. With false both are kept. Two overlapping
            // segments, www/site, merge the same way.
            Assert.Equal($"C:{s}a{s}b{s}c", FileDirPath.GetDirCombined(@"C:\a\b", @"b\c", true));
            Assert.Equal($"C:{s}a{s}b{s}b{s}c", FileDirPath.GetDirCombined(@"C:\a\b", @"b\c", false));
            Assert.Equal($"{s}srv{s}www{s}site{s}img", FileDirPath.GetDirCombined("/srv/www/site", "www/site/img", true));
            // True when the second file's folder contains the first; GetListUp keeps only
            // C:\a\d.txt, since the other file lies below its folder.
            Assert.True(FileDirPath.IsInsideUp(@"C:\a\b\c.txt", @"C:\a\d.txt"));
            Assert.False(FileDirPath.IsInsideUp(@"C:\x\c.txt", @"C:\a\d.txt"));
            Assert.Equal(new List<string> { @"C:\a\d.txt" }, FileDirPath.GetListUp(new List<string> { @"C:\a\b\c.txt", @"C:\a\d.txt" }, false));
            // GetExtFull returns every extension part in lower case, while GetExt returns only the
            // last.
            Assert.Equal("tar.gz", FileDirPath.GetExtFull("a.tar.GZ"));
            Assert.Equal("gz", FileDirPath.GetExt("a.tar.GZ"));
            string dir = LogSetup.NewFolder("root");
            Make(dir, "a/x.txt", "1");
            Make(dir, "b/y.txt", "2");
            // The root is the deepest folder common to all paths by whole segments, so web and
            // web2 give dir rather than a shared "web" prefix; bare file names give an empty
            // string.
            Assert.Equal(dir, FilePathCl.GetFolderRoot(Directory.GetFiles(dir, "*", SearchOption.AllDirectories).ToList()));
            Assert.Equal(dir, FilePathCl.GetFolderRoot(new List<string> { Path.Combine(dir, "web", "i.html"), Path.Combine(dir, "web2", "i.html") }));
            Assert.Equal("", FilePathCl.GetFolderRoot(new List<string> { "notes.txt", "map.txt" }));
        }

        [Fact]
        public void ListFiles_WithExclusionsAndEmptyFolders()
        {
            string dir = LogSetup.NewFolder("list");
            Make(dir, "top.txt", "1");
            Make(dir, "bin/skip.txt", "1");
            Make(dir, "src/keep.cs", "1");
            Make(dir, "src/old.bak", "1");
            Directory.CreateDirectory(Path.Combine(dir, "src", "empty"));
            Directory.CreateDirectory(Path.Combine(dir, "bin", "empty2"));
            // Excluding bin and .bak leaves keep.cs and top.txt. With false GetListFile finds all
            // four files, with true a single file, and a missing folder gives an empty list.
            var files = FileListDir.GetListFile(dir, new List<string> { "bin" }, new List<string> { ".bak" }).Select(Path.GetFileName).OrderBy(x => x);
            Assert.Equal(new[] { "keep.cs", "top.txt" }, files);
            Assert.Equal(4, FileListDir.GetListFile(dir, false).Count);
            Assert.Single(FileListDir.GetListFile(dir, true));
            Assert.Empty(FileListDir.GetListFile(Path.Combine(dir, "none"), false));
            Assert.Equal(3, FileDirPath.GetListFile(dir, true).Count - 1);
            // Empty folders under an excluded folder are skipped, so only src/empty is listed;
            // with nothing excluded, the other call returns two entries.
            Assert.Equal(new List<string> { Path.Combine(dir, "src", "empty") }, FileDirExt.GetListDirEmpty(dir, new List<string> { "bin" }));
            Assert.Equal(2, FileDirExt.GetListFileDirEmptyData(dir, new List<string>()).Count);
        }

        [Fact]
        public void HashAndCompareFolders()
        {
            string dir = LogSetup.NewFolder("hash");
            string a = Make(dir, "from/a.txt", "same");
            Make(dir, "from/b.txt", "only here");
            string renamed = Make(dir, "to/renamed.txt", "same");
            // The hash is compared only by length, against a 32-character literal, and identical
            // content gives identical hashes whatever the file name.
            Assert.Equal("b7f3fc2e6b4c8bcc4c5fa1e5e0ae0e4e".Length, FileHash.GetHashMd5FileHash(a, "").Length);
            Assert.Equal(FileHash.GetHashMd5FileHash(a, ""), FileHash.GetHashMd5FileHash(renamed, ""));
            Assert.NotEqual("", FileHash.GetFileHashTick(a));
            // GetFileHashTick returns an empty string for a missing file.
            Assert.Equal("", FileHash.GetFileHashTick(a + "x"));
            // The folder hash changes when a file's content changes; the original text is then
            // restored for the comparison below.
            string h1 = FileHash.GetHashDir(Path.Combine(dir, "from"), "");
            File.WriteAllText(a, "changed");
            Assert.NotEqual(h1, FileHash.GetHashDir(Path.Combine(dir, "from"), ""));
            File.WriteAllText(a, "same");
            // Files are matched by content: renamed.txt matches a.txt under another name, and
            // b.txt has no counterpart, so it is reported as not copied.
            var cmp = new FileComparison();
            cmp.AddFileFrom(new List<string> { Path.Combine(dir, "from") });
            cmp.AddFileTo(new List<string> { renamed });
            cmp.DoComparison();
            Assert.Equal("b.txt", cmp.ListNotCopied.Single().FileName);
            Assert.Equal("renamed.txt", cmp.ListRenamed.Single().FileName);
            Assert.Equal(2, FileComparison.GetListFileComparisonFolder(Path.Combine(dir, "from")).Count);
        }

        [Fact]
        public void FileCopyPart_CopiesInBlocksWithProgressAndCancel()
        {
            string dir = LogSetup.NewFolder("part");
            string from = Path.Combine(dir, "big.bin");
            var data = new byte[3 * 1024 * 1024 + 5];
            new Random(1).NextBytes(data);
            File.WriteAllBytes(from, data);
            // BufferFactor is static, so it is set to 1 here for 1 MiB blocks and restored in
            // finally.
            int old = FileCopyPart.BufferFactor;
            FileCopyPart.BufferFactor = 1;
            try
            {
                var part = new FileCopyPart();
                var progress = new List<string>();
                part.UpdateState += (s, e) => progress.Add(part.ProgresDescription);
                part.Copy(from, Path.Combine(dir, "out"), true);
                Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "out", "big.bin")));
                // 3 MiB plus 5 bytes makes four blocks and four progress events; the final
                // description shows whole megabytes, 3 MB of 3 MB.
                Assert.Equal(4, progress.Count);
                Assert.Equal("100% (3 MB of total 3 MB)", progress.Last());
                part.Copy(from, Path.Combine(dir, "again"), true);
                Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "again", "big.bin")));
                var cancel = new FileCopyPart();
                // Calling Break on the first progress event stops the copy after one block,
                // leaving exactly 1 MiB in the target.
                cancel.UpdateState += (s, e) => cancel.Break();
                cancel.Copy(from, Path.Combine(dir, "cut"), true);
                Assert.Equal(1024 * 1024, new FileInfo(Path.Combine(dir, "cut", "big.bin")).Length);
                // IternNo counts blocks from zero, so 3 is the last block: the 5 remaining bytes,
                // at 100%.
                var block = FileCopyPart.GetBlockData(new BlockRequest { PathFile = from, IternNo = 3 });
                Assert.Equal(5, block.CurrentBlockSize);
                Assert.Equal(100, block.PerCentInt);
                // Reading still succeeds while another stream holds the file open for reading with
                // read sharing.
                using (new FileStream(from, FileMode.Open, FileAccess.Read, FileShare.Read))
                    Assert.Null(FileCopyPart.GetBlockData(new BlockRequest { PathFile = from, IternNo = 3 }).Err);
                string huge = Path.Combine(dir, "huge.bin");
                // In the 2500 MiB file, block 2100 starts at 2100 × 1048576 = 2,202,009,600 bytes,
                // past Int32.MaxValue, so the read needs a 64-bit offset; a full 1 MiB block comes
                // back.
                using (var fs = new FileStream(huge, FileMode.Create)) fs.SetLength(2500L * 1024 * 1024);
                var far = FileCopyPart.GetBlockData(new BlockRequest { PathFile = huge, IternNo = 2100 });
                File.Delete(huge);
                Assert.Null(far.Err);
                Assert.Equal(1024 * 1024, far.CurrentBlockSize);
                string target = Path.Combine(dir, "blocks", "one.bin");
                // The byte-array overload writes the buffer to the target path and creates its
                // folder; only the first CurrentBlockSize bytes of the buffer are valid.
                new FileCopyPart().Copy(block.BufferFile.Take(block.CurrentBlockSize).ToArray(), target, true);
                Assert.Equal(data.Skip(3 * 1024 * 1024).ToArray(), File.ReadAllBytes(target));
                Assert.NotNull(FileCopyPart.GetBlockData(new BlockRequest { PathFile = from + "x" }).Err);
            }
            finally { FileCopyPart.BufferFactor = old; }
        }

        [Fact]
        public void ReadCsvAndText()
        {
            string dir = LogSetup.NewFolder("csv");
            // The third line has a single field and the file ends with a newline; Make is told to
            // leave the dates alone.
            string csv = Make(dir, "a.csv", "h1,h2\na,b\nc\n", false);
            // With false the header line is skipped, giving 2 rows; the default keeps it, giving
            // 3.
            var rows = FileImport.GetListWordsFromCsv(csv, false);
            Assert.Equal(2, rows.Count);
            Assert.Equal(new List<string> { "a", "b" }, rows[0]);
            Assert.Equal(3, FileImport.GetListWordsFromCsv(csv).Count);
            string quoted = Make(dir, "q.csv", "\"x, y\",\"z\"\n", false);
            // Quoted fields keep their commas, and a blank line becomes a row holding one empty
            // string.
            Assert.Equal(new List<string> { "x, y", "z" }, FileImport.GetListWordsFromCsvWithQuotes(quoted).Single());
            string blankLine = Make(dir, "q2.csv", "\"x\",\"z\"\n\n", false);
            Assert.Equal(new List<string> { "" }, FileImport.GetListWordsFromCsvWithQuotes(blankLine)[1]);
            Assert.Empty(FileImport.GetArrStrFromCsv(Make(dir, "empty.csv", "", false)));
            // The grid is sized by the widest row, and cells missing from short rows stay null.
            string[,] arr = FileImport.GetArrStrFromCsv(csv, false);
            Assert.Equal("b", arr[0, 1]);
            Assert.Null(arr[1, 1]);
            // GetListFrom returns the given number of raw lines from the start; a missing file
            // gives an empty list from the CSV reader.
            Assert.Equal(new List<string> { "h1,h2", "a,b" }, FileImport.GetListFrom(csv, 2));
            Assert.Empty(FileImport.GetListWordsFromCsv(csv + "x"));
            string flags = Make(dir, "f.txt", "1\n0\n", false);
            var txt = new FileTxt(flags);
            // The first character of the given line is read as a flag: 1 is true, 0 false.
            Assert.True(txt.GetFirstLetterBool(0));
            Assert.False(txt.GetFirstLetterBool(1));
        }

        [Fact]
        public void WriteText()
        {
            string dir = LogSetup.NewFolder("write");
            string path = Path.Combine(dir, "sub", "t.txt");
            // Save creates the subfolder. SafeToOneFileNotSafe appends a line, while SaveNotSafe
            // and the instance Save replace the whole content.
            Assert.Equal("", FileTxt.Save(path, new List<string> { "a" }));
            FileTxt.SafeToOneFileNotSafe(path, "b");
            Assert.Equal(new[] { "a", "b" }, File.ReadAllLines(path));
            FileTxt.SaveNotSafe(path, "c");
            Assert.Equal("c", File.ReadAllText(path));
            new FileTxt(path).Save("d");
            Assert.Equal("d", path.GetFileContent());
            string path2 = Path.Combine(dir, "e.txt");
            // The extension methods return an empty string on success.
            Assert.Equal("", path2.SaveContent("e"));
            Assert.Equal("e", File.ReadAllText(path2));
            Assert.Equal("", path2.SaveLines(new List<string> { "f", "g" }));
            Assert.Equal(new[] { "f", "g" }, File.ReadAllLines(path2));
        }

        [Fact]
        public void ExportListGridAndXml()
        {
            string dir = LogSetup.NewFolder("export");
            var export = new FileExport();
            // Given a folder with a trailing separator, ExportToCsv creates one .csv there, with a
            // header row and one data row.
            export.ExportToCsv(new List<Item> { new Item { Id = 1, Name = "a" } }, dir + Path.DirectorySeparatorChar);
            string csv = Directory.GetFiles(dir, "*.csv").Single();
            var lines = File.ReadAllLines(csv);
            Assert.Equal(2, lines.Length);
            Assert.Contains("Name", lines[0]);
            Assert.Contains("a", lines[1]);
            string links = LogSetup.NewFolder("links") + Path.DirectorySeparatorChar;
            // A null Uri column does not stop the row from being written, and the row starts with
            // the Name value.
            new FileExport().ExportToCsv(new List<Link> { new Link { Name = "none" } }, links);
            Assert.StartsWith("none", File.ReadAllLines(Directory.GetFiles(links, "*.csv").Single())[1]);
            string texts = LogSetup.NewFolder("texts") + Path.DirectorySeparatorChar;
            // An empty list still produces a file holding a single empty line.
            new FileExport().ExportToCsv(new List<string>(), texts);
            Assert.Equal(new[] { "" }, File.ReadAllLines(Directory.GetFiles(texts, "*.csv").Single()));
            // The 2D overload writes each row, joined by the given separator, into the named file.
            new FileExport().ExportToCsv(new[,] { { "h1", "h2" }, { "1", "2" } }, dir, "grid.csv", ";");
            Assert.Equal(new[] { "h1;h2", "1;2" }, File.ReadAllLines(Path.Combine(dir, "grid.csv")));
            // ExportToXml combines PathFolder and FileNameOut and adds .xml, in a format that
            // Serializing reads back.
            var xml = new FileExport { PathFolder = dir + Path.DirectorySeparatorChar, FileNameOut = "items" };
            xml.ExportToXml(new List<Item> { new Item { Id = 5 } });
            Assert.Equal(5, Serializing.GetDeserInstanceFilePath<List<Item>>(Path.Combine(dir, "items.xml")).Single().Id);
        }

        [Fact]
        public void AppDataPaths()
        {
            // A missing file gives Err FileDoesntExist while PathFile still holds the rooted
            // App_Data path; GetPathAppData returns the relative path instead.
            var missing = AppDataCls.AppData.GetAppData("cfg", "none.json");
            Assert.Equal("FileDoesntExist", missing.Err);
            Assert.EndsWith(Path.Combine("App_Data", "cfg", "none.json"), missing.PathFile);
            Assert.True(Path.IsPathRooted(missing.PathFile));
            Assert.Equal(Path.Combine("App_Data", "x.json"), FilePathCl.GetPathAppData("x.json"));
        }
    }
}
