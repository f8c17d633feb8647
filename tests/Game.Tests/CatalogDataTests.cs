/*
 * Loads each catalog service from its shipped XML and checks its lookups, including what each does
 * with an unknown id: some return null, others fall back to a default entry. Shipped reads a file
 * beside the test binary, and Xml parses inline markup for hand-built cases. Services that talk to
 * the server get FakeNetwork. Its Deliver calls the handler that a service registered, so a server
 * message can be replayed without a socket. The Engine collection makes xunit run these tests one
 * at a time with the other tests in that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Server;
using Xunit;

namespace Game.Tests
{
    /// The catalog services, each loaded through its own Load from the data file that ships.
    [Collection("Engine")]
    public class CatalogDataTests
    {
        /// <summary>
        /// The path is under AppContext.BaseDirectory, so the XMLData files must be copied into the
        /// test output; a missing file makes XmlDocument.Load throw before the service is reached.
        /// </summary>
        static XmlDocument Shipped(string name)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(AppContext.BaseDirectory, "Assets/StreamingAssets/res/WebAssets/XMLData", name));
            return doc;
        }

        /// <summary>
        /// Parses inline markup; LoadXml throws XmlException if the text is not well formed.
        /// </summary>
        static XmlDocument Xml(string text)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(text);
            return doc;
        }

        [Fact]
        public void AchievementsAreGroupedByGenreAndRole()
        {
            var service = new AchievementService();
            service.Load(Shipped("Achievements.xml"));

            // Roles come back as Doctor then Sheriff, and GetAchievements returns ids 2 then 1, so
            // results are not sorted by id.
            var town = service.GetGenres()[0];
            Assert.Equal(new[] { "Doctor", "Sheriff" }, town.roles.Select(r => r.name));
            Assert.Equal("#7FFF00", town.roles[0].color);
            Assert.Equal(new[] { 2, 1 }, service.GetAchievements(town).Select(a => a.id));
            // GetAchievements also accepts a role: the first role of genre 1 has exactly one
            // achievement, and Single throws if it has more or none.
            Assert.Equal(3, service.GetAchievements(service.GetGenres()[1].roles[0]).Single().id);
            Assert.True(service.GetAchievement(4).isShadowAchievement);
            Assert.Null(service.GetAchievement(99));
        }

        [Fact]
        public void CustomizationFindsItemsAndFallsBackToTheDefaults()
        {
            var service = new CustomizationService();
            service.Load(Shipped("Customization.xml"));

            Assert.Equal("Mary Warren", service.GetCharacterData(1).Name);
            // An id of -1 gets the default character rather than null.
            Assert.Equal("Cotton Mather", service.GetCharacterData(-1).Name);
            Assert.Equal("Characters/GilesCorey/BlastOff", service.GetDeathAnimationData(7, 2).PreviewFile);
            Assert.Equal(1, service.GetTicketData(0).id);
            Assert.Equal(5, service.GetCount(UserItemType.Pet));
            Assert.Equal(Shop.CategoryType.LobbyIcon, service.GetLobbyIconData(2).ShopCategoryType);
        }

        [Fact]
        public void HousesArePlacedBySeatAndLookUpTheirIdNotTheirIndex()
        {
            var service = new HouseService();
            service.Load(Shipped("Houses.xml"));

            HouseData windmill = service.GetHouseData(2, 4, HouseType.Standard);
            Assert.Equal("Houses/Windmill/Day.png", windmill.DayFile);
            // With an unknown first argument of 9, the lookup falls back to the house whose Id is
            // 0 rather than returning null.
            Assert.Equal(0, service.GetHouseData(9, 0, HouseType.Standard).Id);

            // Reloads with two hand-written houses, id 5 listed first and id 0 second. If the
            // lookup went by list position, asking for 0 would give b. The answers b for 5 and a
            // for 0 show that the lookup is by id, and that this Load replaces the shipped houses.
            service.Load(Xml("<Houses><House><id>5</id><Position><DayFile>b</DayFile></Position></House><House><id>0</id><Position><DayFile>a</DayFile></Position></House></Houses>"));
            Assert.Equal("b", service.GetHouseData(5, 0, HouseType.Standard).DayFile);
            Assert.Equal("a", service.GetHouseData(0, 0, HouseType.Standard).DayFile);
        }

        [Fact]
        public void PetsGetTheirSeatsAnimationsAndPlaces()
        {
            var service = new PetService();
            service.Load(Shipped("Pets.xml"));

            PetData cat = service.GetPetData(1, 1);
            Assert.Equal("Pets/Cat", cat.LWFName);
            Assert.Equal("Pets/Cat/TopRightIdle", cat.Animations[ActorAnimation.Idle].FileName);
            Assert.Equal("Pets/Cat/BottomRightWalking", cat.Animations[ActorAnimation.WalkingBackward].FileName);
            Assert.Equal(5, cat.Positions.Count);
            Assert.True(service.IsValidPet(2));
            // Unlike houses and characters, an unknown pet gives null instead of a fallback.
            Assert.Null(service.GetPetData(9, 0));
        }

        [Fact]
        public void TauntsKnowTheirPhasesAndSeats()
        {
            var service = new TauntService(new BMG.ServiceLogger("test"));
            service.Load(Shipped("Taunts.xml"));

            // IsDayTaunt and IsNightTaunt are separate checks, and taunt 0 answers true and false,
            // so a taunt need not be both; Positions is keyed by TauntPhase and holds one array
            // per phase.
            TauntData tomato = service.GetTauntData(0);
            Assert.True(tomato.IsDayTaunt());
            Assert.False(tomato.IsNightTaunt());
            Assert.Equal(15, tomato.Positions[TauntPhase.Dead].Length);
            Assert.True(service.GetTauntData(1).IsNightTaunt());
            Assert.Equal(12, service.GetTauntData(1).RemoveCharacterFrame);
            Assert.Null(service.GetTauntData(5));
        }

        [Fact]
        public void LiveTilesKeepTheirFiltersAndAssets()
        {
            var service = new LiveTilesService();
            service.Load(Shipped("HomeLiveTiles.xml"));

            LiveTileDefinition home = service.GetLiveTilesData().liveTileDefinitions.Single();
            Assert.Equal("Home", home.id);
            Assert.Equal("is_unrestricted", home.liveTiles[0].Filter);
            Assert.Equal(2, home.liveTiles[0].Assets.Count);
            // Assets can hold more than one asset kind; the cast to XmlAsset.ImageAsset throws
            // InvalidCastException if the loader built another kind for the first asset.
            Assert.Equal("openFeaturedItem", ((XmlAsset.ImageAsset)home.liveTiles[0].Assets[0]).assetEvent.action);
        }

        /// A network service that hands the test's server messages to the registered handlers.
        class FakeNetwork : INetworkService
        {
            /// <summary>
            /// Looks up OnMessage by the message's type cast to MessageType and calls that handler,
            /// so the service under test must have registered one for that type before Deliver is
            /// called.
            /// </summary>
            public void Deliver(Server.BaseMessage msg) { OnMessage[(MessageType)msg.MessageType](msg); }
            public override void Connect() { }
            public override void Disconnect() { }
            public override void Poll() { }
            public override void Ping() { }
            public override void SendMessage(Client.BaseMessage msg) { }
            /// <summary>
            /// Reports a live connection and returns no queued messages; messages reach services
            /// only through Deliver.
            /// </summary>
            public override bool VerifySocketConnection() { return true; }
            public override System.Collections.Generic.List<Server.BaseMessage> GetReceivedMessages() { return null; }
        }

        [Fact]
        public void CharactersGetTheirSeatGenderAndDeath()
        {
            var service = new CharacterService();
            service.Load(Shipped("Characters.xml"));

            // This overload reads CharacterId and DeathAnimation off the Player: Burning picks the
            // Burning execute animation, and because character 1 is female, the female burning
            // sound.
            CharacterData mary = service.GetCharacterData(new Player(3) { CharacterId = 1, DeathAnimation = DeathAnimation.Burning });
            Assert.Equal(1, mary.Id);
            Assert.Equal(CharacterGender.Female, mary.Gender);
            Assert.Equal("Sound/Game/BurningSoundFemale", mary.DeathAnimationSound);
            Assert.Equal("Characters/MaryWarren/RightIdle", mary.Animations[ActorAnimation.Idle].FileName);
            Assert.Equal("Characters/MaryWarren/Burning", mary.Animations[ActorAnimation.Execute].FileName);
            Assert.Equal("Hanging", service.GetCharacterData(0, 0, DeathAnimation.Normal).Animations[ActorAnimation.Execute].Name);
            // An unknown character id 9 falls back to the character with id 0.
            Assert.Equal(0, service.GetCharacterData(9, 0, DeathAnimation.Hanging).Id);
            Assert.Equal("GUI_HE", service.GetCharacterGenderStringTableKey(2));
        }

        [Fact]
        public void BackgroundsAreFoundByTheirId()
        {
            var service = new BackgroundService(null);
            service.Load(Shipped("Backgrounds.xml"));

            BackgroundData forest = service.GetBackground(2);
            Assert.Equal("Forest", forest.Name);
            Assert.Equal(HouseType.Standard, forest.HouseType);
            Assert.Equal(new UnityEngine.Vector3(-1.2f, 3.2f, 1f), forest.DayLynchPosition);
        }

        [Fact]
        public void APresentedPromotionIsKeptUntilCleared()
        {
            var network = new FakeNetwork();
            var service = new PromotionService(network);
            service.Load(Shipped("Promotions/Promotions.xml"));
            // The handler is attached before the message is delivered, and it keeps what the event
            // passes.
            IPromotionService.PromotionDetails received = null;
            service.OnPromotionReceived += d => received = d;

            // The payload is a type byte followed by comma-separated UTF-8 text with five fields;
            // the test reads 0.25 back as Discount and the last field as ProductId.
            byte[] text = Encoding.UTF8.GetBytes("1,7,0.25,3600,promo.starterbundle");
            network.Deliver(new PresentPromotionMessage(new[] { (byte)MessageType.PresentPromotion }.Concat(text).ToArray()));

            // Same checks identity: the event hands out the very object kept as CurrentPromotion.
            Assert.Same(received, service.CurrentPromotion);
            Assert.Equal(0.25f, received.Discount);
            Assert.Equal("promo.starterbundle", received.ProductId);
            Assert.Equal("XMLData/Promotions/StarterBundle.xml", service.GetPromotionInfo(received.PromotionId).file);
            service.ClearCurrentPromotion();
            Assert.Null(service.CurrentPromotion);
        }

        [Fact]
        public void CauldronTilesAreFoundByIdAndFilter()
        {
            var service = new CauldronService(new FakeNetwork());
            service.Load(Shipped("Cauldron.xml"));

            // Definitions may share an Id and differ by Filter. FindAll narrows the list to one Id
            // and FindLast takes the last match, so a later entry wins over an earlier one with
            // the same Id and Filter.
            var tiles = service.CauldronXml.CauldronTileDefinition;
            Assert.Equal("Background", tiles.FindLast(a => a.Id == "Background").CauldronTile.Assets[0].name);
            Assert.NotNull(tiles.FindAll(a => a.Id == "Witch").FindLast(a => a.Filter == "CauldronEmptyIdle"));
            Assert.Equal(2, tiles.FindAll(a => a.Id == "Balloon").FindLast(a => a.Filter == "DailyFreePotion7").CauldronTile.Assets.Count);
        }

        [Fact]
        public void TheShopHasItsCategoriesAndProductsAndForgetsOldOnesOnReload()
        {
            // ShopService needs a network, a profile made with CreateInstance, a PlatformConfig
            // whose Store is NullStore, and a logger.
            var service = new ShopService(new FakeNetwork(), UnityEngine.ScriptableObject.CreateInstance<SharedInfoProfile>(),
                new PlatformConfig { Store = new NullStore() }, new BMG.ServiceLogger("test"));
            XmlDocument doc = Shipped("Shop.xml");
            service.Load(doc);

            Assert.Equal(SalemLWF.FitBehavior.Fit, service.GetCategory(Shop.CategoryType.Taunt).FitBehavior);
            Assert.Equal("FullPreview", service.GetCommonData(Shop.CategoryType.Taunt, 1).LWFAnimation);
            Assert.Equal(4.99f, service.GetCommonData(Shop.CategoryType.Account, (int)Shop.AccountIdType.NAME_CHANGE).USD);
            Assert.True(service.IsPromo("promo.starterbundle"));

            // The same document is edited in place and loaded again. The lookup by string key must
            // then see the new name, so Load rebuilds its tables instead of keeping entries from
            // the first load.
            doc.SelectSingleNode("//ShopCharacters/Character[id='2']/Name").InnerText = "Giles";
            service.Load(doc);
            Assert.Equal("Giles", service.GetCommonData("tp.character.2").Name);
        }

        [Fact]
        public void AFileOfTheWrongShapeIsRejected()
        {
            // A file whose root does not match the service, here Shop.xml given to
            // CustomizationService, throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => new CustomizationService().Load(Shipped("Shop.xml")));
            // A non-numeric taunt id throws FormatException instead of being skipped.
            Assert.Throws<FormatException>(() => new TauntService(new BMG.ServiceLogger("test")).Load(Xml("<Taunts><Taunt id='x'/></Taunts>")));
        }
    }
}
