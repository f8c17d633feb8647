/*
 * Slides two panels, a graveyard panel and a role list panel, off screen to the left and back.
 * When the graveyard is hidden, the role list can sit in the graveyard's spot. Each public
 * Show/Hide method updates the three visibility flags, starts slide coroutines and then calls
 * SetTabStates, which shows the maximize tabs that match the new flags. Start must run first,
 * because it takes the open positions from the scene layout and derives the closed and middle
 * positions from them. Each panel keeps its own elapsed timer, so an interrupted slide shortens
 * the next one.
 */
using System.Collections;
using UnityEngine;

public class GYRLDualPanelDrawer : MonoBehaviour
{
    public float SlideTime = 1f;

    public RectTransform graveyardRectTransform;
    public RectTransform roleListRectTransform;
    public GameObject graveyardMaximizeGYTab;
    public GameObject graveyardMaximizeRLTab;
    public GameObject roleListMaximizeGYTab;
    public GameObject roleListMaximizeRLTab;

    /// <summary>
    /// The role list is in at most one of the open or middle states, and both flags false means it
    /// is closed. The starting values describe both panels open.
    /// </summary>
    private bool graveyardShown_ = true;
    private bool roleListShown_ = true;
    private bool roleListMidShown_ = false;

    private float graveyardDuration = 1f;
    private float roleListDuration = 1f;

    private Vector2 graveyardClosedPosition;
    private Vector2 graveyardOpenPosition;
    private Vector2 roleListClosedPosition;
    private Vector2 roleListOpenPosition;
    private Vector2 roleListMidPosition;

    /// <summary>
    /// Seconds run by each panel's latest slide. The next slide reads this value to size its
    /// duration, so it outlives StopAllCoroutines.
    /// </summary>
    private float graveyardTimeElapsed = 0f;
    private float roleListTimeElapsed = 0f;

    public bool IsGraveyardShown { get { return graveyardShown_; } }
    public bool IsRoleListShown { get { return roleListShown_; } }
    public bool IsRoleListMidShown { get { return roleListMidShown_; } }
    public bool IsRoleListEitherShown { get { return (roleListShown_ || roleListMidShown_); } }

    public void Start()
    {
        // Both panels start open, so no maximize tab is shown.
        graveyardMaximizeGYTab.SetActive(false);
        graveyardMaximizeRLTab.SetActive(false);
        roleListMaximizeGYTab.SetActive(false);
        roleListMaximizeRLTab.SetActive(false);

        // The layout at startup is taken as the open position, so both panels must be placed open
        // in the scene.
        graveyardOpenPosition = graveyardRectTransform.anchoredPosition;
        graveyardClosedPosition = graveyardOpenPosition;
        // Closed is one panel width plus 11 units left of the open x: open x 0 and width 200 give
        // closed x -211.
        graveyardClosedPosition.x = graveyardOpenPosition.x - (graveyardRectTransform.sizeDelta.x + 11f);

        roleListOpenPosition = roleListRectTransform.anchoredPosition;
        roleListClosedPosition = roleListOpenPosition;
        roleListMidPosition = roleListOpenPosition;
        // Both role list stops are measured from the graveyard's open x. Closed is the role list's
        // width plus 11 units to the left of it, and the middle stop keeps the role list's own y
        // but takes the graveyard's open x.
        roleListClosedPosition.x = graveyardOpenPosition.x - (roleListRectTransform.sizeDelta.x + 11f);
        roleListMidPosition.x = graveyardOpenPosition.x;
    }

    public void ShowGraveyard()
    {
        // Halts any slide of either panel, since both run as coroutines on this component. Each
        // new slide starts from the panel's current position, so a reversed slide continues from
        // where the halted one stopped.
        StopAllCoroutines();
        graveyardShown_ = true;
        graveyardMaximizeGYTab.SetActive(false);
        roleListMaximizeGYTab.SetActive(false);
        StartCoroutine(SlideGraveyardPanel(graveyardRectTransform.anchoredPosition, graveyardOpenPosition));
        // With the graveyard back, a role list parked in the middle returns to its open spot
        // beside it.
        if (roleListMidShown_) {
            roleListMidShown_ = false;
            roleListShown_ = true;
            StartCoroutine(SlideRoleListPanel(roleListRectTransform.anchoredPosition, roleListOpenPosition));
        }
        SetTabStates();
    }

