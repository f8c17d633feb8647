/*
 * Waits for the Boot scene services, then subscribes to the user service's login-completed event
 * so each completed login creates a party through the friend service; OnDestroy unsubscribes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AutoPartyController : MonoBehaviour
{
    IEnumerator Start()
    {
        // This will ensure the components in the Boot scene have loaded.
        yield return new WaitForServiceInitialization();

        GlobalServiceLocator.UserService.OnLoginCompleted += HandleServerOnLoginCompleted;
    }

    private void HandleServerOnLoginCompleted()
    {
        GlobalServiceLocator.FriendService.CreateParty();
    }

    private void OnDestroy()
    {
        GlobalServiceLocator.UserService.OnLoginCompleted -= HandleServerOnLoginCompleted;
    }
}
