/// <summary>
/// Builds the standard set of services in one constructor, passing the shared profile and platform
/// config to the services that take them. Order matters: networkService_ is created first because
/// the game, user, shop, application, lobby, chat, promotion, friend and cauldron services all
/// receive it, and assetService_ must exist before applicationService_, which takes it. Several
/// services get their own BMG.ServiceLogger labelled with a tag, some wrapped in rich-text color
/// markup.
/// </summary>
public class StandardServiceLocator : IServiceLocator
{
	public StandardServiceLocator(SharedInfoProfile profile, PlatformConfig config)
	{
		networkService_ = new TOSNetworkService(profile, new BMG.ServiceLogger("Network"));
		gameRulesService_ = new GameRulesService();
		gameService_ = new GameService(networkService_, new BMG.ServiceLogger("<color=orange>GameService</color>"));
		localizationService_ = new LocalizationService();
		achievementService_ = new AchievementService();
		characterService_ = new CharacterService();
		customizationService_ = new CustomizationService();
		petService_ = new PetService();
		backgroundService_ = new BackgroundService(config);
		houseService_ = new HouseService();
		userService_ = new UserService(networkService_, profile, new BMG.ServiceLogger("User"), config);
		shopService_ = new ShopService(networkService_, profile, config, new BMG.ServiceLogger("Shop"));
		assetService_ = new AssetService(profile, config, new BMG.ServiceLogger("<color=teal>AssetService</color>"));
		applicationService_ = new ApplicationService(profile, assetService_, networkService_);
		lobbyService_ = new LobbyService(networkService_);
		chatService_ = new ChatService(networkService_);
		promotionsService_ = new PromotionService(networkService_);
		friendService_ = new FriendService(networkService_);
		cauldronService_ = new CauldronService(networkService_);
		liveTilesService_ = new LiveTilesService();
		tauntService_ = new TauntService(new BMG.ServiceLogger("<color=navy>TauntService</color>"));
		facebookService_ = new FacebookService(profile, new BMG.ServiceLogger("<color=blue>Facebook</color>"));
		steamService_ = new SteamService(new BMG.ServiceLogger("<color=green>Steam</color>"));
	}
}
