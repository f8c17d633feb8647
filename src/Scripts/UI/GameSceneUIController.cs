/*
 * Adds game-scene behaviour on top of the base UI controller. Once services are ready, it starts
 * the base setup and hooks the burger menu's leave action. It sorts the target list after each
 * repopulation and opens or closes the last will. It also moves panels out of the way of the
 * on-screen keyboard.
 */
using System.Collections;
using UnityEngine;

public class GameSceneUIController : BaseGameSceneUIController 
{
    
    #region Serialized Members
    
    [Header("Burger")]
    
    public BurgerMenuController BurgerMenu;
    
	#endregion
    
	protected override IEnumerator Start()
	{
        // The base Start is launched as its own coroutine, so the leave-game listener is attached
        // right away instead of after the base setup finishes.
        yield return new WaitForServiceInitialization();
        
        base.StartCoroutine(base.Start());
        
        // Setup burger menu listeners.
        BurgerMenu.OnLeaveGame.AddListener(HandleLeaveGame);
    }
	
    protected override void PopulateTargetMenu()
    {
        base.PopulateTargetMenu();
        
        // Sort target list.
        TargetMenuController.SortList();
    }
    
	public override void HandleClickLastWill()
    {
        PlaySound("Sound/Common/ClickSound");
        
        // The will counts as open only if it exists, is active both itself and in the hierarchy,
        // and is not closed; every other case reopens it.
        if (MyLastWill != null && MyLastWill.gameObject.activeInHierarchy && MyLastWill.gameObject.activeSelf && !MyLastWill.IsClosed) {
            MyLastWill.Close(true);
        }
        else {
            OpenLastWill();
        }
    }
    
    public void HandleKeyboardOpened(Rect area)
    {
        RoleDetailsPanel.gameObject.SetActive(false);

	    // The target menu's height shrinks by the keyboard height, and chat and the single target
	    // menu are lifted by the same amount. HandleKeyboardClosed sets all three back to zero, so
	    // the two methods must change the same fields.
	    TargetMenuPanel.sizeDelta = new Vector2(0, -area.height);
	    
	    ChatPanel.anchoredPosition = new Vector2(0, area.height);
        
        SingleTargetMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, area.height);
    }

	public void HandleKeyboardClosed()
	{
        RoleDetailsPanel.gameObject.SetActive(true);
        
		TargetMenuPanel.sizeDelta = new Vector2(0, 0);
	    
	    ChatPanel.anchoredPosition = new Vector2(0, 0);
        
        SingleTargetMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
	}
}
