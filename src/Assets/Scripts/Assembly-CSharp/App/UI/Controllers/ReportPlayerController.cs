/*
 * Report-player dialog. Awake sizes the panel for the platform, and Start, once services are
 * ready, fills the reason dropdown with seven localized reasons and wires the buttons.
 * SetPlayerName sets the shown name and the position that Submit passes to OnSubmitted, and
 * listeners then read GetReason and GetDetails. Close raises OnCancelled.
 */
using Server;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[System.Serializable]
public class ReportSubmitUnityEvent : UnityEvent<int> {}

public class ReportPlayerController : UIController 
{
	public TMP_Dropdown ReasonDropdown;
    public TMP_InputField DetailsInput;
    public Button SubmitButton;
    public Button CloseButton;
    public RectTransform DialogPanel;
	public TextMeshProUGUI PlayerName;

	public ReportSubmitUnityEvent OnSubmitted = null;
	public UnityEvent OnCancelled = null;

    private readonly Dictionary<int, int> reasonMap_ = new Dictionary<int, int>();

	private int position_;
    private int reason_;
    private string playerName_;
    
    private void Awake()
    {
        // Full size on mobile, half size elsewhere.
        float scale = GlobalServiceLocator.ApplicationService.IsMobilePlatform ? 1f : 0.5f;
        DialogPanel.localScale = new Vector3(scale, scale, scale);
    }

    private IEnumerator Start()
	{
		yield return new WaitForServiceInitialization();
		
		{
		var options = new List<string>();
		options.Add(l10n("GUI_REPORT_REASON0"));
		options.Add(l10n("GUI_REPORT_REASON1"));
		options.Add(l10n("GUI_REPORT_REASON2"));
		options.Add(l10n("GUI_REPORT_REASON3"));
		options.Add(l10n("GUI_REPORT_REASON4"));
		options.Add(l10n("GUI_REPORT_REASON5"));
		options.Add(l10n("GUI_REPORT_REASON8"));
		// Maps the dropdown index to a reason code; codes 6 and 7 are not offered, so the seventh
		// entry, index 6, sends code 8.
		reasonMap_.Clear();
		reasonMap_.Add(0, 0);
		reasonMap_.Add(1, 1);
		reasonMap_.Add(2, 2);
		reasonMap_.Add(3, 3);
		reasonMap_.Add(4, 4);
		reasonMap_.Add(5, 5);
		reasonMap_.Add(6, 8);
		ReasonDropdown.ClearOptions();
		ReasonDropdown.AddOptions(options);
		// Set before the listener below is added, so reason_ keeps its default 0, which matches
		// the code for index 0.
		ReasonDropdown.value = 0;	
		}

		this.SubmitButton.onClick.AddListener(() =>
		{
			PlaySound("Sound/Common/ClickSound");
			this.OnSubmitted.Invoke(position_);
		});

		this.CloseButton.onClick.AddListener(() =>
		{
			PlaySound("Sound/Common/ClickSound");
			this.OnCancelled.Invoke();
		});

		this.ReasonDropdown.onValueChanged.AddListener(
			delegate (int value)
			{
				int r = this.reasonMap_[value];
				this.reason_ = r;
			});

        // On desktop the details field takes focus at once.
        if (!GlobalServiceLocator.ApplicationService.IsMobilePlatform)
        {
            this.DetailsInput.ActivateInputField();
        }
	}

	public void SetPlayerName(string name, int position)
    {
		this.playerName_ = name;
		this.position_ = position;
		this.PlayerName.SetText(this.playerName_);
    }

    public string GetPlayerName()
	{
		return this.playerName_;
	}

	public int GetReason()
	{
		return this.reason_;
	}

	public string GetDetails()
	{
		return this.DetailsInput.text;
	}
}
