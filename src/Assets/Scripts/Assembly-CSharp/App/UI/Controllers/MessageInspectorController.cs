/*
 * Debug view of network messages. After services initialise, it subscribes to
 * NetworkService.OnAnyMessage and replays the messages already received, adding one list row per
 * message and keeping each message in messages_. A row's Index is its position in messages_, so
 * selecting a row looks the message up. The details show its public fields, found by reflection,
 * and its raw bytes as hex, decimal and UTF-8 text.
 */
using System.Collections;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Server;


public partial class MessageInspectorController : MonoBehaviour
{
	public TextMeshProUGUI MessageDetails;
	public MessageInspectorListItem ItemRenderer;
	public GameObject ListContentPanel;
	private List<BaseMessage> messages_ = new List<BaseMessage>();

	private IEnumerator Start()
	{
		yield return new WaitForServiceInitialization();

		GlobalServiceLocator.NetworkService.OnAnyMessage += HandleOnAnyMessage;

		foreach (var message in GlobalServiceLocator.NetworkService.GetReceivedMessages())
		{
			HandleOnAnyMessage(message);
		}
	}

	void HandleOnAnyMessage(BaseMessage message)
	{
		GameObject go = GameObject.Instantiate(this.ItemRenderer.gameObject);
		go.GetComponent<RectTransform>().SetParent(this.ListContentPanel.transform, false);
		MessageInspectorListItem listItem = go.GetComponent<MessageInspectorListItem>();
		// Read before the Add below, so the index equals the message's slot in messages_.
		listItem.Index = this.messages_.Count;
		listItem.MessageId = message.MessageType;
		listItem.MessageName = ((MessageType)message.MessageType).ToString();
		listItem.OnItemSelected += HandleOnItemSelected;
		this.messages_.Add(message);
	}

	void HandleOnItemSelected(int index)
	{
		this.MessageDetails.text = GetMessageDetails(index);
	}

	string GetObjectDetails(object obj, int depth = 0)
	{
		StringBuilder sb = new StringBuilder();
		System.Reflection.FieldInfo[] fi = obj.GetType().GetFields();					// Fields only
		foreach (System.Reflection.FieldInfo f in fi)
		{
			// MessageType is already in the header and RawData is printed separately, so both are
			// skipped here.
			if ((f.Name != "MessageType") && (f.Name != "RawData"))
			{
				sb.Append(GetFieldDetails(obj, f, depth));
			}
		}
		return sb.ToString();
	}

	string GetMessageDetails(int index)
	{
		StringBuilder details = new StringBuilder();
		BaseMessage message = messages_[index];
		// Header
		details.Append($"<align=center><b>{((MessageType)message.MessageType).ToString()} ({message.MessageType})</b></align><br>");
		details.Append($"<u><b>Fields</b></u><br>");
		details.Append(GetObjectDetails(message));
		
		string rawBytesHex = System.BitConverter.ToString(message.RawData);
		// BitConverter yields "01-AB-FF"; replacing the dashes and adding the leading "0x" gives
		// "0x01 0xAB 0xFF".
		rawBytesHex = rawBytesHex.Replace("-", " 0x");
		details.Append($"<br><b><u>Raw Bytes (Hex)</b></u><br>0x{rawBytesHex}");

		StringBuilder rawBytesDec = new StringBuilder();
		foreach (byte i in message.RawData)
		{
			rawBytesDec.Append(i.ToString());
			rawBytesDec.Append(' ');
		}
		details.Append($"<br><br><u><b>Raw Bytes (Dec)</b></u><br>{rawBytesDec}");
		details.Append($"<br><br><u><b>Raw Bytes (String)</u></b><br>{System.Text.Encoding.UTF8.GetString(message.RawData)}");
		return details.ToString();
	}

	void OnDestroy()
	{
		// Unsubscribes so the service stops calling into this destroyed component.
		GlobalServiceLocator.NetworkService.OnAnyMessage -= HandleOnAnyMessage;
	}
}
