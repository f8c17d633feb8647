/*
 * Curves a wheel slot's text sideways as the slot scrolls. Each frame, if the slot's top or bottom
 * edge lies inside the viewport vertically, the text container is anchored at an x offset. That
 * offset follows a cosine of the slot's distance from the viewport's vertical middle.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class WaterWheelRoleController : MonoBehaviour {

  public TextMeshProUGUI RoleLabel;
  public TextMeshProUGUI OddsLabel;

  public RectTransform Viewport;
  public RectTransform TextContainer;

  /// <summary>
  /// Filled by GetWorldCorners, which orders corners as bottom-left, top-left, top-right,
  /// bottom-right; index 0 and 1 are the bottom and top on the left side.
  /// </summary>
  private Vector3[] m_viewportWorldCorners = new Vector3[4];
  private Vector3[] m_roleWorldCorners = new Vector3[4];
  private Vector2 m_posBottomLeft;
  private Vector2 m_posTopLeft;

  private const float POS_X_AT_MIDDLE = 25.0f;

  void Start() {
    
  }

  void Update() {

    if (IsRoleVisible())
    {
      var posX = GetPositionX();

      // set new offset
      TextContainer.SetAnchor(ExtensionMethods.AnchorPresets.MiddleLeft, posX, 0);
    }
  }

  /// <summary>
  /// The ratio is the slot's centre distance from the viewport middle over half the viewport
  /// height, times pi/2. Cosine then gives 1 at the middle and 0 at an edge, so x runs from -35 to
  /// -10. For a viewport from y 0 to 200 with the item centre at 150, the ratio is 0.5 and
  /// cos(pi/4) is about 0.707, giving about -27.7.
  /// </summary>
  private float GetPositionX()
  {
    var xOffsetFromMidpoint = 10.0f;

    var maxY = m_viewportWorldCorners[1].y;
    var minY = m_viewportWorldCorners[0].y;
    var totalDistance = (maxY - minY) / 2;
    var itemCenter = (m_roleWorldCorners[0].y + m_roleWorldCorners[1].y) / 2;
    var itemAbsoluteDistance = totalDistance + minY;
    var totalItemDistance = itemAbsoluteDistance - minY;
    var itemItemDistance = (itemCenter - itemAbsoluteDistance);

    var posX = -xOffsetFromMidpoint - POS_X_AT_MIDDLE * Mathf.Cos((itemItemDistance / totalItemDistance) * 1.5707964f);

    return posX;
  }

  /// <summary>
  /// Strict comparisons mean a slot taller than the viewport, with both edges outside it, counts as
  /// not visible.
  /// </summary>
  private bool IsRoleVisible()
  {
    // Fresh arrays are filled on each call; GetPositionX reads the values left by this call.
    m_viewportWorldCorners = new Vector3[4];
    Viewport.GetWorldCorners(m_viewportWorldCorners);
    m_roleWorldCorners = new Vector3[4];
    gameObject.GetComponent<RectTransform>().GetWorldCorners(m_roleWorldCorners);

    m_posBottomLeft = new Vector2(m_roleWorldCorners[0].x, m_roleWorldCorners[0].y);
    m_posTopLeft = new Vector2(m_roleWorldCorners[1].x, m_roleWorldCorners[1].y);

    if(IsBottomVisible())
    {
      return true;
    }
    else if (IsTopVisible())
    {
      return true;
    }

    return false;
  }

  private bool IsTopVisible()
  {
    if (m_posTopLeft.y > m_viewportWorldCorners[0].y && m_posTopLeft.y < m_viewportWorldCorners[1].y)
    {
      return true;
    }

    return false;
   }

  private bool IsBottomVisible()
  {
    if (m_posBottomLeft.y > m_viewportWorldCorners[0].y && m_posBottomLeft.y < m_viewportWorldCorners[1].y)
    {
      return true;
    }

    return false;
  }
}
