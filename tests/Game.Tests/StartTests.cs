/*
 * Tests the program's start in the engine. Each test boots with Frames.Boot, then asserts that
 * Frames.Run reports a condition on services, loaded game rules, dialogs or the active scene. Two
 * tests change data files under streaming assets and restore them in finally blocks, so later
 * tests in the shared collection see the shipped files.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// The program's start as the player runs it: ApplicationController preloads every data file.
    [Collection("Engine")]
    public class StartTests
    {
        [Fact]
        public void TheStartLoadsEveryServiceAndShowsTheLoginScene()
        {
            Frames.Boot(null);

            Assert.True(Frames.Run(() => GlobalServiceLocator.IsReady && GlobalServiceLocator.ApplicationService.IsServiceInitializationComplete));
            Assert.NotEmpty(GlobalServiceLocator.GameRulesService.GetGameRules().GameModes);
            Assert.True(Frames.Run(() => SceneManager.GetActiveScene().name == "BigLogin"));
        }

        [Fact]
        public void GameRulesWhoseSignatureFailsAreNotLoaded()
        {
            string rules = Path.Combine(Application.streamingAssetsPath, "res", "WebAssets", "XMLData", "GameRules.xml");
            string profile = Path.Combine(Resources.RootPath, "SecureProfile.json");
            string shipped = File.ReadAllText(rules);
            // The profile copy turns SecureXMLEnabled on only if LocalProfile.json contains
            // exactly that text and spacing.
            File.WriteAllText(profile, File.ReadAllText(Path.Combine(Resources.RootPath, "LocalProfile.json")).Replace("\"SecureXMLEnabled\": false", "\"SecureXMLEnabled\": true"));
            // Adds a hash attribute to the root element that the test expects the signature check
            // to reject.
            File.WriteAllText(rules, shipped.Replace("<GameRules>", "<GameRules hash=\"AAAA\">"));
            try
            {
                Frames.Boot(null, profile: "SecureProfile");
                Assert.True(Frames.Run(() => UnityEngine.Object.FindObjectOfType<DialogController>() != null));
                // Rejected rules leave GameModes empty, unlike the normal start, which loads at
                // least one.
                Assert.Empty(GlobalServiceLocator.GameRulesService.GetGameRules().GameModes);
            }
            finally
            {
                File.WriteAllText(rules, shipped);
                File.Delete(profile);
            }
        }

        [Fact]
        public void APreloadThatFailsShowsTheErrorDialogAndOkReloads()
        {
            string pets = Path.Combine(Application.streamingAssetsPath, "res", "WebAssets", "XMLData", "Pets.xml");
            // Hiding Pets.xml makes its preload fail during boot.
            File.Move(pets, pets + ".hidden");
            try
            {
                Frames.Boot(null);
                DialogController dialog = null;
                Assert.True(Frames.Run(() => (dialog = UnityEngine.Object.FindObjectOfType<DialogController>()) != null));
                Assert.Equal("OK", dialog.button1Text.text);

                // The file goes back before OK is pressed, so the preload after the reload can
                // succeed.
                File.Move(pets + ".hidden", pets);
                dialog.button1.Press();

                Assert.True(Frames.Run(() => SceneManager.GetActiveScene().name == "Reload"));
                Assert.True(Frames.Run(() => GlobalServiceLocator.IsReady && GlobalServiceLocator.ApplicationService.IsServiceInitializationComplete));
            }
            finally
            {
                // Moves the file back only when an assertion failed before it was restored above.
                if (File.Exists(pets + ".hidden")) File.Move(pets + ".hidden", pets);
            }
        }
    }
}
