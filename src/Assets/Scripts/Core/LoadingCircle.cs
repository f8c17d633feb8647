using UnityEngine;

public class LoadingCircle : MonoBehaviour
{
    float rotateSpeed = 200f;
    RectTransform rectComponent;

    // Start is called before the first frame update
    void Start()
    {
        rectComponent = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        // Turns at 200 degrees per second whatever the frame rate.
        rectComponent.Rotate(0f, 0f, rotateSpeed * Time.deltaTime);
    }
}
