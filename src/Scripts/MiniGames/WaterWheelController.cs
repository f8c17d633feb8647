/*
 * Drives the role wheel display. SetRoleLotInfo must be called before SetSelectedRole, which shows
 * the chosen role's odds, removes that role from the shared dictionary and fills the remaining
 * slots with the other roles. While the wheel turns, OnRoleChanged shows the name and lot counts
 * of the slot at a given index. OnWheelSettled then shows the chosen role and schedules the
 * sounds. SetScrollConsumed changes both the animator flag set in OnEnable and the sound timing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class WaterWheelController : UIController {

  public Animator WheelAnimator;
  public TextMeshProUGUI CurrentRoleLabel;
  public WaterWheelRoleController SelectedRoleSlot;
  public TextMeshProUGUI CurrentRoleLots;
  public TextMeshProUGUI CurrentRoleTotalLots;
  public WaterWheelRoleController[] OtherRoleSlots;

  public ImageLoader ConsumedScrollImage;

  /// <summary>
  /// Shared by SetSelectedRole and OnRoleChanged; it holds every role except the selected one after
  /// SetSelectedRole runs.
  /// </summary>
  private Dictionary<Role, RoleLotInfo> roleLotInfo_;
  /// <summary>
  /// Its positions line up with OtherRoleSlots, so an index from OnRoleChanged maps to the same
  /// slot.
  /// </summary>
  private List<Role> OtherRoleSlotRoles = new List<Role>();
  private Role selectedRole_;
  private CustomizationScrollData consumedScroll_;

  public void SetRoleLotInfo(Dictionary<Role, RoleLotInfo> roleLotInfo) {
    roleLotInfo_ = roleLotInfo;
  }

  public void SetSelectedRole(Role role) {
    selectedRole_ = role;

    SelectedRoleSlot.RoleLabel.SetText(role.Name);
    SelectedRoleSlot.RoleLabel.color = role.Color;

    if (roleLotInfo_.ContainsKey(role)) {
      var lotInfo = roleLotInfo_[role];
      // Odds are Lots divided by TotalLots as a rounded percentage; 3 of 12 lots gives "25%".
      SelectedRoleSlot.OddsLabel.SetText(Mathf.Round(((float)lotInfo.Lots/(float)lotInfo.TotalLots)*100) + "%");
      // Removing the selected role keeps it out of the other slots, and the dictionary itself is
      // changed.
      roleLotInfo_.Remove(role);
    }

    var restOfRoles = new Role[roleLotInfo_.Keys.Count];
    roleLotInfo_.Keys.CopyTo(restOfRoles, 0);
    var count = restOfRoles.Length;
    // With no other roles, the other slots keep whatever text they already had.
    if (count == 0) {
      return;
    }

    var i = 0;
    foreach (var roleSlot in OtherRoleSlots) {
      // The modulo repeats the roles when there are more slots than roles; 5 slots and 2 roles A
      // and B give A, B, A, B, A.
      var restOfRole = restOfRoles[i % count];
      roleSlot.RoleLabel.SetText(restOfRole.Name);
      roleSlot.RoleLabel.color = restOfRole.Color;

      if (roleLotInfo_.ContainsKey(restOfRole)) {
        roleSlot.OddsLabel.SetText(Mathf.Round(((float)roleLotInfo_[restOfRole].Lots / (float)roleLotInfo_[restOfRole].TotalLots) * 100) + "%");
      }

      OtherRoleSlotRoles.Add(restOfRole);
      ++i;
    }
  }

  public void SetScrollConsumed(CustomizationScrollData scrollData) {
    consumedScroll_ = scrollData;

    ConsumedScrollImage.Load(consumedScroll_.TileFile);
  }

  public void Spin() {
    WheelAnimator.SetTrigger("Start");
  }

  public void Hide() {
    WheelAnimator.SetTrigger("Start");
  }

  /// <summary>
  /// The role at this index came from the dictionary's keys, so the lookup below finds it.
  /// </summary>
  public void OnRoleChanged(int index) {
    PlaySound("Sound/WaterWheel/Click1");
    CurrentRoleLabel.SetText(OtherRoleSlotRoles[index].Name);
    CurrentRoleLabel.faceColor = OtherRoleSlotRoles[index].Color;
    var lotInfo = roleLotInfo_[OtherRoleSlotRoles[index]];
    CurrentRoleLots.SetText(lotInfo.Lots.ToString());
    CurrentRoleTotalLots.SetText(lotInfo.TotalLots.ToString());
  }

  public void OnWheelSettled() {
    PlaySound("Sound/WaterWheel/Click1");
    CurrentRoleLabel.SetText(selectedRole_.Name);
    CurrentRoleLabel.faceColor = selectedRole_.Color;

    // With a scroll, the long fire sound plays after 2 seconds and the short one after 4.5
    // seconds. Without a scroll, only the short one plays, after 1.8 seconds.
    if (consumedScroll_ != null) {
      StartCoroutine(PlayScrollConsumedSound());
    }

    StartCoroutine(PlayFireSwitchSound());
  }

  IEnumerator PlayScrollConsumedSound() {
    yield return new WaitForSeconds(2.0f);
    PlaySound("Sound/Common/FireSwitchLong");
  }

  IEnumerator PlayFireSwitchSound() {
    if (consumedScroll_ != null) {
      yield return new WaitForSeconds(4.5f);
    }
    else {
      yield return new WaitForSeconds(1.8f);
    }
    
    PlaySound("Sound/Common/FireSwitch");
  }

  /// <summary>
  /// The flag is only set to true here and never cleared, so SetScrollConsumed must run before the
  /// object is enabled.
  /// </summary>
  public void OnEnable() {
    if (consumedScroll_ != null) {
      WheelAnimator.SetBool("HasScroll", true);
    }
  }
}
