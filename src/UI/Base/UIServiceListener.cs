using System;
using UnityEngine;

public class UIServiceListener
{
	/// <summary>
	/// Waits to call a setup function until after services have all been initialized.
	/// </summary>
	/// <param name="setUp"></param>
	protected void InitializeListeners(Action setUp)
	{
		if(GlobalServiceLocator.ApplicationService.IsServiceInitializationComplete)
		{
			setUp();
		}
		else
		{
			// The closure is declared before it is assigned so it can remove itself from the event
			// on first call. That way setUp runs only once.
			Action closure = null;
			closure = () => 
			{
				GlobalServiceLocator.ApplicationService.OnServicesInitialized -= closure;
				setUp();
			};
			GlobalServiceLocator.ApplicationService.OnServicesInitialized += closure;
		}
	}
}
