using System;
using System.IO;
using System.Linq;
using WorkflowForms;
using Xunit;

namespace CommonTests
{
    public class FileLoaderTests
    {
        public FileLoaderTests() => Locale.Init();

        [Fact]
        public void LoadsFileFromDisk()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "form");
            using (var reader = new StreamReader(FileLoader.LoadFile(path)))
                Assert.Equal("form", reader.ReadToEnd());
            // Deletion follows the using block, which has already disposed the reader and the
            // stream it wraps.
            File.Delete(path);
        }

        [Fact]
        public void LoadsResourceFromAssembly()
        {
            using (var reader = new StreamReader(FileLoader.LoadFile("resource://Common/MultiLanguage/en_strings.locale")))
                Assert.StartsWith("access_point_dc_not_found\t", reader.ReadLine());
            // An address that names only the assembly, with no resource path, is rejected with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => FileLoader.LoadFile("resource://Common"));
        }

        [Fact]
        public void ResourceNamesMapBackToPaths()
        {
            Assert.Equal(
                new[] { "resource://Common/MultiLanguage/en_strings.locale", "resource://Common/MultiLanguage/ru_strings.locale" },
                FileLoader.GetResourceFiles("resource://Common/MultiLanguage", "*.locale").OrderBy(s => s));
        }
    }
}
