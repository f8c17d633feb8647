using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The account info panel in the main lobby which shows currency and username.
/// </summary>
public class AccountInfoController : UIController
{
    /// <summary>Label that displays the account name</summary>
    public TextMeshProUGUI accountNameLabel;
    /// <summary>Label that shows the number of Town/paid currency the user has</summary>
    public TextMeshProUGUI paidCurrencyLabel;
    /// <summary>Label that shows the number of merit/free currency the user has</summary>
    public TextMeshProUGUI freeCurrencyLabel;
    /// <summary>Button showing the lobby icon</summary>
    public Button lobbyIconButton;

    /// <summary>
    /// Use this for initialization.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();
        // setup our local event listeners
        GlobalServiceLocator.UserService.OnUserInformationChanged += HandleOnUserInformationChanged;
        GlobalServiceLocator.UserService.OnCurrencyUpdated += HandleOnCurrencyUpdated;

        HandleOnUserInformationChanged(GlobalServiceLocator.UserService.UserInfo);
    }

	private void OnEnable()
	{
		// On first activation, services may not be ready yet; Start fills the labels after
		// initialization instead.
		if (GlobalServiceLocator.IsReady)
		{
			HandleOnUserInformationChanged(GlobalServiceLocator.UserService.UserInfo);
		}
	}

    /// <summary>
    /// Unsubscribing stops the service from calling into a destroyed object. If Start never
    /// subscribed, removing the handlers has no effect.
    /// </summary>
    private void OnDestroy()
    {
        // teardown our local event listeners
        GlobalServiceLocator.UserService.OnUserInformationChanged -= HandleOnUserInformationChanged;
        GlobalServiceLocator.UserService.OnCurrencyUpdated -= HandleOnCurrencyUpdated;
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void HandleOnCurrencyUpdated(CurrencyType currencyType, int currencyAmount)
    {
        switch (currencyType)
        {
            case CurrencyType.TownPoints:
                paidCurrencyLabel.SetText(currencyAmount.ToString());
                break;
            case CurrencyType.MeritPoints:
                freeCurrencyLabel.SetText(currencyAmount.ToString());
                break;
            // Other currency types are logged and otherwise ignored.
            default:
                Debug.LogWarningFormat("Unrecognized currencyType: {0}", currencyType);
                break;
        }
    }

    private void HandleOnUserInformationChanged(UserInformation info)
    {
        // A null username means user info is not loaded yet, so the labels are left as they are.
        if (info.Username == null)
            return;
        // Expects entries for both currency types.
        freeCurrencyLabel.SetText(info.CurrencyTotal[CurrencyType.MeritPoints].ToString());
        paidCurrencyLabel.SetText(info.CurrencyTotal[CurrencyType.TownPoints].ToString());
        accountNameLabel.SetText(info.Username);
    }
}
