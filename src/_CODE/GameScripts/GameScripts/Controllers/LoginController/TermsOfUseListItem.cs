/*
 * List item that writes its string data into its text field whenever data is set.
 */
using TMPro;
using UnityEngine;

public class TermsOfUseListItem : ListItem<string>
{
	public TextMeshProUGUI TermsText;
	
	void Start()
	{
	}

	protected override void OnDataSet(string data)
	{
		TermsText.SetText(data);
	}
}
