/*
 * Moves and zooms an orthographic camera. FocusCameraOn, ResetCameraFocus and Zoom each stop the
 * camera coroutine that is running and start their own, so only one of these animations runs at a
 * time. A reset goes back to the position cached in Start and to m_zoomedDefaultSize, and then
 * starts a three-second Zoom to that size. While FollowCharacter is set, Update pins the camera to
 * the character. Otherwise, when manual control is on and BackgroundSelected is set, the camera
 * can be dragged with the mouse inside bounds that grow as the zoomed default size shrinks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraController : MonoBehaviour {
    public float speed = 0.1f;
    [HideInInspector] public bool ManualControlEnabled = true;
    public GameCharacterController FollowCharacter;
    public AnimationCurve zoomCurve;

    protected Camera m_camera;
    protected float m_defaultSize;
    protected float m_zoomedDefaultSize;
    protected Vector3 m_defaultPosition;
    protected Coroutine m_cameraRoutine = null;

    [HideInInspector] public bool BackgroundSelected = false;

    private float minCameraX;
    private float maxCameraX;
    private float minCameraY;
    private float maxCameraY;

    private bool mouseDown = false;
    private Vector3 dragOrigin;
    private Vector2 mouseClickPos;

    private const float kMaxWidth = 3000f;
    private const float kMaxHeight = 1600f;
    private const float kPPI = 100f;

    //Start is called before the first frame update
    private void Start() {
        // Cache camera info
        m_camera = GetComponent<Camera>();
        // Both sizes begin as the size set in the scene. Only Zoom with setNewZoomedDefaultSize
        // changes m_zoomedDefaultSize later, while m_defaultSize stays fixed as the reference for
        // drag bounds.
        m_defaultSize = m_camera.orthographicSize;
        m_zoomedDefaultSize = m_camera.orthographicSize;
        m_defaultPosition = m_camera.transform.position;
    }

    /// <summary>
    /// A zoom of zero or less keeps the current size, so the camera only moves.
    /// </summary>
    public void FocusCameraOn(Vector3 targetPosition, float duration, float zoom = -1) {
        // Stop any other methods we may be running
        if (m_cameraRoutine != null) {
            StopCoroutine(m_cameraRoutine);
        }
        m_cameraRoutine = StartCoroutine(FocusCameraOnRoutine(targetPosition, duration, zoom));
    }

    private IEnumerator FocusCameraOnRoutine(Vector3 targetPosition, float duration, float zoom = -1) {
        float startingSize = m_camera.orthographicSize;
        // For example, zoom 3 with a current size of 5 shrinks to 3, while the default of -1
        // leaves endingSize at 5.
        float endingSize = zoom > 0f ? zoom : startingSize;
        float focusDurationRemaining = duration;

        Vector3 startingPos = m_camera.transform.position;
        // The camera's own z is copied so that only x and y are interpolated.
        targetPosition.z = m_camera.transform.position.z;

        while (focusDurationRemaining > 0) {
            // Progress runs from 0 toward 1 and is shaped by zoomCurve. With duration 2 and 0.5 s
            // left, timePercentage is 0.75. If duration is zero or less, the loop never runs and
            // nothing moves.
            float timePercentage = 1 - (focusDurationRemaining / duration);
            float lerpPercentage = zoomCurve.Evaluate(timePercentage);
            m_camera.transform.position = Vector3.Lerp(startingPos, targetPosition, lerpPercentage);
            m_camera.orthographicSize = Mathf.Lerp(startingSize, endingSize, lerpPercentage);

            focusDurationRemaining -= Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// The default of -1 makes the reset jump straight to the cached position and size.
    /// </summary>
    public void ResetCameraFocus(float duration = -1f) {
        // Stop any other methods we may be running
        if (m_cameraRoutine != null) {
            StopCoroutine(m_cameraRoutine);
        }
        m_cameraRoutine = StartCoroutine(ResetCameraFocusRoutine(duration));
    }

    private IEnumerator ResetCameraFocusRoutine(float duration = 0) {
        if (duration > 0f) {
            float endingSize       = m_zoomedDefaultSize;
            float startingSize     = m_camera.orthographicSize;
            float resizeTime       = duration;
            float resizeTimeRemaining    = duration;
            Vector3 endingPosition = m_defaultPosition;
            Vector3 startingPosition = m_camera.transform.position;

            while (resizeTimeRemaining > 0) {
                // Unlike a focus, the reset uses linear progress and does not use zoomCurve.
                m_camera.transform.position   = Vector3.Lerp(startingPosition, endingPosition, 1 - (resizeTimeRemaining / resizeTime));
                m_camera.orthographicSize     = Mathf.Lerp(startingSize, endingSize, 1 - (resizeTimeRemaining / resizeTime));

                resizeTimeRemaining -= Time.deltaTime;
                yield return null;
            }
        }
        else {
            m_camera.orthographicSize = m_zoomedDefaultSize;
            m_camera.transform.position = m_defaultPosition;
            yield return null;
        }

        // Move the camera to the previously set zoom, which could be the default size or a
        // new size set from code.
        Zoom(3f, m_zoomedDefaultSize);
    }

    public void Zoom(float duration, float zoom, bool setNewZoomedDefaultSize = false) {
        // Stop any other methods we may be running
        if (m_cameraRoutine != null) {
            StopCoroutine(m_cameraRoutine);
        }
        m_cameraRoutine = StartCoroutine(ZoomRoutine(duration, zoom, setNewZoomedDefaultSize));
    }

    private IEnumerator ZoomRoutine(float duration, float zoom, bool setNewZoomedDefaultSize = false) {
        if (setNewZoomedDefaultSize) {
            // The new default is stored before any animation, so it stays in place even if another
            // camera call stops this routine partway.
            m_zoomedDefaultSize = zoom;
        }

        if (duration > 0f) {
            float startingSize     = m_camera.orthographicSize;
            float endingSize       = zoom;
            float zoomTime       = duration;
            float zoomTimeRemaining    = duration;

            while (zoomTimeRemaining > 0) {
                m_camera.orthographicSize   = Mathf.Lerp(startingSize, endingSize, 1 - (zoomTimeRemaining / zoomTime));

                zoomTimeRemaining -= Time.deltaTime;
                yield return null;
            }
        }
        else {
            // A duration of zero or less sets the size at once.
            m_camera.orthographicSize = zoom;
            yield return null;
        }
    }

    // Update is called once per frame
    void Update() {
        // Following takes priority over dragging. Only x and y come from the character, and z
        // stays at the camera's value.
        if (FollowCharacter != null) {
            Vector3 newCameraPosition = this.m_camera.transform.position;
            newCameraPosition.x = FollowCharacter.transform.position.x;
            newCameraPosition.y = FollowCharacter.transform.position.y;

            transform.position = newCameraPosition;
        }
        else if (ManualControlEnabled && BackgroundSelected) {
            if (Input.GetMouseButtonDown(0)) {
                mouseDown = true;
                dragOrigin = Input.mousePosition;
                mouseClickPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }
            else if (Input.GetMouseButtonUp(0)) {
                mouseDown = false;
                // Releasing the button also clears BackgroundSelected, so another drag needs it
                // set to true again.
                BackgroundSelected = false;
            }
            if (mouseDown) {
                // Bounds scale with default size divided by zoomed size. With default 5 and zoomed
                // 2.5, the multiplier is 2, maxWidth is 6000 and x is limited to ±13.5
                // (6000*0.9/2/100/2). y is limited to ±6 (3200*0.75/2/100/2). At a multiplier of 1
                // the limits are ±6.75 and ±3.
                float speedMultiplier = (m_defaultSize / m_zoomedDefaultSize);
                float maxWidth = kMaxWidth * speedMultiplier;
                float maxHeight = kMaxHeight * speedMultiplier;
                minCameraX = -(maxWidth * 0.9f / 2) / kPPI / 2;
                maxCameraX = (maxWidth * 0.9f / 2) / kPPI / 2;
                minCameraY = -(maxHeight * 0.75f / 2) / kPPI / 2;
                maxCameraY = (maxHeight * 0.75f / 2) / kPPI / 2;

                // On mobile, the offset is measured from where the drag began, not from the last
                // frame. The camera keeps moving on every frame that the finger is held away. For
                // example, 100 px with speed 0.1 gives 0.1 units per frame.
                if (GlobalServiceLocator.ApplicationService.IsMobilePlatform) {
                    Vector2 delta = Input.mousePosition - dragOrigin;
                    float clampedX = Mathf.Clamp(transform.position.x - delta.x * speed / kPPI, minCameraX, maxCameraX);
                    float clampedY = Mathf.Clamp(transform.position.y - delta.y * speed / kPPI, minCameraY, maxCameraY);
                    transform.position = new Vector3(clampedX, clampedY, transform.position.z);
                }
                else {
                    // On desktop, the camera moves opposite to the world-space offset between the
                    // pointer and the point first clicked, as found through Camera.main.
                    var delta = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition) - mouseClickPos;
                    Vector3 newPos = transform.position + new Vector3(-delta.x, -delta.y, 0);
                    float clampedX = Mathf.Clamp(newPos.x, minCameraX, maxCameraX);
                    float clampedY = Mathf.Clamp(newPos.y, minCameraY, maxCameraY);

                    transform.position = new Vector3(clampedX, clampedY, transform.position.z);
                }
            }
            else {
                mouseDown = false;
            }
        }
    }
}
