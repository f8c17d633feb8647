/*
 * Shows a count badge that is hidden whenever Amount is zero or less; the text is capped, so 1500
 * displays as 999.
 */
using TMPro;
using UnityEngine;

public class NotificationBubble : MonoBehaviour
{
	public TextMeshProUGUI TextField;

	public int Amount
	{
		get { return amount_; }
		set
		{
			amount_ = value;
			this.Validate();
		}
	}

	protected static readonly int MaxValue = 999;
	protected int amount_;

	private void Start()
	{
		this.Validate();
	}

	private void Validate()
	{
		this.gameObject.SetActive(this.Amount > 0);
		this.TextField.text = Mathf.Clamp(amount_, 0, MaxValue).ToString();
	}
}
