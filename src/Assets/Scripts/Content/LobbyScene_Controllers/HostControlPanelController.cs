/*
 * Closes the host control drawer when the local user loses host status, toggling it only when it
 * is currently shown.
 */
using UnityEngine;


public class HostControlPanelController : MonoBehaviour
{
    public Drawer drawer;

    void Start()
    {
        GlobalServiceLocator.LobbyService.OnNoLongerHost += HandleOnNoLongerHost;
    }

    void OnDestroy()
    {
        GlobalServiceLocator.LobbyService.OnNoLongerHost -= HandleOnNoLongerHost;
    }

    protected void HandleOnNoLongerHost()
    {
        if (drawer.IsShown)
            drawer.Toggle();
    }
}
