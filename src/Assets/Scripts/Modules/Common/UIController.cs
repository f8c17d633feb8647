using RSG;
using System;
using UnityEngine;

public class UIController : MonoBehaviour
{
	private AudioController audioController_;

	/// <summary>
	/// Gets a texture.
	/// </summary>
	/// <returns>The texture.</returns>
	/// <param name="filename">Filename.</param>
	public Promise<Texture2D> GetTexture2D(string filename)
	{
		return GlobalServiceLocator.AssetService.GetTexture2D(filename, this);
	}

	/// <summary>
	/// Gets byte array from a file.
	/// </summary>
	/// <returns>The bytes.</returns>
	/// <param name="filename">Filename.</param>
	public Promise<byte[]> GetBytes(string filename)
	{
		return GlobalServiceLocator.AssetService.GetBytes(filename, this);
	}

	/// <summary>
	/// Gets a string from a text file.
	/// </summary>
	/// <returns>The text.</returns>
	/// <param name="filename">Filename.</param>
	public Promise<string> GetText(string filename)
	{
		// Failures are logged here. The promise handed back is the one the asset service returned.
		Promise<string> ret = GlobalServiceLocator.AssetService.GetText(filename, this);
		ret.Catch(e => {
			Debug.LogException(e);
			ret.Reject(e);
			return;
		});
		return ret;
	}

	/// <summary>
	/// Gets an audio clip.
	/// </summary>
	/// <returns>The audio clip.</returns>
	/// <param name="filename">Filename.</param>
	public Promise<AudioClip> GetAudioClip(string filename)
	{
		return GlobalServiceLocator.AssetService.GetAudioClip(filename, this);
	}

	/// <summary>
	/// Downloads the lwf data.
	/// </summary>
	/// <returns>The lwf data.</returns>
	/// <param name="lwfname">Lwfname.</param>
	public Promise<LWFData> GetLWFData(string lwfname)
	{
		return GlobalServiceLocator.AssetService.GetLWFData(lwfname, this);
	}

	/// <summary>
	/// Creates A prefab (or anything inherited from MonoBehaviour)
	/// and attaches to the given RectTransform
	/// </summary>
	/// <returns>Returns the instantiated prefab</returns>
	/// <param name="prefab">The prefab to instantiate</param>
	/// <param name="parent">The parent RectTransform</param>
	/// <typeparam name="TPrefab">The prefab type</typeparam>
	public TPrefab CreatePrefab<TPrefab>(TPrefab prefab, RectTransform parent) where TPrefab : MonoBehaviour
	{
		var instance = Instantiate(prefab);
		instance.GetComponent<RectTransform>().SetParent(parent, false);
		return instance;
	}

	/// <summary>
	/// Creates a game object that loads an LWF animation rendered
	/// on a Canvas and attaches it to the given RectTransform.
	/// </summary>
	/// <returns>The created game object with an LWFLoader component</returns>
	/// <param name="lwfname">Name of the LWF animation</param>
	/// <param name="parent">The parent RectTransform</param>
	public GameObject CreateCanvasSalemLWF(string lwfname, RectTransform parent, bool useStencilShader = false, bool isRaycastTarget = true)
	{
		var obj = new GameObject(lwfname);
		obj.AddComponent<RectTransform>().SetParent(parent, false);

		var lwfLoader = obj.AddComponent<LWFLoader>();
		lwfLoader.Load(lwfname, LWFObject.RendererType.Canvas, useStencilShader, isRaycastTarget, true );

		return obj;
	}

	/// <summary>
	/// Creates a Canvas Image.
	/// </summary>
	/// <returns>The created game object with an Image component</returns>
	/// <param name="imageName">Filename of the image</param>
	/// <param name="parent">Parent game object</param>
	public GameObject CreateCanvasImage(string imageName, RectTransform parent)
	{
		var obj = new GameObject(imageName);
		var rt = obj.AddComponent<RectTransform>();
		rt.SetParent(parent, false);

		ImageLoader loader = obj.AddComponent<ImageLoader>();
		loader.Load(imageName);

        return obj;
	}

	/// <summary>
	/// Creates a sprite.
	/// </summary>
	/// <returns>The created Sprite.</returns>
	/// <param name="filename">Filename.</param>
	public Promise<Sprite> CreateSprite(string filename)
	{
		// Pivot is normalised, so (0.5, 0.5) is the centre of the sprite.
		return CreateSprite(filename, new Vector2(0.5f, 0.5f));
	}

