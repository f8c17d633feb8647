/*
 * A debug panel whose button handlers open popup prefabs one at a time so each can be tried by
 * hand. Start waits for the Boot scene services, then fills the winning-group and achievement
 * dropdowns, whose selected indexes later feed the share popups. Most handlers follow one pattern:
 * find the enclosing Canvas, instantiate the popup prefab under its RectTransform with
 * CreatePrefab, then load or show it with test values. XML asset popups and the Steam link popup
 * also get an event handler that closes or destroys them. Two handlers only log: the Steam
 * achievement mapping and an encrypt-then-decrypt round trip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class DebugPanelTestersController : UIController
{
    /// <summary>
    /// Holds the typed referral grant type, which is parsed as an integer and accepted only from 1
    /// to 8.
    /// </summary>
    public TMP_InputField RAFType;
    /// <summary>
    /// Its trimmed text becomes the requested account name, and its untrimmed length decides the
    /// name change popup's first flag.
    /// </summary>
    public TMP_InputField RequestedNameInput;
    public Dropdown WinningGroupsDropdown;
    public Dropdown AchievementsDropdown;
    public TextMeshProUGUI AchievementDescText;
    public TMP_InputField EncryptionText;

    /// <summary>
    /// Popup prefabs instantiated by the handlers below; each is expected to be assigned in the
    /// Inspector.
    /// </summary>
    [Header("Controllers")]
    public ReferAFriendPopupController referAFriendPopup;
    public ShareAchievementPopupController shareAchievementPopup;
    public ShareWinPopupController shareWinPopup;
    public NameChangePopupController nameChangePopup;
    public PremiumPopupController premiumPopup;
    public RestrictedPopupController restrictedPopupController;
    public RestrictedWithAdsPopupController restrictedWithAdsPopupController;
    public ChangePasswordPopupController changePasswordPopup;
    public SteamLinkPopupController steamLinkPopupController;
    public SteamLinkHelpPopupController steamLinkHelpPopupController;
    /// <summary>
    /// One prefab serves every XML driven popup; the XML path passed to ShowPopup selects what it
    /// shows.
    /// </summary>
    public XmlAssetPopup xmlAssetPopupPrefab;
    
    IEnumerator Start()
    {
        // This will ensure the components in the Boot scene have loaded.
        yield return new WaitForServiceInitialization();

        // Filling waits until after service initialization because the achievement list comes from
        // AchievementService.
        PopulateWinningGroupsDropdown();
        PopulateAchievementsDropdown();
    }

    /// <summary>
    /// Index 0 is a placeholder prompt, so each group's dropdown value is its position here, e.g.
    /// Town is 1 and Lovers is 19, and the share win handler passes that value on. AddOptions
    /// appends, so these positions match the dropdown value only when the dropdown starts with no
    /// options.
    /// </summary>
    void PopulateWinningGroupsDropdown()
    {
        List<string> groups = new List<string>();
        groups.Add("Select Winning Group");
        groups.Add("Town");
        groups.Add("Mafia");
        groups.Add("SerialKiller");
        groups.Add("Arsonist");
        groups.Add("Witch");
        groups.Add("Amnesiac");
        groups.Add("Executioner");
        groups.Add("Survivor");
        groups.Add("Neutrals");
        groups.Add("Jester");
        groups.Add("Werewolf");
        groups.Add("Vampire");
        groups.Add("Coven");
        groups.Add("Plaguebearer");
        groups.Add("Pestilence");
        groups.Add("Juggernaut");
        groups.Add("Guardian Angel");
        groups.Add("Pirate");
        groups.Add("Lovers");

        WinningGroupsDropdown.AddOptions(groups);
    }

    void PopulateAchievementsDropdown()
    {
        List<Achievements.Achievement> achievements = GlobalServiceLocator.AchievementService.GetAchievements();

        // Sort these so they are the same order in the dropdown as the game:
        achievements.Sort(delegate(Achievements.Achievement a, Achievements.Achievement b) { return (int)(a.id - b.id); });

        List<string> achievs = new List<string>();
        foreach( Achievements.Achievement a in achievements )
        {
            // Each option is the localized title looked up by a key built from the id, e.g. id 4
            // gives GUI_ACHIEVEMENT_TITLE4.
            achievs.Add( l10n(String.Format("GUI_ACHIEVEMENT_TITLE{0}", a.id)) );
        }

        // The dropdown value later read by the share achievement handler is the position in this
        // sorted list.
        AchievementsDropdown.AddOptions(achievs);
    }

    public void HandleClickTestRAFGrantPopup()
    {
        Debug.LogFormat("Testing Refer a Friend Grant type: {0}", RAFType.text);

        // Rejects empty text and numbers outside 1 to 8 inclusive; text that is not an integer
        // makes Convert.ToInt32 throw instead of reaching the warning.
        if (String.IsNullOrEmpty(RAFType.text) || Convert.ToInt32(RAFType.text) < 1 || Convert.ToInt32(RAFType.text) > 8)
        {
            Debug.LogWarning("Please enter a value between 1 and 8.");
            return;
        }

        FriendReferralAward friendReferralAward = new FriendReferralAward(Convert.ToInt32(RAFType.text), 1300);

        // Popups are parented to the RectTransform of the nearest Canvas above this panel; with no
        // Canvas nothing is created and only a warning is logged. The handlers below repeat the
        // same lookup.
        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            PlaySound("Sound/Common/ClickSound");
            this.CreatePrefab(referAFriendPopup, canvas.GetComponent<RectTransform>()).Load(friendReferralAward);
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to referAFriendPopup.");
        }
    }

    public void HandleClickTestShareAchievementPopup()
    {
        Debug.LogFormat("Testing Share Achievement type: {0}", AchievementsDropdown.name);
        
        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            PlaySound("Sound/Common/ClickSound");
            // Load receives the selected dropdown index, that is the position in the id-sorted
            // list built in PopulateAchievementsDropdown.
            this.CreatePrefab(shareAchievementPopup, canvas.GetComponent<RectTransform>()).Load(AchievementsDropdown.value);
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to shareAchievementPopup.");
        }
    }

    public void HandleClickTestShareWinPopup()
    {
        Debug.Log("Testing Share Win");

        // Value 0 is the placeholder entry, so only a real group gets through, e.g. Mafia passes 2
        // to Load.
        if (WinningGroupsDropdown.value < 1)
        {
            Debug.LogWarning("Please select a winning group.");
            return;
        }

        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            PlaySound("Sound/Common/ClickSound");
            this.CreatePrefab(shareWinPopup, canvas.GetComponent<RectTransform>()).Load(WinningGroupsDropdown.value);
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to shareWinPopup.");
        }
    }

    public void HandleClickTestNameChangePopup()
    {
        Debug.Log("Testing Name Change Popup");

        // The trimmed input is stored on the user service before the popup is created.
        GlobalServiceLocator.UserService.RequestedNewAccountName = RequestedNameInput.text.Trim();
        // Gives the account one AccountItem with id 0 only if it owns none, so repeated clicks do
        // not add more copies.
        if (!GlobalServiceLocator.UserService.Inventory.OwnsItem(UserItemType.AccountItem, 0))
        {
            GlobalServiceLocator.UserService.Inventory.AddItem(UserItemType.AccountItem, 0, 1);
        }

        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            PlaySound("Sound/Common/ClickSound");
            // The first argument is true only when the untrimmed input is longer than two
            // characters, e.g. Bob gives true and Al gives false.
            this.CreatePrefab(nameChangePopup, canvas.GetComponent<RectTransform>()).ShowPopup(RequestedNameInput.text.Length > 2, false);
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to referAFriendPopup.");
        }
    }

    public void HandleClickTestWebPremiumPopup()
    {
        Debug.Log("Testing Web Premium Popup");

        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            PlaySound("Sound/Common/ClickSound");
            // The web and mobile handlers open the same prefab and differ only in this flag, false
            // here and true for mobile.
            this.CreatePrefab(premiumPopup, canvas.GetComponent<RectTransform>()).ShowPopup(false);
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to webPremiumPopup.");
        }
    }

    public void HandleClickTestMobilePremiumPopup()
    {
        Debug.Log("Testing Mobile Premium Popup");

        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            PlaySound("Sound/Common/ClickSound");
            this.CreatePrefab(premiumPopup, canvas.GetComponent<RectTransform>()).ShowPopup(true);
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to mobilePremiumPopup.");
        }
    }

    public void HandleClickRestrictedPopup()
    {
        Debug.Log("Testing Restricted Popup");

        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            PlaySound("Sound/Common/ClickSound");
            this.CreatePrefab(restrictedPopupController, canvas.GetComponent<RectTransform>()).ShowPopup(false);
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to restrictedPopup.");
        }
    }

    public void HandleClickRestrictedWithAdsPopup()
    {
        Debug.Log("Testing Restricted With Ads Popup");

        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            PlaySound("Sound/Common/ClickSound");
            this.CreatePrefab(restrictedWithAdsPopupController, canvas.GetComponent<RectTransform>()).ShowPopup(null, false);
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to restrictedWithAdsPopup.");
        }
    }

    public void HandleClickTestChangePasswordPopup()
    {
        Debug.Log("Testing Change Password Popup");

        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            PlaySound("Sound/Common/ClickSound");
            this.CreatePrefab(changePasswordPopup, canvas.GetComponent<RectTransform>()).ShowPopup();
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to changePasswordPopup.");
        }
    }
    
    public void HandleClickTestFreeTicketsPopup()
    {
        string popupPath = "XMLData/XMLAssetPopups/CovenTicketPopup.xml";
        // The ding plays before the Canvas lookup, so it sounds even when no popup can be created.
        PlaySound("Sound/Cauldron/Ding");
        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            XmlAssetPopup popup = this.CreatePrefab(xmlAssetPopupPrefab, canvas.GetComponent<RectTransform>());
            popup.ShowPopup(popupPath);

            // Subscribed after ShowPopup; a close action destroys the popup's GameObject, and any
            // other action only logs a warning and leaves the popup open.
            popup.OnXmlAssetAction += (action, data) => {
                if (action == "close") {
                    PlaySound("Sound/Common/ClickSound");
                    GameObject.Destroy(popup.gameObject);
                } else {
                    Debug.LogWarningFormat("Unrecognized action: {0}", action);
                }
            };
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to changePasswordPopup.");
        }
    }
    
    public void HandleClickTestSteamLinkPopup()
    {
        ShowSteamLinkPopup(PermissionLevel.Classic);
    }
    
    public void HandleClickTestSteamCovenLinkPopup()
    {
        ShowSteamLinkPopup(PermissionLevel.Coven);
    }

    /// <summary>
    /// Shared by the Classic and Coven handlers, which differ only in the PermissionLevel passed as
    /// brand.
    /// </summary>
    private void ShowSteamLinkPopup(PermissionLevel brand)
    {
        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            PlaySound("Sound/Common/ClickSound");
            SteamLinkPopupController popup = this.CreatePrefab(steamLinkPopupController, canvas.GetComponent<RectTransform>());
            popup.ShowPopup(brand, true);
            // Button codes handled here are 1 for Yes, 2 for No and 3 for Help, and any other code
            // is treated as Close; every code except 3 closes the popup, and the checkbox state is
            // only logged.
            popup.OnButtonActivated += (button, dontShowAgain) =>
            {
                switch (button)
                {
                    case 1:
                        popup.Close();
                        Debug.LogFormat("User clicked the Yes button. Checkbox is {0}", dontShowAgain);
                        break;
                    case 3:
                        Debug.LogFormat("User clicked the Help button. Checkbox is {0}", dontShowAgain);
                        // Help leaves the link popup open and creates the help popup under the
                        // same Canvas.
                        ShowSteamLinkHelpPopup();
                        break;
                    case 2:
                        popup.Close();
                        Debug.LogFormat("User clicked the No button. Checkbox is {0}", dontShowAgain);
                        break;
                    default:
                        popup.Close();
                        Debug.LogFormat("User clicked the Close button. Checkbox is {0}", dontShowAgain);
                        break;
                }
            };
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to SteamLinkPopup.");
        }
    }

    /// <summary>
    /// Also reached from the Help button of the link popup; unlike the other handlers it plays no
    /// click sound and checks the created instance for null before showing it.
    /// </summary>
    public void ShowSteamLinkHelpPopup()
    {
        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            SteamLinkHelpPopupController popup = this.CreatePrefab(steamLinkHelpPopupController, canvas.GetComponent<RectTransform>());
            if (popup != null)
            {
                popup.ShowPopup();
            }
            else 
            {
                Debug.LogError("Unable to instantiate SteamLinkHelpPopupPrefab Popup.");
            }
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to SteamLinkPopup.");
        }
    }

    public void HandleClickSendSteamAchievementsToConsole()
    {
        // Needs an initialized Steam client; without one only a warning is logged.
        if(GlobalServiceLocator.SteamService.Client != null)
        {
            List<Achievements.Achievement> achievements = GlobalServiceLocator.AchievementService.GetAchievements();
            foreach (Facepunch.Steamworks.Achievement steamAchievement in GlobalServiceLocator.SteamService.Client.Achievements.All)
            {
                // Matches each Steam achievement to a local one by comparing the steam field with
                // the Steam Id after lowercasing both; with FindLast, if several local entries
                // share a Steam Id the last one in list order is used.
                Achievements.Achievement tosAchievement = achievements.FindLast(t => t.steam.ToLower() == steamAchievement.Id.ToLower());

                if (tosAchievement != null)
                {
                    Debug.LogFormat("Achievement ToS ID: {0} | SteamID: {1} | Name: {2} | Description: {3} | State: {4}",
                        tosAchievement.id,
                        steamAchievement.Id,
                        steamAchievement.Name,
                        steamAchievement.Description,
                        steamAchievement.State);
                }
                else
                {
                    // Steam achievements with no local match are logged in red using Unity rich
                    // text color tags.
                    Debug.LogFormat("<color=red>Unable to located ToS Achievement for SteamID: {0} | Name: {1} | Description: {2} | State: {3}</color>",
                        steamAchievement.Id,
                        steamAchievement.Name,
                        steamAchievement.Description,
                        steamAchievement.State);
                }
            }
        }
        else
        {
            Debug.LogWarning("Steam client not initialized. Cannot print Steam achievements to console.");
        }
    }

    public void HandleClickTestSteamPromoPopup()
    {
        string popupPath = "XMLData/XMLAssetPopups/SteamPromo.xml";
        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            PlaySound("Sound/Common/ClickSound");
            XmlAssetPopup popup = this.CreatePrefab(xmlAssetPopupPrefab, canvas.GetComponent<RectTransform>());
            popup.ShowPopup(popupPath);

            popup.OnXmlAssetAction += (action, data) => {
                switch (action) {
                    case "close":
                        PlaySound("Sound/Common/ClickSound");
                        GameObject.Destroy(popup.gameObject);
                        break;
                    // navigateToUrl opens the Steam store page only on the Steam platform and
                    // otherwise logs a warning; in both cases the popup is destroyed afterwards.
                    case "navigateToUrl":
                        PlaySound("Sound/Common/ClickSound");
                        if(ApplicationController.ApplicationContext.IsSteamPlatform())     
                        {
                            GlobalServiceLocator.SteamService.ShowSteamStoreAppPage(); 
                        }
                        else
                        {
                            Debug.LogWarning("Cannot navigate to Steam Store. Not on Steam platform.");
                        }
                        GameObject.Destroy(popup.gameObject);
                        break;
                    default:
                        Debug.LogWarningFormat("Unrecognized action: {0}", action);
                        break;
                }
            };
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to SteamPromoPopup.");
        }
    }

    public void HandleClickTestSteamCovenPromoPopup()
    {
        string popupPath = "XMLData/XMLAssetPopups/SteamCovenPromo.xml";
        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            PlaySound("Sound/Common/ClickSound");
            XmlAssetPopup popup = this.CreatePrefab(xmlAssetPopupPrefab, canvas.GetComponent<RectTransform>());
            popup.ShowPopup(popupPath);

            popup.OnXmlAssetAction += (action, data) => {
                switch (action) {
                    case "close":
                        PlaySound("Sound/Common/ClickSound");
                        GameObject.Destroy(popup.gameObject);
                        break;
                    case "navigateToUrl":
                        PlaySound("Sound/Common/ClickSound");
                        if(ApplicationController.ApplicationContext.IsSteamPlatform())     
                        {
                            // This Coven variant differs from the Steam promo only in its XML file
                            // and in opening the DLC store page.
                            GlobalServiceLocator.SteamService.ShowSteamDLCStoreAppPage(); 
                        }
                        else
                        {
                            Debug.LogWarning("Cannot navigate to Steam Store. Not on Steam platform.");
                        }
                        GameObject.Destroy(popup.gameObject);
                        break;
                    default:
                        Debug.LogWarningFormat("Unrecognized action: {0}", action);
                        break;
                }
            };
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to SteamCovenPromoPopup.");
        }
    }

    public void HandleClickTestSteamWebPromoPopup()
    {
        string popupPath = "XMLData/XMLAssetPopups/SteamWebPremiumPromo.xml";
        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            PlaySound("Sound/Common/ClickSound");
            XmlAssetPopup popup = this.CreatePrefab(xmlAssetPopupPrefab, canvas.GetComponent<RectTransform>());
            popup.ShowPopup(popupPath);

            popup.OnXmlAssetAction += (action, data) => {
                // The web and mobile premium promos handle only close; every other action is
                // logged and leaves the popup open.
                switch(action) {
                    case "close":
                        PlaySound("Sound/Common/ClickSound");
                        GameObject.Destroy(popup.gameObject);
                        break;
                    default:
                        Debug.LogWarningFormat("Unrecognized action: {0}", action);
                        break;
                }
            };
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to SteamWebPremiumPromoPopup.");
        }
    }

    public void HandleClickTestSteamMobilePromoPopup()
    {
        string popupPath = "XMLData/XMLAssetPopups/SteamMobilePremiumPromo.xml";
        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            PlaySound("Sound/Common/ClickSound");
            XmlAssetPopup popup = this.CreatePrefab(xmlAssetPopupPrefab, canvas.GetComponent<RectTransform>());
            popup.ShowPopup(popupPath);

            popup.OnXmlAssetAction += (action, data) => {
                switch(action) {
                    case "close":
                        PlaySound("Sound/Common/ClickSound");
                        GameObject.Destroy(popup.gameObject);
                        break;
                    default:
                        Debug.LogWarningFormat("Unrecognized action: {0}", action);
                        break;
                }
            };
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to SteamMobilePremiumPromoPopup.");
        }
    }

    // Used for debug to encrypt/decrypt text
    public void HandleClickTestEncryption()
    {
        Debug.Log("Testing Encryption");

        // Trims the input, encrypts its UTF-8 bytes, then decrypts with the same key and IV,
        // logging each stage so the round trip can be checked by eye.
        string textToEncrypt = EncryptionText.text.Trim();
        byte[] plainBytes = Encoding.UTF8.GetBytes(textToEncrypt);

        Debug.LogFormat("String to encrypt: {0}", textToEncrypt);

        byte[] key = System.Text.ASCIIEncoding.ASCII.GetBytes("123456789012345678901234567890YZ");          // 32 chars
        byte[] initVector = System.Text.ASCIIEncoding.ASCII.GetBytes("1234567890123456");                   // 16 chars

        byte[] encryptedBytes = Crypto.AESEncrypt(plainBytes, key, initVector);
        // The ciphertext bytes are decoded as text only for logging, so this line shows arbitrary
        // characters; the decrypted line is the one that should equal the input.
        Debug.LogFormat("Encrypted: {0}", Encoding.Default.GetString(encryptedBytes));

        string decryptedString = Crypto.AESDecrypt(encryptedBytes, key, initVector);
        Debug.LogFormat("Decrypted: {0}", decryptedString);
    }
    
    public void OnAchievementValueChanged(int achievementId)
    {
        // Builds the description key from the given number, e.g. 7 gives GUI_ACHIEVEMENT_DESC7,
        // and shows its localized text.
        AchievementDescText.SetText(l10n( String.Format("GUI_ACHIEVEMENT_DESC{0}", achievementId) ));
    }
}
