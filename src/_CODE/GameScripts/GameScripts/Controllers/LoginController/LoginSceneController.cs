/*
 * Standard login scene controller. After services initialize, it starts the shared login coroutine
 * and auto-shows patch notes. Its buttons open patch notes or the login story from this variant's
 * own XML paths.
 */
using UnityEngine;
using System.Collections;

public class LoginSceneController : BaseLoginSceneController
{
    private const string PATCH_NOTES_XMLPATH = "XMLData/XMLAssetPopups/PatchNotes.xml";
    private const string LOGIN_STORY_XMLPATH = "XMLData/XMLAssetPopups/LoginStory.xml";

	public override IEnumerator Start()
	{
		yield return new WaitForServiceInitialization();

		StartCoroutine(base.Start());

        AutoshowPatchNotes(PATCH_NOTES_XMLPATH);
    }

    #region UI Event Handlers
    public void HandleClickPatchNotes()
    {
        ReadPatchNotes(PATCH_NOTES_XMLPATH);
    }

    public void HandleClickReadStory()
    {
        ReadStory(LOGIN_STORY_XMLPATH);
    }
    #endregion
}