	/// <summary>
	/// The sprite covers the whole texture. A null texture resolves the promise with null instead
	/// of rejecting it, so callers must check for null.
	/// </summary>
	public Promise<Sprite> CreateSprite(string filename, Vector2 pivot)
	{
		Promise<Sprite> promise = new Promise<Sprite>();
		GetTexture2D(filename).Then(texture => {
			if (texture != null) {
				Sprite sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), pivot);
				sprite.name = filename;
				promise.Resolve(sprite);
			} else {
				promise.Resolve(null);
			}
		}).Catch(ex => {
			Debug.LogException(ex);
			promise.Reject(ex);
		});
		return promise;
	}
	
	/// <summary>
	/// The first successful lookup is cached, and later calls skip the scene search. While nothing
	/// is found, every access searches again.
	/// </summary>
	protected AudioController AudioController
	{
		get
		{
			if (audioController_ == null)
			{
				// Destroy duplicate scene AudioControllers.
				var a = GameObject.FindGameObjectsWithTag("Audio");
				// Only the second tagged object is destroyed, and Destroy takes effect at the end
				// of the frame. The tag lookup below can therefore still return either object
				// during this call.
				if (a.Length > 1)
				{
					Debug.Log("Destroying local AudioController in favor of global AudioController.");
					Destroy(a[1]);
				}

				// Retreive AudioController via Tag
				var audio = GameObject.FindGameObjectWithTag("Audio");

				if (audio == null)
				{
					return null;
				}
				else
				{
					// If the tagged object carries no AudioController, a scene-wide search is used
					// instead. A result is cached only when exactly one controller exists. With
					// none or several, null is returned.
					if (audio.GetComponent<AudioController>() == null)
					{
						var localAudioController = FindObjectsOfType(typeof(AudioController)) as AudioController[];
						if (localAudioController.Length == 0)
						{
							Debug.LogWarning("Attempting to play audio with no AudioController. Did you forget to add it to the context?");
						}
						else if (localAudioController.Length == 1)
						{
							audioController_ = localAudioController[0];
							Debug.LogWarning("AudioController should be added to context.");
						}
						else if (localAudioController.Length > 1)
						{
							Debug.LogError("More than one AudioController found in scene!");
						}
					}
					else
					{
						audioController_ = audio.GetComponent<AudioController>();
					}
				}
			}


			if (audioController_ == null)
			{
                Debug.Log("Returning null audioController_");
            }
            return audioController_;
		}
    }

    /// <summary>
    /// The controller is re-checked for each sound. A missing controller logs once per sound and
    /// does not throw.
    /// </summary>
    public void PreloadSounds(string[] sounds)
    {
        foreach (string sound in sounds)
        {
            if (AudioController != null)
            {
                AudioController.CacheSound(sound);
            }
            else
            {
                Debug.LogFormat("Unable to preload sound: {0}. AudioController is null.", sound);
            }
        }
    }

    public void StopEffects()
    {
        if (AudioController != null)
        {
            AudioController.StopEffects();
        }
    }

    public void PlaySound(string sound)
    {
        // A null or empty name is only logged and never reaches the controller.
        if (!String.IsNullOrEmpty(sound))
        {
            if (AudioController != null)
            {
                AudioController.PlaySoundEffect(sound);
            }
            else
            {
                Debug.LogFormat("AudioController is null. Unable to play sound: {0}.", sound);
            }
        }
        else
        {
            Debug.Log("Unable to play sound due to sound string empty or null.");
        }
    }

    public void StopMusic(string sound = null)
    {
        if (AudioController != null)
        {
            AudioController.StopMusic(sound);
        }
    }

    public void PlayMusic(string sound, bool loop = true, AudioController.AudioChannel channel = global::AudioController.AudioChannel.Music)
    {
        if (AudioController != null)
        {
            AudioController.PlayMusic(sound, loop, channel);
        }
    }

    public bool IsMusicPlaying(string sound)
    {
    	// Reports false when there is no AudioController.
    	return AudioController != null && AudioController.IsMusicPlaying(sound);
    }

    /// <summary>
    /// Show the specified title and message using the specified 
    /// icon and preset. Setup in a data structure to pass
    /// around easily.
    /// </summary>
    public DialogController ShowDialog (DialogDetails details)
    {
        DialogController newDialog = null;
        DialogProvider showDialog = GetComponent<DialogProvider>();

        if (showDialog != null)
        {
            DialogController prefab = showDialog.Prefab;
            if (prefab != null) 
            {
                newDialog = Instantiate(prefab.gameObject).GetComponent<DialogController>();
                newDialog.Show(details);
            }
        } 
        else
        {
            Debug.LogWarning("UIControllers that call ShowDialog() must add a DialogProvider component to the game object.");           
        }

        return newDialog;
    }

    /// <summary>
    /// Show the dialog specifying the sprite, defaulting to a
    /// pre-configured dialog (given a title, message, and icon).
    /// </summary>
    public DialogController ShowDialog (string title, string message, Sprite icon, DialogDetails.Preset preset = DialogDetails.Preset.OK)
    {
        // Title and message are written onto the value taken from Presets for this preset.
        DialogDetails details = DialogDetails.Presets[preset];
        details.title = title;
        details.message = message;

        // A null icon leaves the preset's own icon in place.
        if (icon != null)
        {
            details.iconImage = icon;
        }

        return ShowDialog(details);
    }

    /// <summary>
    /// Show the dialog specifying the icon, defaulting to a
    /// pre-configured dialog (given a title, and message)
    /// </summary>
    public DialogController ShowDialog (string title, string message, DialogDetails.IconType icon, DialogDetails.Preset preset = DialogDetails.Preset.OK)
    {
        DialogDetails details = DialogDetails.Presets[preset];
        details.title = title;
        details.message = message;
        details.iconType = icon;

        return ShowDialog(details);
    }

    /// <summary>
    /// Show the dialog specifying the icon, defaulting to a
    /// pre-configured dialog (given a message)
    /// </summary>
    public DialogController ShowDialog (string message, DialogDetails.IconType icon, DialogDetails.Preset preset = DialogDetails.Preset.OK)
    {
        // An empty title is passed, with the preset supplying everything else.
        return ShowDialog("", message, icon, preset);
    }

    /// <summary>
    /// Show a dialog and specify the title and message, defaulting
    /// to a pre-configured dialog.
    /// </summary>
    public DialogController ShowDialog (string title, string message, DialogDetails.Preset preset = DialogDetails.Preset.OK)
    {
        return ShowDialog(title, message, (Sprite)null, preset);
    }

    /// <summary>
    /// Show a dialog and specify the message, defaulting to a 
    /// pre-configured dialog.
    /// </summary>
    public DialogController ShowDialog (string message, DialogDetails.Preset preset = DialogDetails.Preset.OK)
    {
        return ShowDialog("", message, (Sprite)null, preset);
    }


	/// <summary>
	/// Gets a localized string from the key.
	/// </summary>
	/// <returns>The localized string.</returns>
	/// <param name="key">Key.</param>
	public string l10n(string key) 
	{
		// Without a localization service the key itself is returned, so untranslated text shows up
		// as its key.
		if (GlobalServiceLocator.LocalizationService != null)
			return GlobalServiceLocator.LocalizationService.GetLocalizedString(key);
		else return key;
	}
	
	/// <summary>
	/// Gets a localized string from the key, formatted with one parameter.
	/// </summary>
	/// <returns>The localized string.</returns>
	/// <param name="key">Key.</param>
	/// <param name="formatArg1">Format arg1.</param>
	public string l10n(string key, object formatArg1)
	{
		// The localized text is used as a format string. Its {0}-style placeholders must match the
		// argument count, or string.Format throws.
		return string.Format (l10n (key), formatArg1);
	}
	
	/// <summary>
	/// Gets a localized string from the key, formatted with two parameters.
	/// </summary>
	/// <returns>The localized string.</returns>
	/// <param name="key">Key.</param>
	/// <param name="formatArg1">Format arg1.</param>
	/// <param name="formatArg2">Format arg2.</param>
	public string l10n(string key, object formatArg1, object formatArg2)
	{
		return string.Format (l10n (key), formatArg1, formatArg2);
	}
	
	/// <summary>
	/// Gets a localized item name from the key, given its product type
	/// and item id.
	/// </summary>
	/// <returns>The localized item name.</returns>
	/// <param name="productType">Product type.</param>
	/// <param name="itemId">Item identifier.</param>
	public string l10nItem(string productType, int itemId) 
	{
		// The key is built as ITEM_<productType>_<itemId>. For example, "Hat" and 12 give
		// ITEM_Hat_12. Without the service, the placeholder "[Item]" is returned.
		if (GlobalServiceLocator.LocalizationService != null)
			return GlobalServiceLocator.LocalizationService.GetLocalizedString(string.Format("ITEM_{0}_{1}", productType, itemId));
		else return "[Item]";
	}

    /// <summary>
    /// Empty String is the default value for localization styles, when we don't want to 
    /// set the style (which is default behaviour) and use what we have in our localizations per locale.
    /// </summary>
    public string l10nStyle(string id, string defaultStyle = "")
    {
        return GlobalServiceLocator.LocalizationService.GetLocalizedStyle(id, defaultStyle);
    }
}
