/*
 * Checks SourceFileDownloader and DefaultFileTreeSynchronizer against the shared engine's "Sales"
 * app. Form sources are mirrored into a local folder, binaries are staged with a manifest of files
 * to delete, and a path that climbs out of the local folder is not written. The constructor writes
 * the engine's Forms files before every test, because xUnit builds the class anew for each one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WorkflowForms;
using Xunit;

namespace WorkflowFormsTests
{
    [Collection("Engine")]
    public class FileSyncTests
    {
        private readonly EngineServer server;

        public FileSyncTests(EngineServer server)
        {
            this.server = server;
            // The engine side holds one file identical to a local copy, one changed file, one new
            // file and a plug-in config.
            string forms = Path.Combine(server.Folder, "Sales", "Forms");
            EngineServer.Write(forms, "a.xml", "same");
            EngineServer.Write(forms, "sub/b.xml", "new");
            EngineServer.Write(forms, "n.xml", "n");
            EngineServer.Write(forms, "Plugin.dll.config", "c");
        }

        [Fact]
        public async Task SourceSyncFetchesNewAndChangedFilesAndDeletesUnlistedOnes()
        {
            string local = Directory.CreateTempSubdirectory("forms").FullName;
            EngineServer.Write(local, "a.xml", "same");
            EngineServer.Write(local, "sub/b.xml", "old");
            EngineServer.Write(local, "old.xml", "o");
            EngineServer.Write(local, "gone/c.xml", "g");
            await server.Connect("");

            // The result expected is this: a.xml is kept, sub/b.xml takes the engine's text, n.xml
            // is added, and old.xml and the gone folder are removed. Plugin.dll.config is on the
            // engine but is not expected locally.
            await new SourceFileDownloader(local, true, false, "Sales").LoadAsync();

            // Paths are made relative and sorted, so the "sub" directory itself comes before its
            // file.
            Assert.Equal(new[] { "a.xml", "n.xml", "sub", "sub/b.xml" },
                Directory.GetFileSystemEntries(local, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(local, f)).OrderBy(f => f));
            Assert.Equal("new", File.ReadAllText(Path.Combine(local, "sub/b.xml")));
            Directory.Delete(local, true);
        }

        [Fact]
        public async Task BinarySyncStagesChangedFilesAndListsUnlistedOnesInDeleteManifest()
        {
            // Plugin.dll exists only on the engine, and WorkflowEngine.dll is a copy of the app's
            // own, so only the plug-in is staged.
            string bin = Path.Combine(server.Folder, "Sales", "Bin");
            EngineServer.Write(bin, "Plugin.dll", "plug-in");
            File.Copy(Path.Combine(WorkflowFormsApp.AppDirectoryPath, "WorkflowEngine.dll"), Path.Combine(bin, "WorkflowEngine.dll"), true);
            await server.Connect("");

            await new SourceFileDownloader(WorkflowFormsApp.WorkflowFormDirectoryPath, false, true, "Sales").LoadAsync();

            string staged = WorkflowFormsApp.WorkflowBinDirectoryPath;
            // The ordinal sort puts "Plugin.dll" before "_delete.manifest" because 'P' has a lower
            // character code than '_'.
            Assert.Equal(new[] { "Plugin.dll", "_delete.manifest" }, Directory.GetFiles(staged).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            var manifest = File.ReadAllLines(Path.Combine(staged, "_delete.manifest")).ToList();
            // Tests.dll is expected in the manifest and the unchanged WorkflowEngine.dll is not.
            Assert.Contains("Tests.dll", manifest);
            Assert.DoesNotContain("WorkflowEngine.dll", manifest);
        }

        [Fact]
        public async Task SyncSkipsPathsOutsideTheFolder()
        {
            string root = Directory.CreateTempSubdirectory("outside").FullName;
            // The local folder ends with a separator. From it, "../Forms" resolves to a Forms
            // folder beside it, inside root.
            string local = Path.Combine(root, "local") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(local);
            await server.Connect("");

            // "../Forms/a.xml" is a file of the engine, but locally it lies beside the folder.
            new DefaultFileTreeSynchronizer(new SourceFileDownloader(local, false, false, "Sales"), local)
                .Synchronize(new Dictionary<string, string> { { "../Forms/a.xml", "0" } });

            // No Forms folder was created there, so the entry was skipped rather than downloaded.
            Assert.False(Directory.Exists(Path.Combine(root, "Forms")));
            Directory.Delete(root, true);
        }
    }
}
