/*
 * Renders one notification row: the user name, the message and accept/decline buttons, each button
 * shown only when its string is non-empty. The control panel is visible only while the row is
 * selected.
 */
using TMPro;
using UnityEngine;

public class NotificationsListItem : BaseNotificationsListItem
{
	public TextMeshProUGUI AcceptText;

	public TextMeshProUGUI DeclineText;

	protected override void OnSelectedStateChanged()
	{
		ValidateControlPanelState();
	}

	protected override void ValidateControlPanelState()
	{
		controlPanel.gameObject.SetActive(selected_);
	}

	public override void HandleClickThisButton()
	{
		base.HandleClickThisButton();
		ValidateControlPanelState();
	}

	protected override void OnDataSet(NotificationListData data)
	{
		UserName.SetText(data.UserName);
		// An empty name, as set for kick notices, hides the label.
		UserName.gameObject.SetActive(data.UserName.Length > 0);
		NotificationType.SetText(data.Message);
		AcceptButton.gameObject.SetActive(!string.IsNullOrEmpty(Data.AcceptString));
		DeclineButton.gameObject.SetActive(!string.IsNullOrEmpty(Data.DeclineString));
		// Null strings are written as empty text; the buttons are already hidden above.
		AcceptText.SetText(data.AcceptString ?? "");
		DeclineText.SetText(data.DeclineString ?? "");
	}
}
