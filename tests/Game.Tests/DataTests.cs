/*
 * Checks what the shipped start-up data yields: the resource profile and version, AssetService's
 * promised file reads, the English string table and localized XML, and the game rules with their
 * modes, roles and role-list rules. English and Rules build fresh services on each call, in the
 * order the data needs. The languages come first, then the UI language, then its string table, and
 * rules are localized before they are loaded. Settle pumps engine frames so asynchronous reads can
 * finish before a test inspects a promise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using BMG;
using RSG;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// The start-up data: the shipped profile, version and XMLData files, read through
    /// AssetService and the services' own Load as ApplicationController does.
    [Collection("Engine")]
    public class DataTests
    {
        static readonly string WebAssets = Path.Combine(AppContext.BaseDirectory, "Assets", "StreamingAssets", "res", "WebAssets");

        /// <summary>
        /// An empty component to pass to GetText as its host.
        /// </summary>
        class Host : MonoBehaviour { }

        static byte[] Bytes(string file) { return File.ReadAllBytes(Path.Combine(WebAssets, file)); }

        static XmlDocument Doc(string file)
        {
            var doc = new XmlDocument();
            doc.LoadXml(File.ReadAllText(Path.Combine(WebAssets, file)));
            return doc;
        }

        /// <summary>
        /// The UI language is set only after the languages are loaded, and GetStringTableFilename
        /// is asked only after that, since it names the file for the chosen language, e.g.
        /// XMLData/StringTable.en.xml for id 1.
        /// </summary>
        static LocalizationService English()
        {
            var localization = new LocalizationService();
            localization.LoadGameLanguages(Bytes("XMLData/GameLanguage.xml"));
            localization.SetUILanguageId(1);
            localization.Load(Bytes(localization.GetStringTableFilename()));
            return localization;
        }

        static GameRules Rules()
        {
            // Localizing before Load means every node marked with l10n already holds English text
            // when GameRulesService reads it.
            XmlDocument doc = Doc("XMLData/GameRules.xml");
            English().LocalizeXML(doc);
            var service = new GameRulesService();
            service.Load(doc);
            return service.GetGameRules();
        }

        static void Settle(Promise<string> promise)
        {
            // Runs at most 1000 ticks of 0.01 engine seconds, with a 1 ms sleep each to let real
            // time pass. If the promise is still pending after that, it returns quietly and leaves
            // the test to fail on its assertions.
            for (int i = 0; i < 1000 && promise.CurState == PromiseState.Pending; i++)
            {
                Engine.Tick(0.01f);
                Thread.Sleep(1);
            }
        }

        [Fact]
        public void TheShippedProfileAndVersionAreRead()
        {
            SharedInfoProfile profile = Resources.Load<SharedInfoProfile>("LocalProfile");
            // version is a JSON text resource parsed into VersionInfo.
            VersionInfo version = JsonUtility.FromJson<VersionInfo>(Resources.Load<TextAsset>("version").text);

            Assert.Equal("127.0.0.1", profile.Host);
            Assert.Equal(3600, profile.TCPPort);
            Assert.False(profile.SecureXMLEnabled);
            Assert.Equal(1, version.build);
        }

        [Fact]
        public void AssetServiceReadsStreamingAssetsAndRejectsAMissingFile()
        {
            var platform = new PlatformConfig
            {
                LocalAssetsOnly = true,
                LocalAssetDirectory = Path.Combine(Application.streamingAssetsPath, "res/"),
                AssetCacheDirectory = Path.Combine(Application.persistentDataPath, "res/"),
                Platform = Client.Platform.STEAM
            };
            var assets = new AssetService(Resources.Load<SharedInfoProfile>("LocalProfile"), platform, new ServiceLogger("AssetService"));
            var host = new GameObject("host").AddComponent<Host>();

            // Both requests are started before either is settled.
            Promise<string> found = assets.GetText("XMLData/GameLanguage.xml", host);
            Promise<string> missing = assets.GetText("XMLData/NoSuchFile.xml", host);
            Settle(found);
            Settle(missing);
            string text = null;
            Exception error = null;
            // The handlers are attached after settling, and the assertions below rely on them
            // running at once with the stored result.
            found.Then(t => { text = t; });
            missing.Catch(e => { error = e; });

            Assert.Contains("<Code>en</Code>", text);
            // The rejection's message names the missing file.
            Assert.Contains("NoSuchFile.xml", error.Message);
            UnityEngine.Object.Destroy(host.gameObject);
        }

        [Fact]
        public void TheStringTableOfTheUILanguageAnswersItsKeys()
        {
            LocalizationService localization = English();

            Assert.Equal("XMLData/StringTable.en.xml", localization.GetStringTableFilename());
            Assert.Equal("Tarnation!", localization.GetLocalizedString("GUI_TARNATION"));
            // A missing key gives the language code, a colon and the key, not null or an
            // exception.
            Assert.Equal("en:NO_SUCH_KEY", localization.GetLocalizedString("NO_SUCH_KEY"));
        }

        [Fact]
        public void LocalizeXMLReplacesTheTextOfMarkedNodes()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<a><b l10n=\"GUI_TARNATION\">x</b><c>y</c></a>");

            English().LocalizeXML(doc);

            // InnerText joins both children: b, marked with l10n, now reads Tarnation!, while the
            // unmarked c keeps y.
            Assert.Equal("Tarnation!y", doc.DocumentElement.InnerText);
        }

        [Fact]
        public void EveryKeyTheDataNamesIsInTheStringTable()
        {
            LocalizationService localization = English();
            var missing = new List<string>();
            // Searches subfolders too, and collects every unknown key before asserting, so one
            // failure lists them all.
            foreach (string file in Directory.GetFiles(Path.Combine(WebAssets, "XMLData"), "*.xml", SearchOption.AllDirectories))
            {
                var doc = new XmlDocument();
                doc.Load(file);
                foreach (XmlNode node in doc.SelectNodes("//*[@l10n]"))
                {
                    if (!localization.StringExists(node.Attributes["l10n"].Value)) missing.Add(node.Attributes["l10n"].Value);
                }
            }

            Assert.Empty(missing);
        }

        [Fact]
        public void GameRulesHoldTheClassicModeWithItsRoleListAndTimings()
        {
            GameRules rules = Rules();

            // Single throws unless exactly one mode has DefaultForBrand equal to the Classic
            // permission level plus one.
            GameMode classic = rules.GameModes.Values.Single(m => m.DefaultForBrand == (int)PermissionLevel.Classic + 1);
            Assert.Equal("Classic", classic.Name);
            Assert.Equal(LobbyType.Classic, classic.LobbyType);
            Assert.Equal(15, classic.RoleList.Count);
            Assert.Equal(37, classic.TimingProfile["night"]);
            Assert.Contains(rules.GameTypes, t => t.GameModes.Contains(classic));
            // Roles are indexed by id: role 4 targets with JailorTargetBehavior and writes Jailor
            // death notes.
            Assert.IsType<JailorTargetBehavior>(rules.Roles[4].TargetBehaviors[0]);
            Assert.Equal(DeathNoteType.Jailor, rules.Roles[4].NoteType);
            Assert.True(rules.Roles[28].Tags.IsSet(RoleTag.RoleblockImmune));
            Assert.Equal("Cleaned", rules.Roles[Role.ID.Cleaned].Name);
            // RoleConversions is indexed by server message type; the executioner-conversion entry
            // is the same Role object as the Jester role.
            Assert.Same(rules.Roles[RoleId.Jester], rules.RoleConversions[(int)Server.MessageType.ExecutionerConverted]);
        }

        [Fact]
        public void TheCustomModesRuleSetsJudgeARoleList()
        {
            GameRules rules = Rules();
            GameMode custom = rules.GameModes.Values.Single(m => m.LobbyType == LobbyType.Custom);
            var validator = new RoleListValidator(custom.RoleListRuleSets, English(), rules);
            Func<int[], List<Role>> list = ids => ids.Select(id => rules.Roles[id]).ToList();

            // Roles 4, 9, 1 and 21 pass. A second 4 breaks the one-Jailor limit, and dropping 21
            // breaks the first rule of the first rule set. Validate returns the verdict and leaves
            // the broken rules' messages in BrokenRules.
            Assert.True(validator.Validate(list(new[] { 4, 9, 1, 21 })));
            Assert.False(validator.Validate(list(new[] { 4, 9, 1, 21, 4 })));
            Assert.Contains("There can be no more than 1 Jailor.", validator.BrokenRules);
            Assert.False(validator.Validate(list(new[] { 4, 9, 1 })));
            Assert.Contains(custom.RoleListRuleSets[0].Rules[0].Name, validator.BrokenRules);
        }

        [Fact]
        public void AModeNamingAnUnknownTimingProfileFailsToLoad()
        {
            XmlDocument doc = Doc("XMLData/GameRules.xml");
            // Points the first mode at a timing profile id that does not exist.
            doc.SelectSingleNode("/GameRules/Modes/Mode/TimingProfile").Attributes["id"].Value = "none";

            // Load throws instead of skipping the mode.
            Assert.Throws<KeyNotFoundException>(() => new GameRulesService().Load(doc));
        }

        [Fact]
        public void AMalformedStringTableIsRejected()
        {
            // The element is never closed; the service reports this as InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => new LocalizationService().Load(Encoding.UTF8.GetBytes("<StringTable><Entry key=\"A\">")));
        }
    }
}
