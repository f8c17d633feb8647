using UnityEngine;
using UnityEngine.UI;

public static class RectTransformExt {
    /// <summary>
    /// The position comes from the world-space corner, but the size is the local rect size times
    /// scale. For example, a 100x50 rect with scale (2,2) gives 200x100.
    /// </summary>
    public static Rect GetWorldRect(this RectTransform rect, Vector2 scale)
    {
		// This returns the corners of the rectTransform as a list. They go in clockwise order starting in the bottom left
		// corner of the rect transform.
		Vector3[] corners = new Vector3[4];
		rect.GetWorldCorners(corners);
		Vector3 bottomLeftCorner = corners[0];
		// corner order:
		// [1] -- top left       -- [2] top right
		// |                            |
		// [0] -- bottom left    -- [3] bottom right

		// Compute the dimensions of the rectangle given the information from RectTransform.
		Vector2 scaledDimensions = new Vector2(scale.x * rect.rect.size.x, scale.y * rect.rect.size.y);

		// Return a new rect transform with the bottom left corner of the UI element and
		// the width and height that reflect the scale applied.
		return new Rect(bottomLeftCorner, scaledDimensions);
    }
}
