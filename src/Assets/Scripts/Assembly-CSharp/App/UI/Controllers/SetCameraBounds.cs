/*
 * Restricts the camera's viewport to the screen's safe area, reapplying only when Screen.safeArea
 * changes; the pixel bounds are divided by the screen size to get viewport fractions.
 */
using UnityEngine;
using UnityEngine.UI;


public class SetCameraBounds : MonoBehaviour
{
	public Camera mainCamera;
	Rect lastSafeArea = new Rect(0, 0, 0, 0);

	// Use this for initialization
	void Start()
	{
	}

	void ApplySafeArea(Rect area)
	{
		lastSafeArea = new Rect(
			area.x / Screen.width,
			area.y / Screen.height,
			area.width / Screen.width,
			area.height / Screen.height);

		mainCamera.rect = lastSafeArea;

		lastSafeArea = area;
	}
	
	void Update()
	{
		Rect safeArea = Screen.safeArea;

		if (safeArea != lastSafeArea)
			ApplySafeArea(safeArea);
	}
}
