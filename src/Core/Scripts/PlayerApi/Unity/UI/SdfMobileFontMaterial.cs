/*
 * Wraps a text's font material with write-only setters for outline and underlay. The two boolean
 * properties turn shader keywords on or off, and the others write named float and colour
 * properties. The material is captured once in the constructor, so a wrapper made before the
 * text's material is replaced keeps writing to the old one.
 */
using TMPro;
using UnityEngine;

/// The outline and underlay settings of TextMesh Pro's mobile distance-field shader, set on a text's own material.
public class SdfMobileFontMaterial
{
    private readonly Material material_;

    public SdfMobileFontMaterial(TMP_Text text)
    {
        material_ = text.fontMaterial;
    }

    /// <summary>
    /// Only the keyword is toggled; width and colour keep their last written values.
    /// </summary>
    public bool OUTLINE_ON { set { SetKeyword("OUTLINE_ON", value); } }
    public float OutlineWidth { set { material_.SetFloat("_OutlineWidth", value); } }
    public Color OutlineColor { set { material_.SetColor("_OutlineColor", value); } }

    public bool UNDERLAY_ON { set { SetKeyword("UNDERLAY_ON", value); } }
    public Color UnderlayColor { set { material_.SetColor("_UnderlayColor", value); } }
    public float UnderlayOffsetX { set { material_.SetFloat("_UnderlayOffsetX", value); } }
    public float UnderlayOffsetY { set { material_.SetFloat("_UnderlayOffsetY", value); } }
    public float UnderlaySoftness { set { material_.SetFloat("_UnderlaySoftness", value); } }

    private void SetKeyword(string keyword, bool on)
    {
        if (on)
        {
            material_.EnableKeyword(keyword);
        }
        else
        {
            material_.DisableKeyword(keyword);
        }
    }
}
