/*
 * Builds and animates the game world from game service events. Start waits for services,
 * subscribes to phase events, and then builds the background, one character, pet slot and house
 * per player once customizations are in. The phase handlers walk players in turn: they move actors
 * in and out of houses, fade background and houses, bury corpses and show taunts. Characters, Pets
 * and Houses are shared lists looked up by seat position, and activeTaunts_ holds the taunt
 * objects shown at each position. OnDestroy removes every subscription and purges the texture
 * cache.
 */
using System.Collections;
using System.Collections.Generic;

using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class GameSceneWorldController : UIController 
{
    
    #region Public Members
    
    public TextMeshPro CharacterNameLabel;
    
    public CameraController CameraController;
    
    #endregion

    #region Protected Members
    
    /// <summary>
    /// Characters, Pets and Houses each get one entry per player, in the order
    /// ActiveGameState.Players is enumerated. Later handlers index them by player.Position, so the
    /// Nth entry must belong to the player sitting at position N.
    /// </summary>
    protected List<GameCharacterController> Characters = new List<GameCharacterController>();
    
    protected List<HouseController> Houses = new List<HouseController>();

    protected List<PetController> Pets = new List<PetController>();

    protected BaseBackgroundController GameBackgroundController;
    
    protected GameState ActiveGameState;
    
    protected float startingCameraSize_;
    
    /// <summary>
    /// Keyed by seat position. It holds at most one taunt object per position, and entries are
    /// destroyed by ClearActiveTaunts and ClearActiveTaunt.
    /// </summary>
    protected Dictionary<int, GameObject> activeTaunts_ = new Dictionary<int, GameObject>();
    
    /// <summary>
    /// Indexed by seat position to give each taunt's sortingOrder, so taunts are only placed for
    /// positions 0 through 14.
    /// </summary>
    protected int[] TauntSorting = new int[15] { 161, 261, 361, 461, 541, 641, 741, 841, 841, 741, 641, 541, 461, 361, 261 };

    #endregion
    
    #region Private Members
    
    /// <summary>
    /// The object is created once in InitializeDazzle and deactivated once its movie loads. It is
    /// switched on when a lynched player is buried at night and off again by HandleServerOnNight.
    /// </summary>
    private GameObject dazzleGO;
    
    private LWFLoader dazzleLoader;
    private const string DAZZLE_MOVIEPATH = "ui/home/UICoinDazzle";
    private const string DAZZLE_NAME = "Dazzle";

    /// <summary>
    /// Fallback character ids used when a player's chosen character is rejected or falls outside
    /// the classic range.
    /// </summary>
    private const int MALE_SKIN = 0;
    private const int FEMALE_SKIN = 3;

    #endregion

    #region Initialization Functions
    
    /// <summary>
    /// Subscriptions are only made after WaitForServiceInitialization, because GameService must
    /// exist before events can be attached.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();
        
        Debug.Log("Initializing GameSceneWorldController listeners.");
        
        // Attach listeners to server events.
        GlobalServiceLocator.GameService.OnPlayerDied += HandleServerOnPlayerDied;
        GlobalServiceLocator.GameService.OnPlayerLynched += HandleServerOnPlayerLynched;
        GlobalServiceLocator.GameService.OnFirstDayTransition += HandleServerOnFirstDayTransition;
        GlobalServiceLocator.GameService.OnDayTransition += HandleServerOnDayTransition;
        GlobalServiceLocator.GameService.OnNightTransition += HandleServerOnNightTransition;
        GlobalServiceLocator.GameService.OnNight += HandleServerOnNight;
        GlobalServiceLocator.GameService.OnDiscussion += HandleServerOnDiscussion;
        GlobalServiceLocator.GameService.OnDefenseTransition += HandleServerOnDefenseTransition;
        GlobalServiceLocator.GameService.OnGuilty += HandleServerOnGuilty;
        GlobalServiceLocator.GameService.OnInnocent += HandleServerOnInnocent;
        GlobalServiceLocator.GameService.OnPlayerAlive += HandleServerOnPlayerAlive;
        GlobalServiceLocator.GameService.OnTauntActivated += HandleServerOnTauntActivated;
        
        // Initialize local members.
        ActiveGameState = GlobalServiceLocator.GameService.ActiveGameState;
        startingCameraSize_ = Camera.main.orthographicSize;
        
        // Wait until customizations have been received.
        if (GlobalServiceLocator.GameService.CustomizationsReceived) {
            // Customizations may already be present by the time this coroutine resumes; in that
            // case the world is built at once rather than waiting for an event that has already
            // fired.
            HandleServerOnCustomizationsReceived();
        }
        else {
            // OnDestroy removes this subscription along with the others.
            GlobalServiceLocator.GameService.OnCustomizationsReceived += HandleServerOnCustomizationsReceived;
        }
        
        // Initialize Dazzle animation.
        InitializeDazzle();
    }

    /// <summary>
    /// The dazzle object is parented to this controller at a fixed local offset, with a z scale of
    /// zero.
    /// </summary>
    private void InitializeDazzle()
    {
        dazzleGO = new GameObject(DAZZLE_NAME);

        dazzleGO.transform.parent = gameObject.transform;
        dazzleGO.transform.localPosition = new Vector3(-1.09f, 1.0f, 1.0f);
        dazzleGO.transform.localScale = new Vector3(0.04f, 0.04f, 0.0f);
        
        dazzleLoader = dazzleGO.AddComponent<LWFLoader>();
        dazzleLoader.Load(DAZZLE_MOVIEPATH, default(LWFObject.RendererType), true, false, false);
        dazzleLoader.LWF.Visible = true;
        
        // Sorting setup and deactivation wait for the load promise, so the object stays visible
        // until loading completes.
        dazzleLoader.GetPromise().Then(() =>
        {
            dazzleLoader.LWF.sortingLayerName = "CharHousePet";
            dazzleLoader.LWF.Looping = true;
            dazzleLoader.LWF.sortingOrder = 1001;
            
            dazzleGO.SetActive(false);
        });
    }

    /// <summary>
    /// Builds the world in one pass, and it must run before the first-day transition, which indexes
    /// the lists filled here.
    /// </summary>
    private void HandleServerOnCustomizationsReceived()
    {
        // Initialize background.
        bool hidePets = GlobalServiceLocator.UserService.Settings.HidePetsEnabled;
        bool classicSkinsOnly = GlobalServiceLocator.UserService.Settings.ClassicSkinsOnlyEnabled;
        
        // Mobile platforms get BackgroundController and others get BigBackgroundController.
        // HandleServerOnFirstDayTransition checks which of the two was added.
        if (GlobalServiceLocator.ApplicationService.IsMobilePlatform) {
            GameBackgroundController = gameObject.AddComponent<BackgroundController>();
        }
        else {
            GameBackgroundController = gameObject.AddComponent<BigBackgroundController>();
        }
        
        // Pressing and releasing the background toggles the camera's BackgroundSelected flag.
        GameBackgroundController.onMousePress += () => {
            CameraController.BackgroundSelected = true; 
        };
        
        GameBackgroundController.onMouseRelease += () => {
            CameraController.BackgroundSelected = false; 
        };
        
        int backgroundId = GlobalServiceLocator.UserService.Selections.background;
        // A negative saved selection falls back to background 0. The same backgroundData also
        // decides the house type for every house below.
        BackgroundData backgroundData = GlobalServiceLocator.BackgroundService.GetBackground(backgroundId >= 0 ? backgroundId : 0);
        GameBackgroundController.LoadBackground(backgroundData);
        
        // Initialize characters, pets, and houses.
        foreach (Player player in ActiveGameState.Players) {
            // Initialize character.
            GameObject characterGO = new GameObject("Char_" + player.Name);
            characterGO.transform.SetParent(transform);
            
            GameCharacterController character = characterGO.AddComponent<GameCharacterController>();
            character.NameLabel = CharacterNameLabel;

            // Alter the player's character ID if needed.
            if (classicSkinsOnly) {
                // Check if their character is in the set of classic characters.
                CharacterData characterData = GlobalServiceLocator.CharacterService.GetCharacterData(
                    player.CharacterId, player.Position, player.DeathAnimation);

                // With the classic-only setting, a character whose looked-up data id is not valid
                // is first reset to MALE_SKIN.
                if (!GlobalServiceLocator.CharacterService.IsValidCharacter(characterData.Id)) {
                    player.CharacterId = MALE_SKIN;
                }

                // Ids outside 0 to 5 are replaced based on the gender of the originally looked-up
                // data. For example, id 12 with female data becomes 3, and with any other gender
                // becomes 0.
                if (player.CharacterId < 0 || player.CharacterId > 5) {
                    // Use an alternative if not.
                    if (characterData.Gender == CharacterGender.Female) {
                        player.CharacterId = FEMALE_SKIN;
                    }
                    else {
                        player.CharacterId = MALE_SKIN;
                    }
                }
            }

            // This check runs whether or not classic-only is on, so a player never keeps an id
            // that CharacterService rejects.
            if (!GlobalServiceLocator.CharacterService.IsValidCharacter(player.CharacterId)) {
                player.CharacterId = MALE_SKIN;
            }

            // Load the character now that their character ID is final.
            CharacterData characterData2 = GlobalServiceLocator.CharacterService.GetCharacterData(
                player.CharacterId, player.Position, player.DeathAnimation);
            
            character.LoadActor(characterData2);
            
            Characters.Add(character);
            
            // Initialize pet.
            if (player.PetId >= 0 && hidePets == false) {
                // The pet object is created before its data is checked, so a player whose PetData
                // is null still gets an empty pet object.
                GameObject petGO = new GameObject("Pet_" + player.Name);
                petGO.transform.SetParent(transform);
                
                PetData petData = GlobalServiceLocator.PetService.GetPetData(player.PetId, player.Position);
                if (petData == null) {
                    // Null entries keep Pets aligned with Characters by position; every handler
                    // null-checks a pet before using it.
                    Pets.Add(null);
                }
                else {
                    PetController pet = petGO.AddComponent<PetController>();
                    pet.LoadActor(petData);
                    
                    Pets.Add(pet);
                }
            }
            else {
                Pets.Add(null);
            }

            // Initialize house.
            HouseData houseData = GlobalServiceLocator.HouseService.GetHouseData(player.HouseId, player.Position, backgroundData.HouseType);
            GameObject houseGO = new GameObject("House_" + player.Name);
            houseGO.transform.SetParent(transform);
            
            HouseController house = houseGO.AddComponent<HouseController>();
            house.LoadHouse(houseData);
            // The house is placed at the location taken from its HouseData, relative to this
            // controller.
            houseGO.transform.localPosition = houseData.Location;
            
            Houses.Add(house);
        }
        
        // Load taunts.
        List<TauntData> taunts = GlobalServiceLocator.TauntService.GetTauntData();
        // Each taunt's day movie data is requested up front, and all taunt sounds are preloaded in
        // one call, only if at least one taunt exists.
        List<string> tauntFiles = new List<string>(0);
        foreach (TauntData taunt in taunts) {
            GetLWFData(taunt.Path + "/Taunt");
            
            tauntFiles.Add(taunt.SoundFile);
        }
        
        // Load taunt audio.
        if (tauntFiles.Count > 0) {
            PreloadSounds(tauntFiles.ToArray());
        }
    }
    
    /// <summary>
    /// Runs once at the start of the first day. It walks characters and pets out of their houses,
    /// enables mouse picking, and zooms out on non-mobile platforms.
    /// </summary>
    private void HandleServerOnFirstDayTransition()
    {
        // Update character names now that we have final player names.
        for (int i = 0; i < Characters.Count; i ++) {
            if (Characters[i] != null) {
                // Names are matched by list index i here, not by Position, which relies on the two
                // orders being the same.
                Characters[i].Name = ActiveGameState.Players[i].Name;
            }
        }
        
        // Initialize character movements.
        int transitionSeconds = ActiveGameState.GameMode.TimingProfile["first_day_transition"];
        // Every actor uses the profile's "first_day_transition" seconds as its walk duration.
        foreach (Player player in ActiveGameState.Players) {
            if (player.Position < Characters.Count && Characters[player.Position] != null) {
                Characters[player.Position].DoAction(ActorAction.WalkFromHouse, transitionSeconds);
            }
            else {
                // Positions past the end of Characters, or with a null entry, are only logged; the
                // pet step below still runs for that player.
                Debug.LogWarningFormat("GameCharacterController not initialized at position: {0}", player.Position);
            }
            
            if (player.Position < Pets.Count && Pets[player.Position] != null) {
                Pets[player.Position].DoAction(ActorAction.WalkFromHouse, transitionSeconds);
            }
        }
        
        // The zoom is delayed by ZoomOutBigScreen, so it starts three seconds after the transition
        // begins.
        if (GlobalServiceLocator.ApplicationService.IsMobilePlatform == false) {
            StartCoroutine(ZoomOutBigScreen());
        }
        
        // Attach mouse detection to character area.
        Camera.main.gameObject.AddComponent<Physics2DRaycaster>();
        
        // A Physics2DRaycaster is added to the main camera just before mouse detection is turned
        // on for whichever background type was added.
        if (GameBackgroundController is BigBackgroundController) {
            (GameBackgroundController as BigBackgroundController).DayBackground.AddMouseDetection();
        }
        else if (GameBackgroundController is BackgroundController) {
            (GameBackgroundController as BackgroundController).DayBackground.AddMouseDetection();
        }
    }
    
    /// <summary>
    /// Clears every taunt, then fades the background and houses to day. Living players walk out and
    /// dead players not yet buried show a corpse.
    /// </summary>
    private void HandleServerOnDayTransition(int dayNumber)
    {
        ClearActiveTaunts();
        
        // This handler reads the "first_day_transition" timing key for its duration.
        int transitionSeconds = ActiveGameState.GameMode.TimingProfile["first_day_transition"];
        
        // Fade in background.
        GameBackgroundController.TransitionToDay(transitionSeconds);
        
        // Fade in houses and move characters outside.
        foreach (Player player in ActiveGameState.Players) {
            if (player != null) {
                // Fade in house.
                if (Houses != null && player.Position < Houses.Count && Houses[player.Position] != null) {
                    Houses[player.Position].TransitionToDay(transitionSeconds);
                }
                
                // Update character name now that we have final player names.
                if (Characters != null && player.Position < Characters.Count && Characters[player.Position] != null) {
                    Characters[player.Position].Name = ActiveGameState.Players[player.Position].Name;
                }

                // Name tags faded out by HandleServerOnNight come back here, but only for walking
                // characters and shown corpses. Buried players keep hidden names.
                if (player.IsAlive) {
                    // Move character outside.
                    if (Characters != null && player.Position < Characters.Count && Characters[player.Position] != null) {
                        Characters[player.Position].DoAction(ActorAction.WalkFromHouse, transitionSeconds);

                        // Re-show name tags.
                        FadeNameTo(Characters[player.Position], 1.0f, 0.1f);
                    }
                    
                    // Move pet outside.
                    if (Pets != null && player.Position < Pets.Count && Pets[player.Position] != null) {
                        Pets[player.Position].DoAction(ActorAction.WalkFromHouse, transitionSeconds);
                    }
                }
                else {
                    // Show corpse if not already buried in cemetery.
                    if (player.Tags.IsSet(PlayerTag.Buried) == false && 
                        Characters != null && player.Position < Characters.Count && Characters[player.Position] != null) {
                        Characters[player.Position].DoAction(ActorAction.ShowCorpse, transitionSeconds);

                        // Re-show name tags.
                        FadeNameTo(Characters[player.Position], 1.0f, 0.1f);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Every lookup here is guarded against nulls and out-of-range positions. If the profile has no
    /// "night_transition" key, only the taunts are cleared and the camera reset.
    /// </summary>
    private void HandleServerOnNightTransition(int nightNumber)
    {
        ClearActiveTaunts();
        
        // Zoom out camera, and clear any focus.
        if (CameraController != null) {
            CameraController.FollowCharacter = null;
            CameraController.ResetCameraFocus(1.0f);
        }
        
        if (ActiveGameState.GameMode != null && 
            ActiveGameState.GameMode.TimingProfile != null && 
            ActiveGameState.GameMode.TimingProfile.ContainsKey("night_transition")) {
            
            // Fade in background.
            int transitionSeconds = ActiveGameState.GameMode.TimingProfile["night_transition"];
            if (GameBackgroundController != null) {
                GameBackgroundController.TransitionToNight(transitionSeconds);
            }

            // Fade out houses and hide character pictures.
            if (ActiveGameState.Players != null && ActiveGameState.Players.Count > 0) {
                foreach (Player player in ActiveGameState.Players) {
                    if (player != null) {
                        // Fade out house.
                        if (Houses != null && player.Position < Houses.Count && Houses[player.Position] != null) {
                            Houses[player.Position].TransitionToNight(transitionSeconds);
                        }

                        // Living players walk into their houses. Dead players without the Buried
                        // tag are hidden and reported to the server instead.
                        if (player.IsAlive) {
                            // Move character inside.
                            if (Characters != null && player.Position < Characters.Count && Characters[player.Position] != null) {
                                Characters[player.Position].DoAction(ActorAction.WalkToHouse, transitionSeconds);
                            }

                            // Move pet inside.
                            if (Pets != null && player.Position < Pets.Count && Pets[player.Position] != null) {
                                Pets[player.Position].DoAction(ActorAction.WalkToHouse, transitionSeconds);
                            }
                        }
                        else if (player.Tags.IsSet(PlayerTag.Buried) == false) {
                            // Show the dead player being buried, even if they weren't already hidden.
                            if (player.DeathInfo.WasLynched) {
                                // Show Dazzle while burying lynched players.
                                if (dazzleGO != null) {
                                    // Dazzle plays from its start whenever a lynched player is
                                    // buried, and is hidden again when HandleServerOnNight fires.
                                    dazzleGO.SetActive(true);
                                }
                                
                                if (dazzleLoader != null && dazzleLoader.LWF != null) {
                                    dazzleLoader.LWF.Play(0, 0, 0, false);
                                }
                            }

                            // Character and pet are hidden, then BuryCorpse reports the position
                            // to the server, then each actor's nonpersistent animations are
                            // destroyed.
                            if (Characters != null && player.Position < Characters.Count && Characters[player.Position] != null) {
                                Characters[player.Position].SetVisible(false);
                            }

                            if (Pets != null && player.Position < Pets.Count && Pets[player.Position] != null) {
                                Pets[player.Position].SetVisible(false);
                            }

                            // Notify server that corpse has been hidden.
                            GlobalServiceLocator.GameService.BuryCorpse(player.Position);

                            // Remove on-death animations.
                            if (Characters != null && player.Position < Characters.Count && Characters[player.Position] != null) {
                                Characters[player.Position].DestroyNonpersistentAnimations();
                            }

                            // Remove on-death animations.
                            if (Pets != null && player.Position < Pets.Count && Pets[player.Position] != null) {
                                Pets[player.Position].DestroyNonpersistentAnimations();
                            }
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Fades every name tag to zero over 0.1 seconds. HandleServerOnDayTransition fades them back
    /// for characters it shows.
    /// </summary>
    private void HandleServerOnNight(int nightNumber)
    {
        // Hide name tags.
        FadeNamesTo(0.0f, 0.1f);
        
        if (dazzleGO != null) {
            dazzleGO.SetActive(false);
        }
    }
    
    /// <summary>
    /// Gives the camera back to manual control, which RevealDeadCharacter turns off when it starts.
    /// </summary>
    private void HandleServerOnDiscussion()
    {
        CameraController.ResetCameraFocus(1.0f);
        CameraController.ManualControlEnabled = true;
    }
    
    /// <summary>
    /// The accused character and pet walk to the center over the profile's "defense_transition"
    /// seconds.
    /// </summary>
    private void HandleServerOnDefenseTransition()
    {
        int transitionSeconds = ActiveGameState.GameMode.TimingProfile["defense_transition"];
        
        if (Characters != null && ActiveGameState.TrialPosition < Characters.Count && Characters[ActiveGameState.TrialPosition] != null) {
            // Only the accused player's taunt is removed; taunts at other positions stay.
            ClearActiveTaunt(ActiveGameState.TrialPosition);
            Characters[ActiveGameState.TrialPosition].DoAction(ActorAction.WalkToCenter, transitionSeconds);
        }

        if (Pets != null && ActiveGameState.TrialPosition < Pets.Count && Pets[ActiveGameState.TrialPosition] != null) {
            Pets[ActiveGameState.TrialPosition].DoAction(ActorAction.WalkToCenter, transitionSeconds);
        }
    }

    /// <summary>
    /// Clears camera follow and focus, then walks the acquitted character and pet away from the
    /// center over the "innocent" duration. Nothing is done when TrialPosition is -1.
    /// </summary>
    private void HandleServerOnInnocent(int innocentVotes, int guiltyVotes)
    {
        int transitionSeconds = ActiveGameState.GameMode.TimingProfile["innocent"];

        CameraController.FollowCharacter = null;
        CameraController.ResetCameraFocus(1.0f);

        if (Characters != null && 
            ActiveGameState.TrialPosition != -1 && 
            ActiveGameState.TrialPosition < Characters.Count) {
            // Move character to gallows.
            Characters[ActiveGameState.TrialPosition].DoAction(ActorAction.WalkFromCenter, transitionSeconds);
            
            if (Pets != null && 
                ActiveGameState.TrialPosition < Pets.Count &&
                Pets[ActiveGameState.TrialPosition] != null) {
                Pets[ActiveGameState.TrialPosition].DoAction(ActorAction.WalkFromCenter, transitionSeconds);
            } 
        }
    }
    
    /// <summary>
    /// The gallows is removed when the accused has a death animation other than Normal, or when
    /// their character data is marked SpecialDeath.
    /// </summary>
    private void HandleServerOnGuilty(int innocentVotes, int guiltyVotes)
    {
        // Remove gallows if the character requires it.
        if (ActiveGameState.PlayerOnTrial.DeathAnimation != DeathAnimation.Normal ||
            GlobalServiceLocator.CharacterService.GetCharacterData(ActiveGameState.PlayerOnTrial).SpecialDeath) {
            // Remove gallows.
            GameBackgroundController.RemoveGallows();
        }
        
        if (Characters != null && 
            ActiveGameState.TrialPosition != -1 && 
            ActiveGameState.TrialPosition < Characters.Count) {
            // Character and pet are set to idle with a zero argument.
            Characters[ActiveGameState.TrialPosition].ExecuteIdle(0.0f);

            if (Pets != null && 
                ActiveGameState.TrialPosition < Pets.Count &&
                Pets[ActiveGameState.TrialPosition] != null) {
                Pets[ActiveGameState.TrialPosition].ExecuteIdle(0.0f);
            } 
        }
    }
    
    /// <summary>
    /// Only deaths that were not lynchings are revealed here; lynchings are animated by
    /// HandleServerOnPlayerLynched.
    /// </summary>
    private void HandleServerOnPlayerDied(Player player)
    {
        if (player.DeathInfo.WasLynched == false) {
            StartCoroutine(RevealDeadCharacter(player));
        }
    }
    
    /// <summary>
    /// Uses ActiveGameState.TrialPosition and PlayerOnTrial rather than the player passed in.
    /// </summary>
    private void HandleServerOnPlayerLynched(Player player)
    {
        if (Characters != null && 
            ActiveGameState.TrialPosition != -1 && 
            ActiveGameState.TrialPosition < Characters.Count) {
            
            Characters[ActiveGameState.TrialPosition].DoAction(ActorAction.Execute);
            
            if (Pets != null) {
                // Pets join the execution except during a Drowning death animation, where the pet
                // is hidden instead.
                if (Pets[ActiveGameState.TrialPosition] != null && ActiveGameState.PlayerOnTrial.DeathAnimation != DeathAnimation.Drowning) {
                    Pets[ActiveGameState.TrialPosition].DoAction(ActorAction.Execute);
                }
                else if (Pets[ActiveGameState.TrialPosition] != null && ActiveGameState.PlayerOnTrial.DeathAnimation == DeathAnimation.Drowning) {
                    // Hide the pet during "drowning" execution animation.
                    Pets[ActiveGameState.TrialPosition].HideActor();
                }
            }
        }
    }
    
    private void HandleServerOnPlayerAlive(int position)
    {
    }
    
    /// <summary>
    /// Chooses a phase and movie file, creates an object at that phase's position for the seat,
    /// loads the movie, and records it in activeTaunts_.
    /// </summary>
    public void HandleServerOnTauntActivated(int position, int subTarget, int tauntId)
    {
        TauntPhase tauntPhase = TauntPhase.Day;
        string tauntFileName = "Taunt";
        
        // Dead players always use the Dead phase with the "Dead" file; living players use the
        // "Taunt" file.
        if (ActiveGameState.Players[position].IsAlive == false) {
            tauntPhase = TauntPhase.Dead;
            tauntFileName = "Dead";
        }
        else {
            // Check if this is a day phase.
            if (ActiveGameState.IsInTauntableDayPhase()) {
                tauntPhase = TauntPhase.Day;
            }

            // Check if this is a night phase.
            if (ActiveGameState.IsInTauntableNightPhase()) {
                // The night check runs after the day check, so Night wins if both report true. If
                // neither does, the phase stays Day.
                tauntPhase = TauntPhase.Night;
            }
        }
        
        TauntData taunt = GlobalServiceLocator.TauntService.GetTauntData(tauntId);
        // Position info is looked up first by phase and then by seat position.
        TauntData.PositionInfo tauntInfo = taunt.Positions[tauntPhase][position];
        
        // Create a new game object for the taunt.
        GameObject tauntGO = new GameObject(taunt.Path);
        tauntGO.transform.parent = gameObject.transform;
        tauntGO.transform.localPosition = tauntInfo.Position;
        // Stored scale values are multiplied by 0.01, so a stored 100 gives unit scale.
        tauntGO.transform.localScale = new Vector3(tauntInfo.Scale.x * 0.01f, tauntInfo.Scale.y * 0.01f, 1.0f);
        
        // Load the taunt asset.
        LWFLoader loader = tauntGO.AddComponent<LWFLoader>();
        loader.Load(taunt.Path + "/" + tauntFileName, default(LWFObject.RendererType), false, true, true);
        loader.LWF.Visible = true;

        loader.GetPromise().Then(() => {
            PlaySound(taunt.SoundFile);
            
            loader.LWF.sortingLayerName = "CharHousePet";
            loader.LWF.Looping = false;
            // Sorting, looping and sound are applied only after the movie loads, and each taunt
            // plays once.
            loader.LWF.sortingOrder = TauntSorting[position];

            loader.LWF.OnMovieFrame += (LWF.Movie obj) => {
                // Remove character from background if indicated by node.
                if (taunt.RemoveCharacterFrame > 0 && obj.currentFrame == taunt.RemoveCharacterFrame) {
                    // When the movie reaches the taunt's RemoveCharacterFrame (a value of 0 or
                    // less disables this), the character is hidden but its name tag stays.
                    Characters[position].SetInvisibleLeaveNameTagVisible();
                }
            };
        });
        
        // Dictionary.Add throws if this position already has an entry, so a position's earlier
        // taunt must be cleared first.
        activeTaunts_.Add(position, tauntGO);
    }
    
    /// <summary>
    /// Destroys every recorded taunt object and empties the dictionary. It is called at each day
    /// and night transition.
    /// </summary>
    public void ClearActiveTaunts()
    {
        foreach (GameObject taunt in activeTaunts_.Values) {
            Object.Destroy(taunt);
        }
        
        activeTaunts_.Clear();
    }
    
    /// <summary>
    /// Removes only one position's taunt. A position with no entry is ignored.
    /// </summary>
    public void ClearActiveTaunt(int position)
    {
        if (activeTaunts_.ContainsKey(position)) {
            Object.Destroy(activeTaunts_.GetValue(position));
            
            activeTaunts_.Remove(position);
        }
    }
    
    /// <summary>
    /// Disables manual camera control and shows the dead character at its Dead position with its
    /// Dead animation, with the camera focused on it. The routine then waits out the notice
    /// timings.
    /// </summary>
    private IEnumerator RevealDeadCharacter(Player player)
    {
        CameraController.ManualControlEnabled = false;

        // Play character's dead animation.
        if (Characters != null && player.Position < Characters.Count && Characters[player.Position] != null) {
            // Nothing happens for a missing or null character, yet manual control stays disabled
            // until HandleServerOnDiscussion turns it on.
            GameCharacterController character = Characters[player.Position];
            
            // Bring character out of hiding.
            character.transform.position = character.ActorData.Positions[ActorPositions.Dead];
            character.PlayAnimation(ActorAnimation.Dead);
            
            // Focus the camera on the character.
            CameraController.FocusCameraOn(character.transform.position, 2.0f, 4.0f);

            // Collect timings.
            int noticeWhoDiedSeconds = ActiveGameState.GameMode.TimingProfile["notice_who_died"];
            int noticeRoleRevealSeconds = ActiveGameState.GameMode.TimingProfile["notice_role_reveal"];
            int noticeLastWillSeconds = ActiveGameState.GameMode.TimingProfile["notice_last_will"];
            int noticeDeathNoteSeconds = ActiveGameState.GameMode.TimingProfile["notice_death_note"];
            // Total wait is who-died plus role-reveal, plus last-will and death-note time only if
            // those texts are non-empty. With 3, 2, 5 and 4 seconds and only a will, the wait is 3
            // + 2 + 5 = 10 seconds.
            bool showWill = string.IsNullOrEmpty(player.LastWill) == false;
            bool showDeathNote = string.IsNullOrEmpty(player.DeathNote) == false;
            
            // Wait a little bit while everyone kind of notices.
            yield return new WaitForSeconds(noticeWhoDiedSeconds);
            
            // Wait while the player's role is revealed.
            yield return new WaitForSeconds(noticeRoleRevealSeconds);

            // Wait for the last will if they had one.
            if (showWill) {
                yield return new WaitForSeconds(noticeLastWillSeconds);
            }

            // Wait for the death note if they had one.
            if (showDeathNote) {
                yield return new WaitForSeconds(noticeDeathNoteSeconds);
            }
        }
    }

    /// <summary>
    /// Null entries in Characters are skipped by FadeNameTo.
    /// </summary>
    private void FadeNamesTo(float alpha, float duration)
    {
        foreach (GameCharacterController character in Characters) {
            FadeNameTo(character, alpha, duration);
        }
    }
    
	private void FadeNameTo(GameCharacterController character, float alpha, float duration)
	{
        if (character != null) {
            character.FadeNameTo(alpha, duration);
        }
	}
	
    /// <summary>
    /// Runs only on non-mobile platforms, starting from the first-day transition.
    /// </summary>
    private IEnumerator ZoomOutBigScreen()
    {
        yield return new WaitForSeconds(3.0f);
        
        CameraController.Zoom(3.0f, 6.0f, true);
    }
    
    #endregion

    #region Clean-Up Functions
    
    /// <summary>
    /// Unsubscribes only when GameService still exists, but always purges the texture cache.
    /// </summary>
    private void OnDestroy() 
    {
        if (GlobalServiceLocator.GameService != null) {
            GlobalServiceLocator.GameService.OnCustomizationsReceived -= HandleServerOnCustomizationsReceived;
            GlobalServiceLocator.GameService.OnPlayerDied -= HandleServerOnPlayerDied;
            GlobalServiceLocator.GameService.OnPlayerLynched -= HandleServerOnPlayerLynched;
            GlobalServiceLocator.GameService.OnFirstDayTransition -= HandleServerOnFirstDayTransition;
            GlobalServiceLocator.GameService.OnDayTransition -= HandleServerOnDayTransition;
            GlobalServiceLocator.GameService.OnNightTransition -= HandleServerOnNightTransition;
            GlobalServiceLocator.GameService.OnNight -= HandleServerOnNight;
            GlobalServiceLocator.GameService.OnDiscussion -= HandleServerOnDiscussion;
            GlobalServiceLocator.GameService.OnDefenseTransition -= HandleServerOnDefenseTransition;
            GlobalServiceLocator.GameService.OnGuilty -= HandleServerOnGuilty;
            GlobalServiceLocator.GameService.OnInnocent -= HandleServerOnInnocent;
            GlobalServiceLocator.GameService.OnPlayerAlive -= HandleServerOnPlayerAlive;
            GlobalServiceLocator.GameService.OnTauntActivated -= HandleServerOnTauntActivated;

            Debug.Log("GameSceneWorldController listeners destroyed.");
        }

        Debug.Log("Purging Asset Service texture caches.");
        GlobalServiceLocator.AssetService.PurgeTextureCache();
    }
    
    #endregion
    
}
