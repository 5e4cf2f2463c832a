/*
 * Tests SettingsProvider's round trip through a JSON file in the common application data folder. A
 * saved list of border types loads back in the same order, non-ASCII entry included. A missing
 * file, or one holding JSON null, loads as an empty list.
 */
using System;
using System.IO;
using UTMPlusArrow;
using UTMPlusArrow.Configuration;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The settings file is machine-wide, so each test moves aside whatever file it finds there and
    /// puts it back afterwards.
    /// </summary>
    public class SettingsProviderTests : IDisposable
    {
        static readonly string FilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Autodesk", "GTM.json");
        /// <summary>
        /// The field initializer reads the file before the constructor deletes it. xUnit builds a
        /// new instance for each test, so every test starts with no file and gets the old content
        /// back in Dispose.
        /// </summary>
        readonly string saved = File.Exists(FilePath) ? File.ReadAllText(FilePath) : null;

        public SettingsProviderTests()
        {
            if (saved != null) File.Delete(FilePath);
        }

        public void Dispose()
        {
            if (saved != null) File.WriteAllText(FilePath, saved);
            else if (File.Exists(FilePath)) File.Delete(FilePath);
        }

        [Fact]
        public void SaveThenLoadGivesTheListBackInOrder()
        {
            var settings = new Settings();
            foreach (string type in new[] { "دیوار مشترک", "Fence", "Street" })
                settings.BorderTypes.Add(type);

            SettingsProvider.Save(settings);

            Assert.Equal(new[] { "دیوار مشترک", "Fence", "Street" }, SettingsProvider.Load().BorderTypes);
        }

        [Fact]
        public void LoadWithNoFileGivesAnEmptyList()
        {
            Assert.Empty(SettingsProvider.Load().BorderTypes);
        }

        [Fact]
        public void LoadOfAFileHoldingNullGivesAnEmptyList()
        {
            // The folder may not exist yet, and WriteAllText throws when it is missing.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, "null");

            Assert.Empty(SettingsProvider.Load().BorderTypes);
        }
    }
}
