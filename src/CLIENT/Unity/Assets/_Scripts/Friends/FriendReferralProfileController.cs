/*
 * Chooses which of five referral panels to show from the user's premium status, games played and
 * number of owned referral codes, fills that panel with localized text, and handles its buttons.
 * OnEnable does nothing until GlobalServiceLocator is ready; after that it runs Initialize and
 * subscribes to account-flag and referral-code events, which run Initialize again. Initialize must
 * compute eligibility before choosing a panel, because ShowPanelForStatus reads the cached premium
 * flag, games count and eligibility. Typing the agreement phrase moves to the request-codes panel.
 * Request buttons disable themselves and call RequestReferralCodes, and a later codes-updated
 * event redraws the view.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FriendReferralProfileController : UIController
{
    /// <summary>
    /// ShowPanel activates only the element whose index equals a PanelView value, so the array
    /// order must match the enum order.
    /// </summary>
    public GameObject[] Panels;
	public TMP_InputField inputField;

	[Header("Non Premium Panel")]
	public TextMeshProUGUI nonPremiumHeader;
	public TextMeshProUGUI nonPremiumBlurb;
	public TextMeshProUGUI nonPremiumWarning;
	public TextMeshProUGUI nonPremiumBuyButtonLabel;

	[Header("Premium NonQualified Panel")]
	public TextMeshProUGUI premiumNonQualifiedHeader;
	public TextMeshProUGUI premiumNonQualifiedBlurb;
	public TextMeshProUGUI premiumNonQualifiedBlurb2;
	public TextMeshProUGUI premiumNonQualifiedWarning;

	[Header("Premium Qualified Agreement Panel")]
	public TextMeshProUGUI premiumQualifiedAgreementHeader;
	public TextMeshProUGUI premiumQualifiedAgreementBlurb;
	public TextMeshProUGUI premiumQualifiedAgreementAppleWarning;
	public TextMeshProUGUI premiumQualifiedAgreementWarning;
	public TextMeshProUGUI premiumQualifiedAgreementBlurb3;
	public TextMeshProUGUI premiumQualifiedAgreementInputPlaceholder;
	public TextMeshProUGUI premiumQualifiedAgreementAgreeButtonLabel;

	[Header("Premium Request Codes Panel")]
	public TextMeshProUGUI premiumRequestCodesHeader;
	public TextMeshProUGUI premiumRequestCodesBlurb;
	public TextMeshProUGUI premiumRequestCodesWarning;
	public TextMeshProUGUI premiumRequestCodesButtonLabel;

	[Header("Premium Owned Codes Panel")]
	public TextMeshProUGUI notice1;
	public TextMeshProUGUI notice2;
	public TextMeshProUGUI col1Header;
	public TextMeshProUGUI col2Header;
	public TextMeshProUGUI col3Header;
	public TextMeshProUGUI col4Header;
	public TextMeshProUGUI noMoreCodesBlurb;
	public TextMeshProUGUI codesAvailableBlurb;
	public TextMeshProUGUI requestCodesButtonLabel;

	[Header("Buttons and Game Objects")]
	public Button requestCodesButton;
	public Button requestMoreCodesButton;
	public GameObject NoMoreCodesPanel;
	public GameObject CodesAvailablePanel;
	
	/// <summary>
	/// Cached by SetEligibilityForCodes and read by ShowPanelForStatus and
	/// SetPremiumOwnedCodesText.
	/// </summary>
	private bool m_isPremiumUser;
	private bool m_isEligibleForCodes;
	private int m_codesAmount;
	private int m_gamesPlayed;

	/// <summary>
	/// The integer value of each member is used as an index into Panels.
	/// </summary>
	private enum PanelView
	{
		DefaultNonPremium,
		PremiumNonQualified,
		PremiumQualifiedAcceptTerms,
		PremiumQualifiedRequestCodes,
		PremiumQualifiedOwnedCodesList,
	}

	/// <summary>
	/// Start only waits for services. Setting up the panels happens in OnEnable, which skips
	/// everything if the services are not ready yet.
	/// </summary>
	public IEnumerator Start()
	{
        yield return new WaitForServiceInitialization();
	}
	
	
	
	private void OnEnable()
	{
        if(!GlobalServiceLocator.IsReady)
            return;

        Initialize();
        
        // Unsubscribing first means repeated OnEnable calls never leave the handlers attached
        // twice.
        RemoveListeners();
        GlobalServiceLocator.UserService.OnAccountFlagsChanged += HandleOnAccountFlagsChanged;
        GlobalServiceLocator.UserService.OnFriendReferralCodesUpdated += HandleOnFriendReferralCodesUpdated;
	}

	
	private void OnDisable()
	{
		RemoveListeners();
	}

	private void OnDestroy()
	{
		RemoveListeners();
	}

	
	/// <summary>
	/// Removing a handler that was never added has no effect on a C# event, so OnDisable and
	/// OnDestroy can both call this.
	/// </summary>
	private void RemoveListeners()
	{
		GlobalServiceLocator.UserService.OnAccountFlagsChanged -= HandleOnAccountFlagsChanged;
		GlobalServiceLocator.UserService.OnFriendReferralCodesUpdated -= HandleOnFriendReferralCodesUpdated;
	}

	
	private void Initialize()
	{
		SetEligibilityForCodes();
		ShowPanelForStatus();
	}


	private void HandleOnAccountFlagsChanged(UserAccountFlags accountFlags)
	{
		Initialize();
	}

	
	private void HandleOnFriendReferralCodesUpdated()
	{
		Initialize();
	}


	/// <summary>
	/// Fills the cached fields. Non-premium, restricted and trial users are never eligible. Other
	/// users are eligible if any tier matches: 10+ games with 0 codes, 25+ with ≤5, 50+ with ≤10,
	/// 100+ with ≤15, or 250+ with ≤20. For example, 30 games with 4 codes matches the 25 tier, but
	/// 30 games with 6 codes matches no tier.
	/// </summary>
	private void SetEligibilityForCodes()
	{
		m_isPremiumUser = GlobalServiceLocator.UserService.IsPremiumUser();
		m_gamesPlayed = GetTotalGamesPlayedForRaF();
		m_codesAmount = GlobalServiceLocator.UserService.ReferralCodes.Count;
		if (!m_isPremiumUser)
		{
			m_isEligibleForCodes = false;
			return;
		}

		if (GlobalServiceLocator.UserService.IsRestrictedUser() || GlobalServiceLocator.UserService.AccountFlags.IsTrial)
		{
			m_isEligibleForCodes = false;
			return;
		}
		
		// Default to not eligible, so that falling through every tier leaves it false.
		m_isEligibleForCodes = false;
		if (m_gamesPlayed >= 10 && m_codesAmount <= 0)
		{
			m_isEligibleForCodes = true;
		}
		else if (m_gamesPlayed >= 25 && m_codesAmount <= 5)
		{
			m_isEligibleForCodes = true;
		}
		else if (m_gamesPlayed >= 50 && m_codesAmount <= 10)
		{
			m_isEligibleForCodes = true;
		}
		else if (m_gamesPlayed >= 100 && m_codesAmount <= 15)
		{
			m_isEligibleForCodes = true;
		}
		else if (m_gamesPlayed >= 250 && m_codesAmount <= 20)
		{
			m_isEligibleForCodes = true;
		}
	}


	/// <summary>
	/// Adds general games played to the ranked games and leaves of every ranked entry. For example,
	/// 40 general games plus entries (12 games + 1 leave) and (5 + 0) gives 58. A null or empty map
	/// adds nothing.
	/// </summary>
	private int GetTotalGamesPlayedForRaF()
	{
		int uniteGames = GlobalServiceLocator.UserService.Statistics.GamesPlayed;
		int rqGames = 0;
		if (GlobalServiceLocator.UserService.RankedInfoMap != null && GlobalServiceLocator.UserService.RankedInfoMap.Count > 0)
		{
			foreach (RankedInformation ri in GlobalServiceLocator.UserService.RankedInfoMap.Values)
			{
				int rqGamesPerPlaylist = ri.RankedGamesCareerPlayed() + ri.CareerLeaves;
				rqGames += rqGamesPerPlaylist;
			}
		}
		return uniteGames + rqGames;
	}


	/// <summary>
	/// Non-premium users get DefaultNonPremium. Premium users under 10 games get
	/// PremiumNonQualified. Premium users with 10+ games and no codes get the agreement panel, and
	/// those with codes get the owned list. Restricted or trial status only affects the sub-panels
	/// of the owned list, not which panel is shown.
	/// </summary>
	private void ShowPanelForStatus()
	{
		if (m_isPremiumUser)
		{
			if (m_gamesPlayed >= 10)
			{
				bool hasCodesAvailable = GlobalServiceLocator.UserService.ReferralCodes.Count >= 1;
                if (!hasCodesAvailable)
                {
					ShowPanel((int)PanelView.PremiumQualifiedAcceptTerms);
				}
				else
				{
					ShowPanel((int)PanelView.PremiumQualifiedOwnedCodesList);
					// Exactly one of these two sub-panels is active, depending on eligibility.
					NoMoreCodesPanel.SetActive(!m_isEligibleForCodes);
					CodesAvailablePanel.SetActive(m_isEligibleForCodes);
					if (requestMoreCodesButton.isActiveAndEnabled)
					{
						requestMoreCodesButton.interactable = m_isEligibleForCodes;
					}
				}
			}
			else
			{
				ShowPanel((int)PanelView.PremiumNonQualified);
			}
		}
		else
		{
			ShowPanel((int)PanelView.DefaultNonPremium);
		}
	}

	
	/// <summary>
	/// Hides every panel except the requested one, then writes that panel's localized text.
	/// PremiumQualifiedRequestCodes is only reached from HandleClickAgreeSubmit.
	/// </summary>
	private void ShowPanel(int panelIndex)
	{
		for (int i = 0; i < Panels.Length; i++)
		{
			Panels[ i ].SetActive( i == panelIndex );
		}

		switch (panelIndex)
		{
			case (int)PanelView.DefaultNonPremium:
				SetNonPremiumText();
				break;
			
			case (int)PanelView.PremiumNonQualified:
				SetPremiumNonQualifiedText();
				break;
			
			case (int)PanelView.PremiumQualifiedAcceptTerms:
				SetPremiumQualifiedAgreementText();
				break;
			
			case (int)PanelView.PremiumQualifiedRequestCodes:
				SetPremiumRequestCodesText();
				break;
			
			case (int)PanelView.PremiumQualifiedOwnedCodesList:
				SetPremiumOwnedCodesText();
				break;
			
			// An index outside the enum also leaves every panel hidden, because no element matched
			// in the loop above.
			default:
				Debug.LogWarningFormat("Unrecognized panelIndex: {0}", panelIndex);
				break;
		}
	}

	private void SetNonPremiumText()
	{
		string friendReferrals = l10n( "GUI_FRIENDS_REFERRALS" );
		string nonPremiumBlurb = l10n( "GUI_FRIENDS_REFERRALS_NON_PREMIUM_BLURB" );
		string appleWarningBlurb = l10n( "GUI_FRIENDS_REFERRALS_WARNING_APPLE_BLURB" );
		string upgradeToPremium = l10n( "GUI_FRIENDS_REFERRALS_UPGRADE" );
		
		this.nonPremiumHeader.SetText( friendReferrals );
		this.nonPremiumBlurb.SetText( nonPremiumBlurb );
		this.nonPremiumWarning.SetText( appleWarningBlurb );
		this.nonPremiumBuyButtonLabel.SetText( upgradeToPremium );
	}

	private void SetPremiumNonQualifiedText()
	{
		string friendReferrals = l10n( "GUI_FRIENDS_REFERRALS" );
		// The first blurb reuses the same text as the non-premium panel.
		string nonPremiumBlurb = l10n( "GUI_FRIENDS_REFERRALS_NON_PREMIUM_BLURB" );
		string premiumNonQualifiedBlurb = l10n( "GUI_FRIENDS_REFERRALS_PREMIUM_NONQUALIFIED_BLURB" );
		string appleWarningBlurb = l10n( "GUI_FRIENDS_REFERRALS_WARNING_APPLE_BLURB" );

		this.premiumNonQualifiedHeader.SetText( friendReferrals );
		this.premiumNonQualifiedBlurb.SetText( nonPremiumBlurb );
		this.premiumNonQualifiedBlurb2.SetText( premiumNonQualifiedBlurb );
		this.premiumNonQualifiedWarning.SetText( appleWarningBlurb );
	}

	private void SetPremiumQualifiedAgreementText()
	{
		string friendReferrals = l10n( "GUI_FRIENDS_REFERRALS" );
		string getFirstRaFCode = l10n( "GUI_FRIENDS_REFERRALS_PREMIUM_QUALIFIED_BLURB" );
		string appleWarningBlurb = l10n( "GUI_FRIENDS_REFERRALS_WARNING_APPLE_BLURB" );
		string iAgreeBlurb = l10n( "GUI_FRIENDS_REFERRALS_PREMIUM_QUALIFIED_BLURB2" );
		string typeIAgree = l10n( "GUI_FRIENDS_REFERRALS_TYPE_I_AGREE" );
		string enterIAgree = l10n( "GUI_FRIENDS_REFERRALS_ENTER_I_AGREE" );
		string submit = l10n( "GUI_SUBMIT" );
		
		this.premiumQualifiedAgreementHeader.SetText( friendReferrals );
		this.premiumQualifiedAgreementBlurb.SetText( getFirstRaFCode );
		this.premiumQualifiedAgreementAppleWarning.SetText( appleWarningBlurb );
		this.premiumQualifiedAgreementWarning.SetText( iAgreeBlurb );
		this.premiumQualifiedAgreementBlurb3.SetText( typeIAgree );
		this.premiumQualifiedAgreementInputPlaceholder.SetText( enterIAgree );
		this.premiumQualifiedAgreementAgreeButtonLabel.SetText( submit );
	}

	private void SetPremiumRequestCodesText()
	{
		string friendReferrals = l10n( "GUI_FRIENDS_REFERRALS" );
		string canNowRequest = l10n( "GUI_FRIENDS_REFERRALS_CAN_NOW_REQUEST_BLURB" );
		string appleWarningBlurb = l10n( "GUI_FRIENDS_REFERRALS_WARNING_APPLE_BLURB" );
		string requestCodes = l10n( "GUI_FRIENDS_REFERRALS_REQUEST_CODES" );
		
		this.premiumRequestCodesHeader.SetText( friendReferrals );
		this.premiumRequestCodesBlurb.SetText( canNowRequest );
		this.premiumRequestCodesWarning.SetText( appleWarningBlurb );
		this.premiumRequestCodesButtonLabel.SetText( requestCodes );
	}

	/// <summary>
	/// Column headers are static. notice1 counts down to the next games threshold and notice2 shows
	/// the number of friends referred. The local notice1 and notice2 strings hide the fields of the
	/// same name, so the fields are reached through this.
	/// </summary>
	private void SetPremiumOwnedCodesText()
	{	
		string notice1 = l10n( "GUI_FRIENDS_REFERRALS_NOTICE_1" );
		string notice2 = l10n( "GUI_FRIENDS_REFERRALS_NOTICE_2" );
		string noMoreCodes = l10n( "GUI_FRIENDS_REFERRALS_NO_MORE_CODES" );
		string headerCol1 = l10n( "GUI_FRIENDS_REFERRALS_HEADER_COL_1" );
		string headerCol2 = l10n( "GUI_FRIENDS_REFERRALS_HEADER_COL_2" );
		string headerCol3 = l10n( "GUI_FRIENDS_REFERRALS_HEADER_COL_3" );
		string headerCol4 = l10n( "GUI_FRIENDS_REFERRALS_HEADER_COL_4" );
		string codeInstructions = l10n( "GUI_FRIENDS_REFERRALS_CODE_INSTRUCTIONS" );
		string requestMoreBlurb = l10n( "GUI_FRIENDS_REFERRALS_REQUEST_MORE_BLURB" );
		string requestCodes = l10n( "GUI_FRIENDS_REFERRALS_REQUEST_CODES" );
		
		this.col1Header.SetText( headerCol1 );
		this.col2Header.SetText( headerCol2 );
		this.col3Header.SetText( headerCol3 );
		this.col4Header.SetText( headerCol4 );

		int friendsReferred = GlobalServiceLocator.UserService.Statistics.FriendsReferred;
		// These thresholds match the eligibility tiers. For example, 37 games selects 50, so %x%
		// becomes 13. At 250 or more games the value stays -1 and the no-more-codes text is shown
		// instead.
		int nextRequestGates = -1;
		if (m_gamesPlayed < 25)
		{
			nextRequestGates  = 25;
		}
		else if (m_gamesPlayed < 50)
		{
			nextRequestGates  = 50;
		}
		else if (m_gamesPlayed < 100)
		{
			nextRequestGates  = 100;
		}
		else if (m_gamesPlayed < 250)
		{
			nextRequestGates  = 250;
		}
		else
		{
			nextRequestGates  = -1;
		}

		if (nextRequestGates != -1)
		{
			this.notice1.SetText(notice1.Replace("%x%", (nextRequestGates - m_gamesPlayed).ToString()));
		}
		else
		{
			this.notice1.SetText(noMoreCodes);
		}
		
		this.notice2.SetText( notice2.Replace("%x%", friendsReferred.ToString()) );
		this.noMoreCodesBlurb.SetText( codeInstructions );
		this.codesAvailableBlurb.SetText( requestMoreBlurb );
		this.requestCodesButtonLabel.SetText( requestCodes );
	}
	
	
	
	/// <summary>
	/// On Steam this opens the Steam link popup; on other platforms it opens the shop's premium
	/// popup.
	/// </summary>
	public void HandleClickPremiumBuy()
	{
		PlaySound("Sound/Common/ClickSound");
		
		if( ApplicationController.ApplicationContext.IsSteamPlatform() )
		{
			GlobalServiceLocator.SteamService.ShowSteamLinkPopup(true);
		}
		else
		{
			GlobalServiceLocator.ShopService.ShowPremiumPopup();
		}
	}

	
	public void HandleClickAgreeSubmit()
	{
		if (inputField != null)
		{
			// The text is trimmed and lowercased, so " I Agree " is accepted. Any other text, or a
			// missing input field, only plays the error sound and stays on the panel.
			if (inputField.text.Trim().ToLower() == "i agree")
			{
				PlaySound("Sound/Common/ClickSound");
				ShowPanel((int)PanelView.PremiumQualifiedRequestCodes);

				// The button is re-enabled here because HandleClickRequestCodes leaves it
				// non-interactable.
				if (requestCodesButton.isActiveAndEnabled)
				{
					requestCodesButton.interactable = true;
				}
			}
			else
			{
				PlaySound("Sound/Common/Error");
			}
		}
		else
		{
			PlaySound("Sound/Common/Error");
		}
	}

	
	public void HandleClickRequestCodes()
	{
		PlaySound("Sound/Common/ClickSound");
		// Disabled so that repeated clicks cannot send duplicate requests. It becomes interactable
		// again the next time the agreement is submitted.
		requestCodesButton.interactable = false;
		GlobalServiceLocator.UserService.RequestReferralCodes();
	}

	
	public void HandleClickRequestMoreCodes()
	{
		PlaySound("Sound/Common/ClickSound");
		// ShowPanelForStatus later sets this button's interactable state from eligibility.
		requestMoreCodesButton.interactable = false;
		GlobalServiceLocator.UserService.RequestReferralCodes();
	}
}
