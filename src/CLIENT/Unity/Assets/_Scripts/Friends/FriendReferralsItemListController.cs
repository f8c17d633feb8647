/*
 * Copies UserService.ReferralCodes into a sorted list and passes it, with the item template, to
 * the base list controller. The list is rebuilt whenever the codes update while it is enabled, and
 * cleared when it is disabled.
 */
using System.Collections;
using System.Collections.Generic;

public class FriendReferralsItemListController : ListController<FriendReferral>
{
    private List<FriendReferral> data_ = new List<FriendReferral>();
    public FriendReferralCodeListItem FriendReferralCodeListItemTemplate;
    
    
    public IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();
    }


    private void OnEnable()
    {
        BuildFriendReferralCodesList();
        
        RemoveListeners();
        GlobalServiceLocator.UserService.OnFriendReferralCodesUpdated += HandleOnFriendReferralCodesUpdated;
    }
    
    
    private void OnDisable()
    {
        RemoveListeners();
        Clear();
    }
    
    private void OnDestroy()
    {
        RemoveListeners();
    }
    
    
    private void RemoveListeners()
    {
        GlobalServiceLocator.UserService.OnFriendReferralCodesUpdated -= HandleOnFriendReferralCodesUpdated;
    }
    
    
    private void HandleOnFriendReferralCodesUpdated()
    {
        BuildFriendReferralCodesList();
    }
    
    
    private void BuildFriendReferralCodesList()
    {
        // Cleared before each rebuild so earlier codes are not added again.
        data_.Clear();
        
        foreach (FriendReferral fr in GlobalServiceLocator.UserService.ReferralCodes)
        {
            data_.Add(fr);
        }
        
        SortCodes();
        
        base.SetListData(data_, FriendReferralCodeListItemTemplate);
        // Scrolling waits until the end of the frame, so the new items are laid out before the
        // scrollbar is set to 1.
        StartCoroutine(ScrollToTop());
    }
    
    private System.Collections.IEnumerator ScrollToTop()
    {
        yield return new UnityEngine.WaitForEndOfFrame();
        scrollBar.value = 1f;
    }

    private void SortCodes()
    {
        // Sorts by Status descending (b is compared to a), then by Code ascending, ignoring case.
        // For example, equal statuses put "abc" before "ABD".
        data_.Sort((a, b) => {
            int statusComparison = b.Status.CompareTo(a.Status);
            if (statusComparison != 0)
                return statusComparison;
            
            return string.Compare(a.Code, b.Code, true);
        });
    }
}
