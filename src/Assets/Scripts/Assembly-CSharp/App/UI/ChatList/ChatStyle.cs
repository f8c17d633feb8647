/*
 * Defines a chat text style as a ScriptableObject asset: font, base material, bold and italic
 * flags for sender and message, colours, size, separator, and TextMeshPro outline and underlay
 * settings. ActiveMaterial builds a private copy of Material the first time it is read. It writes
 * the dilate, outline and underlay values into that copy through TextMeshPro shader properties and
 * keywords, and returns the same copy on every later read.
 */
using TMPro;
using UnityEngine;

[System.Serializable, CreateAssetMenu]
public class ChatStyle : ScriptableObject
{
	public TMP_FontAsset    Font      = null;
	public Material         Material  = null;

	public bool				SenderBold            = false;
	public bool				SenderItalics         = false;
	public bool				Bold                  = false;
	public bool				Italics               = false;

	[Range(-1f, 1f)]
	public float Dialate              = 0f; // Allows overriding of TMP material settings.

	public Color            BackgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
	public string			Separator       = ": ";

	[Header("Font Face")]
	public int				  FontSize       = 26;
	public Color              SenderColor    = Color.white;
	public Color			  ForegroundColor = Color.white;

	[Header("Outline")]
	public bool             OutlineEnabled = false;

	public Color            OutlineColor   = Color.black;

	[Range(0f, 1f)]
	public float            OutlineWidth = 0f;
	[Range(0f, 1f)]
	public float            OutlineSoftness = 0f;

	[Header("Underlay")]
	public bool             UnderlayEnabled = false;
	public FontUnderlayType UnderlayType    = FontUnderlayType.None;
	public Color            UnderlayColor   = new Color(0.0f, 0.0f, 0.0f, 0.5f);
	[Range(-1f, 1f)]
	public float            UnderlayOffsetX = 0f;
	[Range(-1f, 1f)]
	public float            UnderlayOffsetY = 0f;
	[Range(-1f, 1f)]
	public float            UnderlayDialate = 0f;
	[Range(0f, 1f)]
	public float            UnderlaySoftness = 0f;

	public enum FontUnderlayType
	{
		None = 0,
		Normal = 1,
		Inner = 2
	}

	/// <summary>
	/// Cached copy built by ActiveMaterial; since it is built once, later changes to the style's
	/// fields do not reach it.
	/// </summary>
	private Material activeMaterial_ = null;

	public Material ActiveMaterial
	{
		get
		{
			if (this.activeMaterial_ == null)
			{
				this.activeMaterial_ = new Material(this.Material);
				this.activeMaterial_.SetFloat("_FaceDilate", this.Dialate);	 // hack to allow overriding TMP material setting.
				// Outline keyword and values are written only when OutlineEnabled is set;
				// otherwise the copy keeps the base material's outline.
				if (this.OutlineEnabled)
				{
					this.activeMaterial_.EnableKeyword("OUTLINE_ON");
					this.activeMaterial_.SetColor("_OutlineColor", this.OutlineColor);
					this.activeMaterial_.SetFloat("_OutlineWidth", this.OutlineWidth);
					this.activeMaterial_.SetFloat("_OutlineSoftness", this.OutlineSoftness);
				}
				// Underlay is chosen by UnderlayType alone: Normal enables UNDERLAY_ON, Inner
				// enables UNDERLAY_INNER, and None skips the underlay colour, offsets, dilate and
				// softness.
				if (this.UnderlayType != FontUnderlayType.None)
				{
					if (this.UnderlayType == FontUnderlayType.Normal)
						this.activeMaterial_.EnableKeyword("UNDERLAY_ON");
					else if (this.UnderlayType == FontUnderlayType.Inner)
						this.activeMaterial_.EnableKeyword("UNDERLAY_INNER");

					this.activeMaterial_.SetColor("_UnderlayColor", this.UnderlayColor);
					this.activeMaterial_.SetFloat("_UnderlayOffsetX", this.UnderlayOffsetX);
					this.activeMaterial_.SetFloat("_UnderlayOffsetY", this.UnderlayOffsetY);
					this.activeMaterial_.SetFloat("_UnderlayDilate", this.UnderlayDialate);
					this.activeMaterial_.SetFloat("_UnderlaySoftness", this.UnderlaySoftness);
				}
			}
			return this.activeMaterial_;
		}
	}
}
