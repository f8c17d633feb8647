/*
 * Shows the user's account flags that apply to the current platform as a list of items. OnEnable
 * builds the list from the service's current flags and subscribes to flag changes; OnDisable
 * unsubscribes and clears the list, so each enable rebuilds it from scratch. Change events run the
 * same platform filter and update existing items matched by Id instead of rebuilding.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;

/// <summary>
/// Customization Account List.
/// </summary>
public class CustomizationAccountListController : ListController<UserAccountFlag>
{
  public CustomizationAccountListItem CustomizationAccountListItemTemplate;

  public IEnumerator Start()
  {
    yield return new WaitForServiceInitialization();
  }

  private void OnEnable()
  {
    if (GlobalServiceLocator.IsReady)
    {
      // This is skipped when services are not ready, in which case the list stays empty until the
      // next enable.
      InitializeUserAccountFlagsList(GlobalServiceLocator.UserService.AccountFlags);
      // Removing first means a repeated enable leaves exactly one subscription; removing a handler
      // that was never added has no effect on a C# event.
      RemoveListeners();
      GlobalServiceLocator.UserService.OnAccountFlagsChanged += HandleOnUserAccountFlagsUpdated;
    }
  }

  private void OnDisable()
  {
    StopAllCoroutines();
    RemoveListeners();
    Clear();
  }

  private void OnDestroy()
  {
    RemoveListeners();
  }

  private void RemoveListeners()
  {
    GlobalServiceLocator.UserService.OnAccountFlagsChanged -= HandleOnUserAccountFlagsUpdated;
  }

  private void InitializeUserAccountFlagsList(UserAccountFlags userAccountFlags)
  {
    // Generate the required data for list of UserAccountFlag items.
    UserAccountFlagsList userAccountFlagsList = new UserAccountFlagsList(userAccountFlags);
    List<UserAccountFlag> flagList = GetFilteredFlagsListForPlatform(userAccountFlagsList);
    SetListData(flagList, CustomizationAccountListItemTemplate);
  }

  private void HandleOnUserAccountFlagsUpdated(UserAccountFlags userAccountFlags)
  {
    // Generate the required data for list of UserAccountFlag items.
    UserAccountFlagsList userAccountFlagsList = new UserAccountFlagsList(userAccountFlags);
    List<UserAccountFlag> flagList = GetFilteredFlagsListForPlatform(userAccountFlagsList);

    // Loop through and update each item's data
    foreach (UserAccountFlag flag in flagList)
    {
      // Each filtered flag is handed to the list entry whose Id matches it.
      UpdateListItem(f => f.Id == flag.Id, flag);
    }
  }

  private List<UserAccountFlag> GetFilteredFlagsListForPlatform(UserAccountFlagsList userAccountFlagsList)
  {
    // Mobile is checked before Steam, and anything else counts as web. Example: a WebAndSteam flag
    // appears on Steam and web but not on mobile, while All appears on every platform.
    if (GlobalServiceLocator.ApplicationService.IsMobilePlatform)
    {
      return userAccountFlagsList.Flags.FindAll(a =>
        a.UserAccountFlagPlatformAvailability == UserAccountFlagPlatform.Mobile ||
        a.UserAccountFlagPlatformAvailability == UserAccountFlagPlatform.WebAndMobile ||
        a.UserAccountFlagPlatformAvailability == UserAccountFlagPlatform.MobileAndSteam ||
        a.UserAccountFlagPlatformAvailability == UserAccountFlagPlatform.All);
    }
    else if (ApplicationController.ApplicationContext.IsSteamPlatform())
    {
      return userAccountFlagsList.Flags.FindAll(a =>
        a.UserAccountFlagPlatformAvailability == UserAccountFlagPlatform.WebAndSteam ||
        a.UserAccountFlagPlatformAvailability == UserAccountFlagPlatform.MobileAndSteam ||
        a.UserAccountFlagPlatformAvailability == UserAccountFlagPlatform.All);
    }
    else
    {
      return userAccountFlagsList.Flags.FindAll(a =>
        a.UserAccountFlagPlatformAvailability == UserAccountFlagPlatform.Web ||
        a.UserAccountFlagPlatformAvailability == UserAccountFlagPlatform.WebAndMobile ||
        a.UserAccountFlagPlatformAvailability == UserAccountFlagPlatform.WebAndSteam ||
        a.UserAccountFlagPlatformAvailability == UserAccountFlagPlatform.All);
    }
  }
}
