/*
 * Keeps the client's single Cauldron object in step with the server. The constructor registers for
 * CauldronStatus messages, the request methods send messages through the network service, and each
 * status reply overwrites the cauldron fields and fires OnCauldronStatus. The same Cauldron
 * instance is updated in place and passed to listeners every time, and ResetCauldron returns it to
 * its -1 defaults. A flag on the cauldron records whether the latest request came from an expiring
 * cooldown.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Server;
using UnityEngine;

public class CauldronService : ICauldronService
{
	private INetworkService networkService_;
	private CauldronXml.CauldronTiles cauldronXml_;
	private Cauldron cauldron_;
	private float cooldownTimeRemaining_;
	private bool isTimerRunning_;

	public CauldronService(INetworkService networkService)
	{
		networkService_ = networkService;
		networkService_.RegisterCallback(MessageType.CauldronStatus, OnServerCauldronStatus);
		
		cauldron_ = new Cauldron();
	}

	public override Cauldron CurrentCauldron
	{
		get { return cauldron_; }
	}

	public override float CooldownTimeRemaining
	{
		set { cooldownTimeRemaining_ = value; }
		get { return cooldownTimeRemaining_; }
	}
	
	public override bool IsTimerRunning
	{
		set { isTimerRunning_ = value; }
		get { return isTimerRunning_; }
	}

	public override void Load(XmlDocument xmlData)
	{
		cauldronXml_ = xmlData.Deserialize<CauldronXml.CauldronTiles>();
	}

	public override CauldronXml.CauldronTiles CauldronXml
	{
		get { return cauldronXml_; }
	}

	protected void OnServerCauldronStatus(BaseMessage baseMessage)
	{
		var cauldronStatusMessage = (CauldronStatusMessage)baseMessage;
		cauldron_.CauldronType = cauldronStatusMessage.CauldronType;
		cauldron_.Progress = cauldronStatusMessage.Progress;
		cauldron_.ProgressTarget = cauldronStatusMessage.ProgressTarget;
		// This value is derived, not sent by the server: a target of 5 with progress 3 leaves 2.
		cauldron_.DailyPotionsRemaining = cauldron_.ProgressTarget - cauldron_.Progress;
		cauldron_.IsComplete = cauldronStatusMessage.IsCompleted;
		cauldron_.TimeToNextFreePotion = cauldronStatusMessage.CooldownSeconds;
		// Once progress reaches the target but the cauldron is not yet complete, no free-potion
		// countdown applies, so the time is forced to 0. Example: progress 5 of 5, not complete,
		// with 3600 cooldown seconds, gives 0.
		cauldron_.TimeToNextFreePotion = cauldron_.Progress == cauldron_.ProgressTarget && !cauldron_.IsComplete ? 0 : cauldron_.TimeToNextFreePotion;
		cauldron_.Potions = new List<int>(cauldronStatusMessage.AvailablePotions);
		cauldron_.Awards = new List<ProductItem>(cauldronStatusMessage.Awards);
		
		Debug.LogFormat("Cauldron Type: {0} | Progress: {1} | Progress Target: {2} | Daily Potions Remaining: {3} | Is Cauldron Complete: {4} | Next Free Potion: {5}", 
			cauldron_.CauldronType, cauldron_.Progress, cauldron_.ProgressTarget, cauldron_.DailyPotionsRemaining, cauldron_.IsComplete, cauldron_.TimeToNextFreePotion);

		Debug.LogFormat("Potions Available for Purchase: {0}", cauldron_.Potions.Count);
		foreach (var potionId in cauldron_.Potions)
		{
			Debug.LogFormat("  > Potion ID: {0}", potionId);
		}

		if (cauldron_.Awards != null)
		{
			if (cauldron_.Awards.Count > 0)
			{
				foreach (var awardItem in cauldron_.Awards)
				{
					// Removes the first Token award found. The break matters because continuing a
					// foreach after List.Remove throws InvalidOperationException.
					if (awardItem.Type == (int) ProductItem.ProductItemType.Token)
					{
						//we don't care about Tokens for the Cauldron awards
						cauldron_.Awards.Remove(awardItem);
						break;
					}
				}

			}
		}
		
		if (cauldron_.Awards != null)
		{
			if (cauldron_.Awards.Count > 0)
			{
				Debug.LogFormat("Awards: {0}", cauldron_.Awards.Count);
				foreach (var awardItem in cauldron_.Awards)
				{
					if (awardItem.Type != (int)ProductItem.ProductItemType.Token)
					{
						Debug.LogFormat("  > Award Type ({0}) ID ({1}) Quantity ({2})", awardItem.Type, awardItem.Id, awardItem.Quantity);
					}
				}
			}
		}

		// Moves the flag from 1 (cooldown request sent) to 2 (reply received) so listeners can
		// tell this update answered a cooldown request; a value of 0 is left unchanged.
		if (cauldron_.DataUpdatedByCooldownExpFlag == 1)
		{
			cauldron_.DataUpdatedByCooldownExpFlag = 2;
		}

		// This stores the raw cooldown from the message, not the value zeroed above.
		cooldownTimeRemaining_ = cauldronStatusMessage.CooldownSeconds;

		RaiseOnCauldronStatus(cauldron_);
	}


	public override void CauldronComplete()
	{
		networkService_.SendMessage(new Client.Home.CauldronCompleteMessage());
	}	

	public override void RequestCauldronStatus(bool isCooldownRequest = false)
	{
		// The flag is set before sending so the reply handler can tell which kind of request it is
		// answering.
		CurrentCauldron.DataUpdatedByCooldownExpFlag = (uint)(isCooldownRequest ? 1 : 0);
		networkService_.SendMessage(new Client.Home.RequestCauldronStatusMessage());
	}

	public override void PurchasePotion(string eventData)
	{
		// Sends a single purchase message built from eventData and the constant 1.
		networkService_.SendMessage(new Client.Home.PurchaseProductMessage(eventData, 1));
	}

	public override void ResetCauldron()
	{
		// Restores the defaults a new Cauldron starts with, except that the purchase confirmation
		// ids and DataUpdatedByCooldownExpFlag are left untouched.
		cauldron_.CauldronType = -1;
		cauldron_.Progress = -1;
		cauldron_.ProgressTarget = -1;
		cauldron_.DailyPotionsRemaining = -1;
		cauldron_.IsComplete = false;
		cauldron_.TimeToNextFreePotion = -1;
		if (cauldron_.Potions.Count > 0)
		{
			cauldron_.Potions.Clear();
		}
		if (cauldron_.Awards.Count > 0)
		{
			cauldron_.Awards.Clear();
		}    
	}
}
