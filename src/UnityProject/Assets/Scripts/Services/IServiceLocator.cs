/*
 * Base class for a service locator. It holds one reference per service kind in protected fields
 * that a subclass fills in, and exposes each through a read-only public property.
 * GlobalServiceLocator keeps one instance after Init and forwards its static properties to these
 * getters, so whatever the subclass assigns here is what the rest of the game receives.
 */
using UnityEngine;

/// <summary>
/// the base definition for a service locator
/// </summary>
public abstract class IServiceLocator
{
    /// <summary>
    /// Protected, so only subclasses can assign them; any field a subclass leaves unset stays null,
    /// and its property returns null.
    /// </summary>
    protected INetworkService networkService_;
    protected IApplicationService applicationService_;
    protected IGameService gameService_;
    protected IGameRulesService gameRulesService_;
    protected IAssetService assetService_;
    protected ILocalizationService localizationService_;
    protected IAchievementService achievementService_;
    protected ICharacterService characterService_;
    protected IPromotionService promotionsService_;
    protected ICustomizationService customizationService_;
    protected IPetService petService_;
    protected IBackgroundService backgroundService_;
    protected IHouseService houseService_;
    protected IUserService userService_;
    protected IShopService shopService_;
    protected ILobbyService lobbyService_;
    protected IPlatformService platformService_;
    protected IChatService chatService_;
    protected IFriendService friendService_;
    protected ICauldronService cauldronService_;
    protected ILiveTilesService liveTilesService_;
    protected ITauntService tauntService_;
    protected IFacebookService facebookService_;
    protected ISteamService steamService_;

    /// <summary>
    /// Getters only, with no setter or lazy creation. A service exists here only once the subclass
    /// has stored it, and a later reassignment of a field is seen by the next call.
    /// </summary>
    public INetworkService NetworkService { get { return networkService_; } }
    public IApplicationService ApplicationService { get { return applicationService_; } }
    public IGameService GameService { get { return gameService_; } }
    public IGameRulesService GameRulesService { get { return gameRulesService_; } }
    public IAssetService AssetService { get { return assetService_; } }
    public ILocalizationService LocalizationService { get { return localizationService_; } }
    public IAchievementService AchievementService { get { return achievementService_; } }
    public ICharacterService CharacterService { get { return characterService_; } }
    public IPromotionService PromotionsService { get { return promotionsService_; } }
    public ICustomizationService CustomizationService { get { return customizationService_; } }
    public IPetService PetService { get { return petService_; } }
    public IBackgroundService BackgroundService { get { return backgroundService_; } }
    /// <summary>
    /// Typed as the abstract IHouseService, which HouseService is one class fitting.
    /// </summary>
    public IHouseService HouseService { get { return houseService_; } }
    public IUserService UserService { get { return userService_; } }
    public IShopService ShopService { get { return shopService_; } }
    public ILobbyService LobbyService { get { return lobbyService_; } }
    public IPlatformService PlatformService { get { return platformService_; } }
    public IChatService ChatService { get { return chatService_; } }
    public IFriendService FriendService { get { return friendService_; } }
    public ICauldronService CauldronService { get { return cauldronService_; } }
    public ILiveTilesService LiveTilesService { get { return liveTilesService_; } }
    public ITauntService TauntService { get { return tauntService_; } }
    public IFacebookService FacebookService { get { return facebookService_; } }
    public ISteamService SteamService { get { return steamService_; } }
}
