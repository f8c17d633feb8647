/*
 * A list row for one game type. When the row is selected, it creates a child row for each game
 * mode that matches its brand and is active for the user, and it forwards activation of any child
 * row through OnGameModeSelected. When the row is deselected, it destroys those child rows and
 * resets the name colour. The owning page sets Brand before the row is selected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GameTypeListItem : ListItem<GameType>
{
    PermissionLevel brand_;
    public PermissionLevel Brand
    {
        get { return brand_;  }
        set { brand_ = value;  }
    }

    /// <summary>
    /// Both actions start as no-op lambdas, so they can be invoked even when nothing has
    /// subscribed.
    /// </summary>
    public Action<GameType> OnGameTypeSelected = (GameType a) => { };
    public Action<GameMode> OnGameModeSelected = (GameMode a)  => { };

    public GameObject GameModeContainer;
    public GameModeListItem GameModeListItemPrefab;
    public TextMeshProUGUI GameTypeNameLabel;
    public Button button;
    public TintController Tinter;

    void Start() {
        if (button != null) {
            // A click plays the click sound and raises the base item-activated event, which the
            // owning list handles.
            button.onClick.AddListener(() => {
                PlaySound("Sound/Common/ClickSound");
                this.RaiseOnItemActivated();
            });
        }
    }

    protected override void OnSelectedStateChanged()
    {
        if (Selected)
        { 
            ShowChildren();
        }
        else
        { 
            HideChildren();
        }

        SetSelectedButtonTextColor();
    }

    private void SetSelectedButtonTextColor() {
        if (Selected) {
            if (GameTypeNameLabel != null) {
                // A selected row shows its name in the brand colour from the tinter. A deselected
                // row shows it in white. Nothing happens if the label is missing.
                GameTypeNameLabel.color = Tinter.GetBrandTextColor(brand_, false);
            }
        } else {
            if (GameTypeNameLabel != null) {
                GameTypeNameLabel.color = Color.white;
            }
        }
    }

    protected override void OnDataSet(GameType data)
    { 
        GameTypeNameLabel.SetText(data.Name);
    }

    private void ShowChildren()
    {
        foreach(GameMode gameMode in this.Data.GameModes)
        {
            // A mode is listed only if its permission level equals this row's brand and its Id is
            // among the user's active game modes.
            if (gameMode.PermissionLevel == brand_ && 
                GlobalServiceLocator.UserService.ActiveGameModes.Contains(gameMode.Id)) {
                
                // If we're in a party and ranked, don't allow selection. 
                if (GlobalServiceLocator.FriendService.InParty && 
                    gameMode.LobbyType == LobbyType.Ranked) {
                    // While the user is in a party, ranked-lobby modes are left out, so they
                    // cannot be picked.
                    continue;
                }

                GameModeListItem listItem = Instantiate(GameModeListItemPrefab);
                listItem.SetData(gameMode);
                listItem.GetComponent<RectTransform>().SetParent(GameModeContainer.transform, false);
                // Each lambda captures its own gameMode, because foreach variables are
                // per-iteration, so each child row reports the mode it was built from.
                listItem.OnItemActivated += (ListItem<GameMode> mode) => {
                    OnGameModeSelected(gameMode);
                };
            }
        }
    }

    /// <summary>
    /// destroys the game objects for all of the mode list items we created
    /// as a child of the Game Type item.
    /// </summary>
    private void HideChildren()
    {
        foreach (RectTransform childTransform in GameModeContainer.transform)
        {
            // Destroy takes effect at the end of the frame, so the transform can still be
            // enumerated while its children are queued for removal.
            Destroy(childTransform.gameObject);
        }
    }
} /* End Of Class - GameTypeListItem */
