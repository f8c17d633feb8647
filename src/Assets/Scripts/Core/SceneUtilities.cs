/*
 * Maps top-left-origin design pixels to centered world units; for a 1920x1080 design at 100 per
 * inch, (0, 0) becomes (-9.6, 5.4).
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneUtilities
{
    public static Vector2 WorldVectorFromDesignCoordinates(float x, float y, Vector2 designResolution, int pixelsPerInch = 100)
    {
        float screenX = (x - designResolution.x / 2.0f) / pixelsPerInch;
        float screenY = (designResolution.y - y - designResolution.y / 2.0f) / pixelsPerInch;

        return new Vector2(screenX, screenY);
    }
}
