/*
 * Abstract contract for the cauldron service, whose status event implementations fire through
 * RaiseOnCauldronStatus.
 */
using System;
using System.Xml;
using BMG;
using Server;
using UnityEngine;
using Random = System.Random;

public abstract class ICauldronService : ILoaded<XmlDocument>
{
	
	/// <summary>
	/// The empty default handler lets the event be raised with no subscribers. C# only lets the
	/// declaring class invoke an event, which is why the public Raise helper exists.
	/// </summary>
	public event Action<Cauldron> OnCauldronStatus = delegate { };
	
	public abstract Cauldron CurrentCauldron { get; }

	public abstract void Load(XmlDocument xmlData);

	public abstract void CauldronComplete();

	public abstract void RequestCauldronStatus(bool isCooldownRequest = false);

	public abstract void PurchasePotion(string eventData);

	public abstract CauldronXml.CauldronTiles CauldronXml { get; }
	
	public abstract void ResetCauldron();
	
	public abstract float CooldownTimeRemaining { get; set; }
	
	public abstract bool IsTimerRunning { get; set; }
	
	public void RaiseOnCauldronStatus(Cauldron cauldron)
	{
		OnCauldronStatus(cauldron);
	}
}