    public void ShowRoleList()
    {
        StopAllCoroutines();
        graveyardMaximizeRLTab.SetActive(false);
        roleListMaximizeRLTab.SetActive(false);
        // The role list opens beside a shown graveyard, or into the graveyard's spot when the
        // graveyard is hidden.
        if (graveyardShown_) {
            roleListShown_ = true;
            roleListMidShown_ = false;
            StartCoroutine(SlideRoleListPanel(roleListRectTransform.anchoredPosition, roleListOpenPosition));
        }
        else {
            roleListShown_ = false;
            roleListMidShown_ = true;
            StartCoroutine(SlideRoleListPanel(roleListRectTransform.anchoredPosition, roleListMidPosition));
        }
        SetTabStates();
    }

    public void HideGraveyard()
    {
        StopAllCoroutines();
        graveyardShown_ = false;
        StartCoroutine(SlideGraveyardClosed());
        // A fully open role list moves into the space the graveyard leaves; a closed one stays
        // closed.
        if (IsRoleListShown) {
            roleListShown_ = false;
            roleListMidShown_ = true;
            StartCoroutine(SlideRoleListMid());
        }
        SetTabStates();
    }

    public void HideRoleList()
    {
        StopAllCoroutines();
        roleListShown_ = false;
        roleListMidShown_ = false;
        StartCoroutine(SlideRoleListClosed());
        SetTabStates();
    }

    private IEnumerator SlideGraveyardClosed()
    {
        yield return StartCoroutine(SlideGraveyardPanel(graveyardRectTransform.anchoredPosition, graveyardClosedPosition));
    }

    private IEnumerator SlideRoleListClosed()
    {
        yield return StartCoroutine(SlideRoleListPanel(roleListRectTransform.anchoredPosition, roleListClosedPosition));
    }

    private IEnumerator SlideRoleListMid()
    {
        yield return StartCoroutine(SlideRoleListPanel(roleListRectTransform.anchoredPosition, roleListMidPosition));
    }

    private IEnumerator SlideGraveyardPanel(Vector2 from, Vector2 to)
    {
        // With SlideTime 1, a finished slide leaves the timer at 1 or more, so the next slide
        // lasts 1 second. A slide halted after 0.4 seconds gives the next one a duration of 0.6.
        if (graveyardTimeElapsed >= SlideTime) {
            // just transition to the target
            graveyardDuration = SlideTime;
        }
        else {
            // calculate how long to transition to target position to maintain the constant speed
            graveyardDuration = SlideTime - graveyardTimeElapsed;
        }
        // reset the timer
        graveyardTimeElapsed = 0f;

        // Slide the panel to the target position
        do {
            // The loop runs until SlideTime has passed even when the duration is shorter.
            // Vector2.Lerp clamps its factor at 1, so the panel holds at the target for the
            // remaining frames.
            graveyardTimeElapsed += Time.deltaTime;
            graveyardRectTransform.anchoredPosition = Vector2.Lerp(from, to, graveyardTimeElapsed / graveyardDuration);
            yield return null;
        } while (graveyardTimeElapsed < SlideTime);
    }

    private IEnumerator SlideRoleListPanel(Vector2 from, Vector2 to)
    {
        if (roleListTimeElapsed >= SlideTime) {
            // just transition to the target
            roleListDuration = SlideTime;
        }
        else {
            // calculate how long to transition to target position to maintain the constant speed
            roleListDuration = SlideTime - roleListTimeElapsed;
        }
        // reset the timer
        roleListTimeElapsed = 0f;

        // Slide the panel to the target position
        do {
            // Same timing rules as the graveyard slide, using the role list's own timer.
            roleListTimeElapsed += Time.deltaTime;
            roleListRectTransform.anchoredPosition = Vector2.Lerp(from, to, roleListTimeElapsed / roleListDuration);
            yield return null;
        } while (roleListTimeElapsed < SlideTime);
    }

    private void SetTabStates()
    {
        // Both panels closed shows graveyardMaximizeGYTab and roleListMaximizeRLTab. Graveyard
        // open with the role list closed shows graveyardMaximizeRLTab. Graveyard hidden with the
        // role list in the middle shows roleListMaximizeGYTab. Both open shows none.
        graveyardMaximizeGYTab.SetActive(!IsGraveyardShown && !IsRoleListShown && !IsRoleListMidShown);
        graveyardMaximizeRLTab.SetActive(IsGraveyardShown && !IsRoleListShown && !IsRoleListMidShown);
        roleListMaximizeGYTab.SetActive(!IsGraveyardShown && IsRoleListMidShown);
        roleListMaximizeRLTab.SetActive(!IsGraveyardShown && !IsRoleListShown && !IsRoleListMidShown);
    }
}
