/// <summary>
/// the Final Service Locator.
/// game should ask directly the service from here
/// </summary>
public class GlobalServiceLocator
{
    /// <summary>
    /// Every static property below reads through this reference at call time, so nothing is cached
    /// and a new Init switches all lookups at once. While it is null, before Init or after Destroy,
    /// reading any property throws NullReferenceException.
    /// </summary>
    private static IServiceLocator instance_;

    public static IGameService GameService { get { return instance_.GameService; } }
    public static IGameRulesService GameRulesService { get { return instance_.GameRulesService; } }
    public static IApplicationService ApplicationService { get { return instance_.ApplicationService; } }
    public static IAssetService AssetService { get { return instance_.AssetService; } }
    public static ILocalizationService LocalizationService { get { return instance_.LocalizationService; } }
    public static IAchievementService AchievementService { get { return instance_.AchievementService; } }
    public static ICharacterService CharacterService { get { return instance_.CharacterService; } }
    public static IPromotionService PromotionsService { get { return instance_.PromotionsService; } }
    public static ICustomizationService CustomizationService { get { return instance_.CustomizationService; } }
    public static IHouseService HouseService { get { return instance_.HouseService; } }
    public static IPetService PetService { get { return instance_.PetService; } }
    public static IBackgroundService BackgroundService { get { return instance_.BackgroundService; } }
    public static IUserService UserService { get { return instance_.UserService; } }
    public static IShopService ShopService { get { return instance_.ShopService; } }
    public static ILobbyService LobbyService { get { return instance_.LobbyService; } }
    public static IPlatformService PlatformService { get { return instance_.PlatformService; } }
    public static IChatService ChatService { get { return instance_.ChatService; } }
    public static IFriendService FriendService { get { return instance_.FriendService; } }
    public static ICauldronService CauldronService { get { return instance_.CauldronService; } }
    public static ILiveTilesService LiveTilesService { get { return instance_.LiveTilesService; } }
    public static ITauntService TauntService { get { return instance_.TauntService; } }
    public static IFacebookService FacebookService { get { return instance_.FacebookService; } }
    public static ISteamService SteamService { get { return instance_.SteamService; } }
    public static INetworkService NetworkService { get { return instance_.NetworkService; } }

    /// <summary>
    /// A public field that Init and Destroy set but any code can also write directly; it does not
    /// look at instance_ itself.
    /// </summary>
    public static bool IsReady;

    /// <summary>
    /// Stores the locator and marks the facade ready. It must run before any service property is
    /// read, and calling it again replaces the previous locator.
    /// </summary>
    public static void Init(IServiceLocator locatorInstance)
    {
        instance_ = locatorInstance;
        IsReady = true;
    }

    /// <summary>
    /// Gives the raw locator, which is null before Init and after Destroy.
    /// </summary>
    public static IServiceLocator Instance
    {
        get
        {
            return instance_;
        }
    }

    /// <summary>
    /// Clears the ready flag and drops the locator; after this the properties throw until Init is
    /// called again.
    /// </summary>
    public static void Destroy()
    {
        IsReady = false;

        instance_ = null;
    }
}
