/*
 * Tests OptionsStorage on a fresh random folder under the temp path: a save and a load give the
 * same extensions back, a settings file with the tss extension beside the Options assembly is
 * taken over into the folder, and a missing file or one holding other text gives the defaults.
 */
using System;
using System.IO;
using TabsStudioAutoOpener;
using Xunit;

namespace Tests
{
    public class OptionsStorageTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        private readonly string oldPath = Path.ChangeExtension(typeof(Options).Assembly.Location, "tss");

        public void Dispose()
        {
            Directory.Delete(directory, true);
            // File.Delete does nothing when the older file is already gone.
            File.Delete(oldPath);
        }

        [Fact]
        public void LoadGivesBackWhatSaveWrote()
        {
            new OptionsStorage(directory).Save(new Options { allowedExtensions = "cs,h" });
            Assert.Equal("cs,h", new OptionsStorage(directory).Load().allowedExtensions);
        }

        [Fact]
        public void LoadCopiesTheOlderFileBesideTheAssemblyIntoTheSettingsDirectory()
        {
            new OptionsStorage(directory).Save(new Options { allowedExtensions = "cpp" });
            File.Move(Path.Combine(directory, "AutoOpener.tss"), oldPath);
            Assert.Equal("cpp", new OptionsStorage(directory).Load().allowedExtensions);
            // With the older file gone, the second Load can only have read the copy in the
            // settings directory.
            File.Delete(oldPath);
            Assert.Equal("cpp", new OptionsStorage(directory).Load().allowedExtensions);
        }

        [Fact]
        public void LoadGivesTheDefaultsWithNoFileOrOneThatIsNotTheSettings()
        {
            string defaults = new Options().allowedExtensions;
            Assert.Equal(defaults, new OptionsStorage(directory).Load().allowedExtensions);
            File.WriteAllText(Path.Combine(directory, "AutoOpener.tss"), "not the settings");
            Assert.Equal(defaults, new OptionsStorage(directory).Load().allowedExtensions);
        }
    }
}
