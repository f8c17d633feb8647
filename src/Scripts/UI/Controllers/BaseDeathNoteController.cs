using System;
using UnityEngine.UI;

[Serializable]
public class BaseDeathNoteController : UIController
{
	public Button CloseButton;

	/// <summary>
	/// Animator on the DeathNote prefab. Off by default on the object, but turned
	/// on by specific derived classes.
	/// </summary>
	protected UnityEngine.Animator animator_;
	protected string text_;
	protected bool isChanged_;
	protected bool closeEnabled_;
	protected bool readOnly_;
	#region Properties
	public virtual string Text
	{
		get { return text_; }
		set { text_ = value; }
	}

	public virtual bool IsChanged
	{
		get { return isChanged_; }
		set { isChanged_ = value; }
	}

	public virtual bool CloseEnabled
	{
		get { return closeEnabled_; }
		set { closeEnabled_ = value; }
	}

	public virtual bool ReadOnly
	{
		get { return readOnly_; }
		set { readOnly_ = value; }
	}
	#endregion Properties

	/// <summary>
	/// Empty default, so Close can invoke it with no subscriber.
	/// </summary>
	public Action<bool> OnClosed = a => { };

	public void OnValueChanged(string value)
	{
		// Any edit marks the note changed, even one that restores the original text.
		IsChanged = true; 
	}

	/// <summary>
	/// Show the death note, turn on animator, play clip. Derived
	/// classes will override it.
	/// </summary>
	public virtual void Show()
	{
		// Reset on every Show, so only edits made after this Show count toward a save.
		IsChanged = false;

		bool isBigScene = !GlobalServiceLocator.ApplicationService.IsMobilePlatform;

		animator_ = GetComponent<UnityEngine.Animator>();
		if(animator_ != null)
		{
			animator_.SetBool("isBigScene", isBigScene);
		}

		if (animator_)
		{
			animator_.SetTrigger("Next");
		}
	}
	
	// Note: used to use OnMouseClickActions, but we want special deaht note hide animations
	public virtual void Close(bool saveDeathNote)
	{
		if (saveDeathNote)
		{
			if (isChanged_)
			{
				// Reports true only when a save is requested and the text was edited.
				OnClosed(true);
			}
			else
			{
				OnClosed(false);
			}
		}
		else
		{
			OnClosed(false);
		}

		float animTime = 0f;
		if (animator_)
		{
			animator_.SetTrigger("Next");
			// The length is read right after the trigger, before the animator updates, so it is
			// the length of the state playing now.
			animTime = animator_.GetCurrentAnimatorStateInfo(0).length;
		}
		// Destruction waits for animTime so the hide animation can play; with no animator it
		// happens at once.
		UnityEngine.Object.Destroy(gameObject, animTime);
	}

	public virtual void HandleClickClose()
	{
		PlaySound("Sound/Common/ClickSound");
		Close(true);
	}

	/// <summary>
	/// Can hook up click sound without hooking up close which might call
	/// script that might play sound twice.
	/// </summary>
	public void HandleClickPlayClickSound()
	{
		PlaySound("Sound/Common/ClickSound");
	}
}
