/*
 * Watches for player input and drives one PopupTimer through two phases: an idle countdown that
 * shows a warning dialog, then a second countdown that logs the player out. A held key or a
 * pointer press reschedules the timer for the idle period. If the dialog is showing, that input
 * also hides it and reports the player as active to the server. When the timer completes, the
 * dialog's visibility picks the phase: hidden means show the warning and report AFK, shown means
 * report a timeout, disconnect and load the login scene.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Client.Global;

public class AFKDetectorController : UIController, IPointerDownHandler
{
  public GameObject AFKDisplayDialog;
  public PopupTimer LogoutTimer;
  public TextTimer TimerDisplay;
  public ImageLooper BackgroundImageLooper;

  private const int SECONDS_UNTIL_AFK_DISPLAY = 300; // 5 minutes
  private const int SECONDS_UNTIL_LOGOUT = 300; // 5 minutes

  public void Start ()
  {
    // The dialog starts hidden because HandleOnCountdownComplete reads its visibility to tell the
    // warning phase from the logout phase.
    AFKDisplayDialog.SetActive(false);

    InitializeTimerForCountdownToWarning();
  }

  void Update()
  {
    // Input.anyKey is checked every frame, so a key held down keeps rescheduling the idle
    // countdown.
    if(Input.anyKey)
    {
      ResetTimers();
    }
  }

  public void OnPointerDown(PointerEventData pointerEventData)
  {
    PlaySound("Sound/Common/ClickSound");
    ResetTimers();
  }

  // PRIVATE METHODS

  private AFKDetectorController ShowDialog()
  {
    PreloadSounds(new string[]{"Sound/Common/ClickSound", "Sound/Home/RankedQueueSound"});
    AFKDisplayDialog.SetActive(true);

    // The handler is removed here because InitializeTimerForCountdownToLogout adds it again, which
    // keeps it subscribed once. Without this, one timer completion would run
    // HandleOnCountdownComplete twice.
    RemoveListeners();
    InitializeBackgroundImage();
    InitializeTimerForCountdownToLogout();
    InitializeTimerDisplay();
    PlaySound("Sound/Home/RankedQueueSound");
    return this;
  }

  private void InitializeBackgroundImage()
  {
    // The seed comes from the current second, and Range(0, 3) on ints returns 0, 1 or 2.
    UnityEngine.Random.InitState(DateTime.Now.Second);
    int imageIndex = UnityEngine.Random.Range(0, 3);
    BackgroundImageLooper.ShowSpecificImage(imageIndex);
  }

  private void InitializeTimerForCountdownToLogout()
  {
    LogoutTimer.ScheduleFor(SECONDS_UNTIL_LOGOUT);
    LogoutTimer.OnCountdownComplete += HandleOnCountdownComplete;
  }

  private void InitializeTimerDisplay()
  {
    TimerDisplay.Seconds = SECONDS_UNTIL_LOGOUT;
  }

  private void InitializeTimerForCountdownToWarning()
  {
    LogoutTimer.ScheduleFor(SECONDS_UNTIL_AFK_DISPLAY);
    LogoutTimer.OnCountdownComplete += HandleOnCountdownComplete;
  }

  private void ResetTimers()
  {
    if(AFKDisplayDialog.activeInHierarchy && AFKDisplayDialog.activeSelf)
    {
      AFKDisplayDialog.SetActive(false);
      GlobalServiceLocator.NetworkService.SendMessage(new AFKMessage(AFKStatus.Active));
    }

    // The timer is rescheduled on every call, even when the dialog was not showing.
    LogoutTimer.ScheduleFor(SECONDS_UNTIL_AFK_DISPLAY);
  }

  private void HandleOnCountdownComplete()
  {
    if(AFKDisplayDialog.activeInHierarchy && AFKDisplayDialog.activeSelf)
    {
      GlobalServiceLocator.NetworkService.SendMessage(new AFKMessage(AFKStatus.Timeout));
      GlobalServiceLocator.ApplicationService.LoginMessagel10nKey = "GUI_YOU_HAVE_BEEN_LOGGED_OUT";
      GlobalServiceLocator.NetworkService.Disconnect();
      GlobalServiceLocator.ApplicationService.ShowScene(Scene.Login, false);
    }
    else
    {
      ShowDialog();
      GlobalServiceLocator.NetworkService.SendMessage(new AFKMessage(AFKStatus.AFK));
    }
  }

  void OnDestroy()
  {
    RemoveListeners();
  }

  private void RemoveListeners()
  {
    LogoutTimer.OnCountdownComplete -= HandleOnCountdownComplete;
  }
}
