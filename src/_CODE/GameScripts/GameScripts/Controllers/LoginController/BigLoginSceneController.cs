/*
 * Drives the larger login scene. Once services are ready, it runs the shared login start-up and
 * auto-shows this variant's patch notes. Its buttons open patch notes or the story from fixed XML
 * paths. It also handles the Return key in the credential fields and the Escape key for popups and
 * the burger menu.
 */
using UnityEngine;
using System.Collections;

public class BigLoginSceneController : BaseLoginSceneController
{
	#region UI
	[Header("Burger")]
	public BigBurgerMenuController BurgerMenu;
	#endregion

	private const string PATCH_NOTES_XMLPATH = "XMLData/XMLAssetPopups/BigPatchNotes.xml";
	private const string LOGIN_STORY_XMLPATH = "XMLData/XMLAssetPopups/BigLoginStory.xml";

	#region UI Event Handlers
	public override IEnumerator Start()
	{
		yield return new WaitForServiceInitialization();

		// The base start-up runs as its own coroutine, so AutoshowPatchNotes is called as soon as
		// that coroutine first yields, not after it finishes.
		StartCoroutine(base.Start());

		AutoshowPatchNotes(PATCH_NOTES_XMLPATH);
	}
	public void HandleClickPatchNotes()
	{
		ReadPatchNotes(PATCH_NOTES_XMLPATH);
	}

	public void HandleClickReadStory()
	{
		ReadStory(LOGIN_STORY_XMLPATH);
	}

	public void HandleOnEndUserNameEdit(string text)
	{
		// The end-edit event also fires when focus leaves the field, so login happens only if
		// Return was pressed this frame. With a field still empty, focus moves to the password
		// instead.
		if (Input.GetKeyDown(KeyCode.Return))
		{
			if (Username.Length > 0 && Password.Length > 0)
				HandleClickLogin();
			else
			{
				PasswordField.ActivateInputField();
				PasswordField.Select();
			}
		}
	}

	public void HandleOnEndPasswordEdit(string text)
	{
		if (Input.GetKeyDown(KeyCode.Return))
		{
			HandleClickLogin();
		}
	}
	#endregion

	private void OnGUI()
	{
		Event e = Event.current;
		// Escape is ignored on mobile. Each press closes only one thing, in order: the patch-notes
		// popup, then the story popup, then toggling the burger menu.
		if (e.type == EventType.KeyDown && e.keyCode == KeyCode.Escape && !GlobalServiceLocator.ApplicationService.IsMobilePlatform)
		{
			if (m_patchNotesPopup != null)
			{
				Destroy(m_patchNotesPopup.gameObject);
				SetButtonsEnabled(true);
				return;
			}

			if (m_storyPopup != null)
			{
				Destroy(m_storyPopup.gameObject);
				SetButtonsEnabled(true);
				return;
			}

			BurgerMenu.RequestToggleBurgerMenu();
		}
	}
}
