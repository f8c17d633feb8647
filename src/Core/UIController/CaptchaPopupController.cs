using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

/// <summary>
/// Shows a popup dialog letting the user enter the answer to a captcha question
/// received from the server.
/// </summary>
public class CaptchaPopupController : UIController
{
    /// <summary>
    /// What type of line of descriptive text is shown above the question.
    /// </summary>
    enum BlurbType
    {
        /// <summary>
        /// Shown on first display. TryAgain and LastTry use the failure styling.
        /// </summary>
        Standard,
        TryAgain,
        LastTry
    }

    // UI
    [Header("UI")]
    /// <summary>Reference to the action button (submit).</summary>
    public Button actionButton;
    /// <summary>Blurb with the instructions/tips description.</summary>
    public TextMeshProUGUI blurbLabel;
    /// <summary>The actual captcha question presented to the user.</summary>
    public TextMeshProUGUI questionLabel;
    /// <summary>Field for entering the captcha answer from the user.</summary>
    public TMP_InputField answerInputField;
    /// <summary>Game object to show when an answer is incorrect.</summary>
    public GameObject failureImage;

    /// <summary>User's submitted answer.</summary>
    string answer_ = string.Empty;
    /// <summary>Cached reference to the max # of captcha attempts before punishment (lockout).</summary>
    int captchaMaxTries_;

    public IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();
        // cache this for later
        captchaMaxTries_ = GlobalServiceLocator.UserService.CaptchaMaxTries;
        // attach to events
        GlobalServiceLocator.UserService.OnCaptchaResult += HandleOnCaptchaResult;
    }

	void OnEnable()
	{
		bool serviceReady = GlobalServiceLocator.IsReady;
	}

	void OnDisable()
	{
		// Stops any coroutines started on this object when the popup is hidden.
		StopAllCoroutines();
	}

	private void OnDestroy()
	{
		// clean up event handlers
		GlobalServiceLocator.UserService.OnCaptchaResult -= HandleOnCaptchaResult;
	}

	// Update is called once per frame
	void Update()
	{

    }

    // PUBLIC
    /// <summary>
    /// Shows the popup made, including the specified captcha question and blurb.
    /// </summary>
    /// <param name="question">Question string from the server.</param>
    /// <param name="repop">Whether or not the window is being re-shown.</param>
    public void ShowPopup(string question, bool repop = false)
    {
        questionLabel.SetText(question);
        answerInputField.text = string.Empty;
        SetButtonEnabledState(actionButton, (answer_.Length > 0));
        
        if (repop)
        {
            PlaySound("Sound/Common/Error");
            SetBlurb(BlurbType.TryAgain);
        }
        else
        {
            SetBlurb(BlurbType.Standard);
        }

        gameObject.SetActive(true);
    }

    // UI CALLBACKS
    /// <summary>
    /// Callback event from Unity as the field content is updated.
    /// </summary>
    /// <param name="value">New value of the input field.</param>
    public void OnValueChanged(string value)
    {
        // enable button if not blank
        answer_ = answerInputField.text.Trim();
        // Whitespace-only input counts as blank and keeps the button disabled.
        SetButtonEnabledState(actionButton, (answer_.Length > 0));
    }

    /// <summary>
    /// Handler for when the submit button is clicked by the user. Submits the user's captcha answer to the server for verification.
    /// </summary>
    public void OnSubmitClick()
    {
        // answer_ is already trimmed in OnValueChanged.
        if (answer_.Trim().Length > 0)
        {
            PlaySound("Sound/Common/ClickSound");
            // Disabled until the server replies. After a failure the field is cleared, and the
            // button turns on again only once the user types a non-blank answer.
            SetButtonEnabledState(actionButton, false);
            GlobalServiceLocator.UserService.AnswerCaptcha(answer_);
        }
        else
        {
            PlaySound("Sound/Common/Error");
        }
    }

    // CAPTCHA PROCESSING CALLBACKS
    /// <summary>
    /// Handler for when the server replies to the submitted captcha question. May be a pass or failure.
    /// </summary>
    private void HandleOnCaptchaResult(bool status, int failureCount)
    {
        Debug.LogFormat("Captcha status: {0}", status);
        // if failed, clear the answer and update the blurb; otherwise close
        if (!status)
        {
            PlaySound("Sound/Common/Error");
            answerInputField.text = string.Empty;
            // failureCount is the failures so far; with 3 max tries, the second failure shows the
            // last-try warning. Any other count shows TryAgain.
            if (failureCount == (captchaMaxTries_ - 1))
            {
                SetBlurb(BlurbType.LastTry);
            }
            else
            {
                SetBlurb(BlurbType.TryAgain);
            }

        }
        else {
            // Success destroys the popup, and OnDestroy then detaches the result handler.
            Close();
        }
    }

    // UI HELPERS
    /// <summary>
    /// Helper function to set the question (blurb) string. See BlurbType enum.
    /// </summary>
    /// <param name="messageType">What type of message to show.</param>
    private void SetBlurb(BlurbType messageType)
    {
        string str = string.Empty;
        // True for failure blurbs, which show the failure image and use the red color.
        bool flag = false;

        switch (messageType)
        {
            case BlurbType.TryAgain:
                flag = true;
                str = l10n("GUI_CAPTCHA_FAILED_1");
                break;
            case BlurbType.LastTry:
                flag = true;
                str = l10n("GUI_CAPTCHA_FAILED_2");
                break;
            default:
                str = l10n("GUI_CAPTCHA_SUMMARY");
                break;
        }
        
        failureImage.SetActive(flag);
        blurbLabel.SetText(str);
        
        if (flag)
        {
            blurbLabel.color = "#DD0000FF".ParseColor();
        }
        else
        {
            blurbLabel.color = "#FDBF2DFF".ParseColor();
        }
    }

    /// <summary>
    /// Helper function to set button state.
    /// </summary>
    /// <param name="button">Button being modified.</param>
    /// <param name="enable">Whether to enable the button or not.</param>
    private void SetButtonEnabledState(Button button, bool enable)
    {
        button.interactable = enable;
        // Buttons with no text child only toggle interactable.
        TextMeshProUGUI text = button.GetComponentInChildren<TextMeshProUGUI>();
        if (text != null)
            text.color = enable ? Color.white : Color.gray;
    }

    /// <summary>
    /// Closes the popup.
    /// </summary>
    private void Close()
    {
        // Destroys rather than hides, so this instance cannot be shown again.
        GameObject.Destroy(this.gameObject);
    }
}
