/*
 * Fits the panel's anchors to the screen's safe area whenever Screen.safeArea changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetCanvasBounds : MonoBehaviour 
{
	public RectTransform canvas;
	public RectTransform panel;
    Rect lastSafeArea = new Rect(0, 0, 0, 0);
 
	// Use this for initialization
	void Start () 
	{

	}

	void ApplySafeArea(Rect area)
	{
		Vector2 anchorMin = area.position;
		Vector2 anchorMax = area.position + area.size;

		// Pixels become anchor fractions: on a 1000x2000 screen, a safe area at (0,100) sized
		// 1000x1800 gives anchors from (0,0.05) to (1,0.95).
		anchorMin.x /= Screen.width;
		anchorMin.y /= Screen.height;
		anchorMax.x /= Screen.width;
		anchorMax.y /= Screen.height;

		panel.anchorMin = anchorMin;
		panel.anchorMax = anchorMax;

		lastSafeArea = area;
	}

	void Update()
	{
		Rect safeArea = Screen.safeArea;

		if (safeArea != lastSafeArea)
			ApplySafeArea(safeArea);
	}
}
