using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// The string table as the program loads it at its start holds every key that src/ names in full.
    [Collection("Engine")]
    public class StringTableTests
    {
        [Fact]
        public void EveryKeyTheCodeNamesIsInTheStringTableTheProgramLoads()
        {
            Frames.Boot(null);
            // The string table is only loaded once the boot has finished.
            Assert.True(Frames.Run(() => GlobalServiceLocator.IsReady && GlobalServiceLocator.ApplicationService.IsServiceInitializationComplete
                && SceneManager.GetActiveScene().name == "BigLogin"));

            // Walks up from the test binaries to the directory holding src/Game.csproj.
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "src", "Game.csproj"))) root = Path.GetDirectoryName(root);
            // A key in quotes that is not the start of a key built with "+".
            var literal = new Regex("\"((?:GUI|GAME)_[A-Za-z0-9_]+)\"(?!\\s*\\+)");
            // Each key is checked once, however many files name it; a key built with "+" is left
            // out by the pattern.
            string[] missing = Directory.GetFiles(Path.Combine(root, "src"), "*.cs", SearchOption.AllDirectories)
                .SelectMany(file => literal.Matches(File.ReadAllText(file)).Select(m => m.Groups[1].Value))
                .Distinct()
                .Where(key => !GlobalServiceLocator.LocalizationService.StringExists(key))
                .ToArray();

            Assert.Empty(missing);
        }
    }
}
