/*
 * Message inspector row: write-only properties fill its two labels, and a click reports Index
 * through OnItemSelected, which defaults to a no-op.
 */
using System;

using UnityEngine;
using UnityEngine.UI;


// List item for the message inspector.
public class MessageInspectorListItem : MonoBehaviour 
{
	public Text MessageIdElement;                  
	public Text MessageNameElement;                
	public int Index;
	public Action<int> OnItemSelected = (a) => { };

	public int MessageId
	{
		set { this.MessageIdElement.text = value.ToString(); }
	}

	public string MessageName
	{
		set { this.MessageNameElement.text = value; }
	}

	public void HandleClicked()
	{
		this.OnItemSelected(this.Index);
	}
}
