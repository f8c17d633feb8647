using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Modifies a text UI element with a specific material/shader.
/// </summary>
public class ChatStyleMaterialModifier : MonoBehaviour, IMaterialModifier {

    /// <summary>
    /// SetStyle must be called before the first render, because GetModifiedMaterial reads style_.
    /// </summary>
    private ChatStyle style_;
    private Material material;

    public void SetStyle(ChatStyle style)
    {
        this.style_ = style;
    }
    /// <summary>
    /// Triggers when this.MaterialForRendering is called. Returns the new, modified Material.
    /// </summary>
    /// <param name="baseMaterial">The base material to modify. This comes from calling this.MaterialForRendering without a ChatStyleMaterialModifier.</param>
    /// <returns>The material to render with.</returns>
    public Material GetModifiedMaterial (Material baseMaterial) {

        // The material is created on the first call and cached. Later changes to baseMaterial or
        // to the style are ignored.
        if (this.material == null)
        {
            this.material = new Material(baseMaterial);
            this.material.SetColor("_FaceColor", style_.ForegroundColor);
            // Only the keyword depends on OutlineEnabled. The outline values are always written.
            if (style_.OutlineEnabled)
                this.material.EnableKeyword("OUTLINE_ON");
            this.material.SetColor("_OutlineColor", style_.OutlineColor);
            this.material.SetFloat("_OutlineWidth", style_.OutlineWidth);
            this.material.SetFloat("_OutlineSoftness", style_.OutlineSoftness);
        }
        return this.material;
    }
	/// <summary>
	/// Destroys the copy that this component created.
	/// </summary>
	void OnDestroy()
	{
		Object.Destroy (this.material);
	}
}
