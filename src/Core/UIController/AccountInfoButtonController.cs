using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Controller for account information button, which shows icon and levle
/// </summary>
public class AccountInfoButtonController : UIController
{
    /// <summary>
    /// Icon Image button
    /// </summary>
    public Image ItemImage;

    private string fileName = string.Empty;

    private IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();
        SetButtonImage();
    }

    private void Update()
    {
    }

	private void OnEnable()
	{
		// Before services are ready, Start sets the image instead once initialization completes.
		if (GlobalServiceLocator.IsReady)
		{
			SetButtonImage();
		}
	}

    private void SetButtonImage()
    {
        // grab current lobby icon from customization service to display in lobby
        int lobbyIconId = GlobalServiceLocator.UserService.Selections.lobbyIcon;
        CustomizationLobbyIconData rowData = GlobalServiceLocator.CustomizationService.GetLobbyIconData(lobbyIconId);

        if (rowData != null)
        {
            fileName = rowData.TileFile;
            ItemImage.type = Image.Type.Simple;
            ItemImage.preserveAspect = false;

            CreateSprite(fileName).Then(sprite => {
                // The sprite arrives later, and the image may be gone by then. A null sprite keeps
                // the current one.
                if(this.ItemImage!=null && sprite!=null)
                    this.ItemImage.sprite = sprite;
            });
        }
    }
}
