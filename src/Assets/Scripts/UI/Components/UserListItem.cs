/*
 * Shows one lobby user with a name, an icon and a host marker, and raises item activation when
 * clicked. It keeps the marker current by listening for host changes from Start until OnDestroy.
 */
#region
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
#endregion

public class UserListItem : ListItem<LobbyUser> {
    public TextMeshProUGUI UserName;
    public Image PlayerIcon;
    public GameObject HostMarker;
    /// <summary>
    /// Kept from OnDataSet so that host-change events, which carry only the new host, can be
    /// matched against this row.
    /// </summary>
    private string userName;

    private void Start() {
        GetComponent<Button>().onClick.AddListener(() => {
            PlaySound("Sound/Common/ClickSound");
            RaiseOnItemActivated();
        });
        GlobalServiceLocator.LobbyService.OnHostChanged += HandleOnHostChanged;
    }

    private void OnDestroy() {
        GlobalServiceLocator.LobbyService.OnHostChanged -= HandleOnHostChanged;
    }

    private void HandleOnHostChanged(LobbyUser user) {
        // The match ignores case and surrounding spaces, so " Sam" and "sam" match; every other
        // row hides its marker on the same event.
        bool userIsHost = user.IsHost && user.Username.Trim().ToLower() == userName.Trim().ToLower();
        HostMarker.SetActive(userIsHost);
        PlayerIcon.enabled = true;
    }

    protected override void OnDataSet(LobbyUser user) {
        userName = user.Username;

        UserName.SetText(user.Username);

        var lobbyIconInformation = GlobalServiceLocator.CustomizationService.GetLobbyIconData(user.LobbyIconId);
        if (lobbyIconInformation != null) {
            if (!string.IsNullOrEmpty(lobbyIconInformation.PreviewFile)) {
                // The sprite arrives through the returned promise, so the icon may update after
                // OnDataSet has already returned.
                CreateSprite(lobbyIconInformation.PreviewFile).Then(sprite => {
                    PlayerIcon.sprite = sprite;
                    PlayerIcon.enabled = true;
                    PlayerIcon.preserveAspect = true;
                });
            }
        } else {
            Debug.LogWarningFormat("Unable to retrieve Lobby Icon ID: {0} for user: {1}.", user.LobbyIconId,
                user.Username);
        }

        HostMarker.SetActive(user.IsHost);
    }
}
