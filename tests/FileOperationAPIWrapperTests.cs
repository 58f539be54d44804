/*
 * Checks the file-operation wrapper against real files in a fresh temporary folder. The
 * constructor points XDG_DATA_HOME into that folder, so the desktop trash, kept under Trash/files
 * of the data home, lands there and can be searched by file name. Dispose then removes the whole
 * folder, trash included. The tests cover recycling, permanent deletion, copying and moving, plus
 * failure on a missing path.
 */
using System;
using System.IO;
using flickrLightning.Tools;
using Xunit;

namespace flickrParserInstall.Tests
{
    public class FileOperationAPIWrapperTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string trash;

        public FileOperationAPIWrapperTests()
        {
            Directory.CreateDirectory(root);
            // xUnit builds a new instance for each test, so each test starts with its own empty
            // trash.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
            trash = Path.Combine(root, "data", "Trash", "files");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        string MakeFile(string name)
        {
            string path = Path.Combine(root, name);
            // Each file holds its own name as its content, which the copy test reads back to check
            // the target.
            File.WriteAllText(path, name);
            return path;
        }

        [Fact]
        public void MoveToRecycleBinSendsThePathToTheTrash()
        {
            string path = MakeFile("a.txt");

            Assert.True(FileOperationAPIWrapper.MoveToRecycleBin(path));
            Assert.False(File.Exists(path));
            Assert.True(File.Exists(Path.Combine(trash, "a.txt")));
        }

        [Fact]
        public void MoveMultiFilesToRecycleBinSendsEveryPathToTheTrash()
        {
            string[] paths = { MakeFile("a.txt"), MakeFile("b.txt") };

            Assert.True(FileOperationAPIWrapper.MoveMultiFilesToRecycleBin(paths));
            // Only the names are compared. They are sorted first because the order of
            // Directory.GetFiles is not fixed.
            string[] recycled = Array.ConvertAll(Directory.GetFiles(trash), Path.GetFileName);
            Array.Sort(recycled);
            Assert.Equal(new[] { "a.txt", "b.txt" }, recycled);
        }

        [Fact]
        public void DeleteCompletelySilentRemovesThePathForGood()
        {
            string path = MakeFile("a.txt");

            Assert.True(FileOperationAPIWrapper.DeleteCompletelySilent(path));
            Assert.False(File.Exists(path));
            // When no trash folder exists at all, the file was removed for good rather than
            // recycled.
            Assert.False(Directory.Exists(trash));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CopyCopiesOrMovesTheFile(bool deleteSourceFile)
        {
            // Plain paths of several lengths: without the list's second null, the shell reads on
            // past the path into whatever follows it in memory, which breaks some lengths.
            foreach (string name in new[] { "a", "ab", "abc", "abcd" })
            {
                string source = MakeFile(name);
                string target = Path.Combine(root, name + ".copy");

                // Copy reports success as 0, unlike the bool results of the recycling calls.
                Assert.Equal(0, FileOperationAPIWrapper.Copy(source, target, deleteSourceFile));
                Assert.Equal(name, File.ReadAllText(target));
                Assert.Equal(!deleteSourceFile, File.Exists(source));
            }
        }

        [Fact]
        public void FailuresAreReported()
        {
            string missing = Path.Combine(root, "missing.txt");

            Assert.False(FileOperationAPIWrapper.MoveToRecycleBin(missing));
            Assert.NotEqual(0, FileOperationAPIWrapper.Copy(missing, Path.Combine(root, "b.txt"), false));
        }
    }
}
