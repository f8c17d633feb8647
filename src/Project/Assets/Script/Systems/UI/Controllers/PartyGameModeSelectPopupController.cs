/*
 * Runs a popup for choosing a game type and a game mode, and reports OK as 1 and Cancel as 2
 * through OnButtonActivated. Show records the user's brand and the mode passed in, fills the type
 * list from the game rules, and highlights the mode button whose Id matches that mode. Later type
 * and mode selections update the page title, recolor the mode buttons and call SetButtons, which
 * enables OK only for a valid pick under the current brand, Coven ownership and ranked rules.
 * While the brand is Coven, Update turns an arrow image roughly one full turn every three seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PartyGameModeSelectPopupController : UIController
{
    /// <summary>
    /// Starts as an empty delegate so it can be invoked with no subscribers. The argument is 1 for
    /// OK and 2 for Cancel.
    /// </summary>
    public System.Action<int> OnButtonActivated = (int a) => { };

    public GameTypeListController GameTypeList;
    public TextMeshProUGUI LabelPageTitle;
    public TextMeshProUGUI LabelPopupTitle;
    public Button ButtonOK;
    public Button ButtonCancel;
    public TextMeshProUGUI ButtonOKText;
    public TextMeshProUGUI ButtonCancelText;
    public TMP_ColorGradient ClassicFontGradient;
    public TMP_ColorGradient CovenFontGradient;
    public GameObject SwitchToClassicPanel;
    public RectTransform SpinningImageRect;
    public TintController Tinter;

    /// <summary>
    /// Set from the user's current brand in Show. The switch-to-Classic button changes only this
    /// field, not the user service.
    /// </summary>
    private PermissionLevel brand_;
    private GameType selectedGameType_;
    private GameMode selectedGameMode_;
    /// <summary>
    /// Holds the mode passed to Show only until InitializeGameModesList has highlighted its button;
    /// after that it is set to null.
    /// </summary>
    private GameMode m_initialSelectedMode;
    private bool m_ownsCoven;
    /// <summary>
    /// The Time.time at which the current spin cycle ends. It starts at zero, so the first Update
    /// opens a new cycle.
    /// </summary>
    private float m_tCycle;

    // Chose to do this instead of extending tint controller is because
    // we don't need to inherit
    Color transparentWhite;
    /// <summary>
    /// Mode buttons are tinted yellow when selected and white otherwise, both at 0.4 alpha. Show
    /// sets these colors before building the list that uses them.
    /// </summary>
    Color transparentYellow;

    public IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();

        PreloadSounds(
            new string[] { "Sound/Common/ClickSound" }
        );
    }

    void Update()
    {
        if (brand_ == PermissionLevel.Coven)
        {
            SpinButtonArrows();
        }
    }

    /// <summary>
    /// The currently selected brand.
    /// </summary>
    /// <value>The selected brand.</value>
    public PermissionLevel SelectedBrand
    {
        get
        {
            return brand_;
        }
    }

    /// <summary>
    /// The currently selected game type.
    /// </summary>
    /// <value>The selected game type.</value>
    public GameType SelectedGameType
    {
        get
        {
            return selectedGameType_;
        }
    }


    /// <summary>
    /// The current selected game mode.
    /// </summary>
    /// <value>The selected game mode.</value>
    public GameMode SelectedGameMode
    {
        get
        {
            return selectedGameMode_;
        }
    }

    /// <summary>
    /// Shows the popup and initializes it.
    /// </summary>
    /// <returns>The instance.</returns>
    public PartyGameModeSelectPopupController Show(GameMode gameMode)
    {
        transparentWhite = new Color(1f, 1f, 1f, 0.4f);
        transparentYellow = new Color(1f, 1f, 0f, 0.4f);

        brand_ = GlobalServiceLocator.UserService.CurrentBrand;
        selectedGameMode_ = gameMode;
        m_initialSelectedMode = gameMode;

        gameObject.SetActive(true);
        // Drops runtime onClick listeners on OK and Cancel that were left from an earlier show.
        RemoveListeners();

        // Ownership is read before InitializeUI because the Coven branch uses it through
        // ShouldShowMoreInfo.
        m_ownsCoven = GlobalServiceLocator.UserService.AccountFlags.OwnsCoven;
        InitializeUI();

        GameTypeList.OnSelectionChanged += OnGameTypeSelected;

        return this;
    }

    private void InitializeUI()
    {
        InitializeGameModesList();

        switch (brand_)
        {
            case PermissionLevel.Classic:
                LabelPageTitle.colorGradientPreset = ClassicFontGradient;
                LabelPopupTitle.colorGradientPreset = ClassicFontGradient;
                SwitchToClassicPanel.SetActive(false);
                Tinter.UpdateTintColors(brand_, gameObject);
                break;
            case PermissionLevel.Coven:
                LabelPageTitle.colorGradientPreset = CovenFontGradient;
                LabelPopupTitle.colorGradientPreset = CovenFontGradient;
                // The switch-to-Classic panel appears only for Coven users whom ShouldShowMoreInfo
                // flags.
                SwitchToClassicPanel.SetActive(ShouldShowMoreInfo());
                Tinter.UpdateTintColors(brand_, gameObject);
                break;
            default:
                // An unknown brand only logs a warning; the titles, panel and tint keep their
                // previous state.
                Debug.LogWarningFormat("Current PermissionLevel (Brand) is invalid: {0}", brand_);
                break;
        }
    }

    private void InitializeGameModesList()
    {
        // Clearing first lets this run again, as it does after switching to Classic, without
        // leaving duplicate rows.
        GameTypeList.Clear();

        GameRules gameRules = GlobalServiceLocator.GameRulesService.GetGameRules();

        foreach (GameType type in gameRules.GameTypes)
        {
            Debug.LogFormat("Adding game type {0} to list.", type.Name);
            // StandardData adds to the item's Data automatically
            GameTypeListItem item = (GameTypeListItem)GameTypeList.AddItem(type);
            item.Brand = brand_;
            item.OnGameModeSelected += OnGameModeSelected;

            // If several types contain the mode, selectedGameType_ ends on the last one. The
            // button highlighting below runs only for the first, because m_initialSelectedMode is
            // cleared there.
            if (item.Data.GameModes.Contains(selectedGameMode_))
            {
                selectedGameType_ = item.Data;
                // This will trigger OnGameTypeSelected
                GameTypeList.SelectItem(item.Index);

                // Redirect to proper game mode
                if (m_initialSelectedMode != null)
                {
                    // Buttons are matched by Id. The matching button turns yellow and becomes the
                    // selected mode, and every other button in this row turns white.
                    foreach (GameModeListItem gameMode in item.GetComponentsInChildren<GameModeListItem>())
                    {
                        if (gameMode.Data.Id == m_initialSelectedMode.Id)
                        {
                            if (gameMode.button != null)
                            {
                                // Set the color to selected
                                gameMode.button.Select();
                                gameMode.button.image.color = transparentYellow;
                                OnGameModeSelected(m_initialSelectedMode);
                            }
                        }
                        else
                        {
                            if (gameMode.button != null)
                            {
                                gameMode.button.image.color = transparentWhite;
                            }
                        }

                    }
                    m_initialSelectedMode = null;
                }
            }

        }
    }

    public void OnGameTypeSelected()
    {
        var selections = GameTypeList.GetSelectionData();

        // An empty selection keeps the previous selectedGameType_ for the title but still clears
        // the mode, so SetButtons turns OK off.
        if (selections.Count == 0)
        {
            // If we selected multiples and they got cleared out, just clear the game mode selectedData.
            selectedGameMode_ = null;

            LabelPageTitle.SetText(selectedGameType_.Name);
            SetButtons();
        }
        else
        {
            foreach (GameType gameType in selections)
            {
                selectedGameType_ = gameType;
                // Changing the type clears the mode, so OK stays disabled until a mode in the new
                // type is picked.
                selectedGameMode_ = null;
                LabelPageTitle.SetText(selectedGameType_.Name);
                SetButtons();
                // Just use the first value until we revise list
                break;
            }
        }
        
        // m_initialSelectedMode is non-null only while the list is being built, so this recoloring
        // applies only to selections made during InitializeGameModesList.
        if (m_initialSelectedMode != null)
        {
            SetGameModeButtonSelectionColors(m_initialSelectedMode);
        }
    }

    public void OnGameModeSelected(GameMode data)
    {
        // This is called when the game mode list is cleared out,
        // or when you pick the unlabled game mode
        if (data == null)
        {
            return;
        }

        selectedGameMode_ = data;

        SetGameModeButtonSelectionColors(data);

        // User entered valid game mode.
        LabelPageTitle.SetText(selectedGameMode_.Label);
        SetButtons();
    }

    private void SetGameModeButtonSelectionColors(GameMode data)
    {
        // Unclick everything else here.
        foreach (GameModeListItem gameModeItem in GameTypeList.GetComponentsInChildren<GameModeListItem>())
        {
            // Searches the whole type list, so picking a mode in one type turns buttons in every
            // other type white; null data turns them all white.
            if (data != null && gameModeItem.Data.Id == data.Id)
            {
                // The game mode is selected, update the button
                if (gameModeItem.button != null)
                {
                    gameModeItem.button.image.color = transparentYellow;
                }
            }
            else
            {
                if (gameModeItem.button != null)
                {
                    gameModeItem.button.image.color = transparentWhite;
                }
            }
        }
    }

    private void SetButtons()
    {
        // Ownership is reread on every call, so a change to the account flag is picked up at the
        // next selection.
        m_ownsCoven = GlobalServiceLocator.UserService.AccountFlags.OwnsCoven;
        bool isRankedQualified = false;
        if (IsRankedMode())
        {
            RankedInformation rankedInfo = GlobalServiceLocator.UserService.RankedInfoMap[selectedGameMode_.Id];
            if (rankedInfo != null)
            {
                // Games played is cast to uint for the qualification check. A null ranked entry
                // leaves the user unqualified.
                uint gamesPlayed = (uint)GlobalServiceLocator.UserService.Statistics.GamesPlayed;
                isRankedQualified = rankedInfo.IsRankedPlayQualified(gamesPlayed);
            }
        }
        // For example, Classic with a non-ranked mode enables OK. Coven, when the user does not
        // own Coven and the permanent switch flag is off, keeps OK disabled for any mode. A ranked
        // mode needs qualification under both brands. Cancel is always enabled.
        switch (brand_)
        {
            case PermissionLevel.Classic:
                {
                    bool isClassicValid = false;
                    if (IsRankedMode())
                    {
                        isClassicValid = isRankedQualified && selectedGameMode_ != null;
                    }
                    else
                    {
                        isClassicValid = selectedGameMode_ != null;
                    }
                    EnableButton(ButtonOK, ButtonOKText, isClassicValid);
                    EnableButton(ButtonCancel, ButtonCancelText, true);
                    Tinter.UpdateTintColors(brand_, gameObject);
                    break;
                }
            case PermissionLevel.Coven:
                {
                    bool shouldShow = ShouldShowMoreInfo();
                    bool isCovenValid = false;
                    if (IsRankedMode())
                    {
                        isCovenValid = isRankedQualified && !shouldShow && selectedGameMode_ != null;
                    }
                    else
                    {
                        isCovenValid = selectedGameMode_ != null && !shouldShow;
                    }
                    EnableButton(ButtonOK, ButtonOKText, isCovenValid);
                    EnableButton(ButtonCancel, ButtonCancelText, true);
                    Tinter.UpdateTintColors(brand_, gameObject);
                    break;
                }
            default:
                Debug.LogWarningFormat("Unknown brand {0} in SetButtons()", brand_);
                break;
        }
    }

    public void HandleButtonOkayClicked()
    {
        PlaySound("Sound/Common/ClickSound");
        DisableButtons();
        // Both buttons are disabled before OK is reported so it cannot be sent twice. Cancel
        // leaves the buttons as they are.
        OnButtonActivated(1);
    }

    public void HandleButtonCancelClicked()
    {
        PlaySound("Sound/Common/ClickSound");
        OnButtonActivated(2);
    }

    public void HandleButtonSwitchToClassicClicked()
    {
        // Switch to Classic queue when clicked
        PlaySound("Sound/Common/ClickSound");

        // Only the local brand changes and the mode is cleared. Since brand_ is no longer Coven,
        // Update stops spinning the arrows.
        brand_ = PermissionLevel.Classic;
        selectedGameMode_ = null;

        InitializeUI();
    }

    private void DisableButtons()
    {
        EnableButton(ButtonOK, ButtonOKText, false);
        EnableButton(ButtonCancel, ButtonCancelText, false);
    }

    private void EnableButton(Button button, TextMeshProUGUI text, bool enable)
    {
        button.interactable = enable;
        // Disabled buttons also get grey text.
        text.color = enable ? Color.white : Color.grey;
    }

    private bool ShouldShowMoreInfo()
    {
        // Returns true only for a Coven brand when the permanent brand-switch server flag is off
        // and the user does not own Coven.
        if (brand_ != PermissionLevel.Coven)
        {
            return false;
        }

        // If the server has A permanent brand switch flag enabled, don't show the switch button
        if (GlobalServiceLocator.UserService.ServerFlags.CheckFlag(UserFlags.ServerFlags.PermanentBrandSwitch))
        {
            return false;
        }
        
        if (m_ownsCoven)
        {
            return false;
        }
        
        return true;
    }

    private bool IsRankedMode()
    {
        // True only when a mode is selected, it has a Flags collection, and that collection
        // contains "RankedPlay".
        bool hasRankedMode = selectedGameMode_ != null;
        bool hasRanking = false;
        if (hasRankedMode && selectedGameMode_.Flags != null)
        {
            hasRanking = selectedGameMode_.Flags.Contains("RankedPlay");
        }
        return hasRanking;
    }

    private void SpinButtonArrows()
    {
        float zSpin = 0;

        float tWorking = Time.time;

        // Example: at Time.time 10, with the last cycle expired, the cycle end becomes 13. From 12
        // to 13 the image turns at 360 degrees per second, about one full turn, and then a new
        // cycle starts.
        if (tWorking > m_tCycle)
        {
            m_tCycle = tWorking + 3;
        }

        // When we get close, spin the icon
        if (m_tCycle - tWorking <= 1)
        {
            zSpin = -360 * Time.deltaTime;
            SpinningImageRect.Rotate(0, 0, zSpin);
        }

    }

    public PartyGameModeSelectPopupController AutoClose()
    {
        // Close is appended to the delegate, so both OK and Cancel destroy the popup after any
        // handlers added earlier have run.
        OnButtonActivated += (id) =>
        {
            Close();
        };

        return this;
    }

    private void RemoveListeners()
    {
        if (ButtonOK != null)
        {
            ButtonOK.onClick.RemoveAllListeners();
        }
        if (ButtonCancel != null)
        {
            ButtonCancel.onClick.RemoveAllListeners();
        }
    }

    public void Close()
    {
        RemoveListeners();
        Destroy(gameObject);
    }
}
