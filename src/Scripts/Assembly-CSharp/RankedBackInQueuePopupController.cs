/*
 * Shows a popup telling the player they are back in the ranked queue, with one OK button and a
 * randomly chosen background image. Callers chain Show() and optionally AutoClose(). OK reports id
 * 1 through OnButtonActivated, and with AutoClose the same press also destroys the popup.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class RankedBackInQueuePopupController : UIController
{
    public Button button1;
    public TextMeshProUGUI button1Text;
    public ImageLooper BackgroundImageLooper;
    
	public Action<int> OnButtonActivated = (int a)=>{};

    public void Start() { }
	
    public RankedBackInQueuePopupController Show() { 
       
		PreloadSounds (new string[] {
            "Sound/Common/ClickSound",
            "Sound/Home/RankedQueueSound"
		});
		
		gameObject.SetActive(true);
		// Old click handlers are cleared before the new one is added, so showing the popup again
		// does not stack handlers.
		RemoveListeners();
		
		if (button1 != null)
		{
			button1.gameObject.SetActive(true);
			button1.onClick.AddListener(HandleButtonOkClicked);
		}

        InitializeBackgroundImage();

        PlaySound("Sound/Home/RankedQueueSound");

		return this;
	}

    /// <summary>
    /// Initialize and run the background animation.
    /// </summary>
    private void InitializeBackgroundImage()
    {
        // The global Unity random state is seeded with the current second, from 0 to 59. The
        // integer Range upper bound is exclusive, so the start image is 0, 1 or 2.
        UnityEngine.Random.InitState(DateTime.Now.Second);
        int start = UnityEngine.Random.Range(0, 3);
        BackgroundImageLooper.ShowSpecificImage(start);
    }

	private void HandleButtonOkClicked()
	{
        PlaySound("Sound/Common/ClickSound");
        OnButtonActivated(1);
	}
	
    /// <summary>
    /// Removes all listeners from the Button 'OK' (bottom one)
    /// </summary>
	private void RemoveListeners()
	{
		if (button1 != null)
		{
            button1.onClick.RemoveAllListeners();
		}
	}
	
	public RankedBackInQueuePopupController AutoClose()
	{
		// This adds a close handler alongside any existing subscribers, so they still receive the
		// id before the popup is destroyed.
		OnButtonActivated += (int id) => {
			this.Close();
		};
		return this;
	}

    /// <summary>
    /// Closes the GUI
    /// </summary>
	public void Close()
	{
		RemoveListeners();
		Destroy(this.gameObject);
	}
}
