/*
 * Scrolls a RawImage's texture by moving its uvRect origin at a set speed per second, keeping its
 * width and height.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollingUVs : MonoBehaviour
{
    private RawImage rawImage;

    public float xSpeed;
    public float ySpeed;
    float currentX;
    float currentY;
    
    void Start()
    {
        rawImage = GetComponent<RawImage>();
        currentX = rawImage.uvRect.x;
        currentY = rawImage.uvRect.y;
    }
    
    void Update()
    {
        currentX += xSpeed * Time.deltaTime;
        currentY += ySpeed * Time.deltaTime;
        // C# % keeps the sign, so negative speeds wrap within (-1, 0].
        currentX %= 1f;
        currentY %= 1f;
        rawImage.uvRect = new Rect(currentX, currentY, rawImage.uvRect.width, rawImage.uvRect.height);
    }
}
