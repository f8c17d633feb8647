using UnityEngine;

/// <summary>
/// When the panel is enable, check if the screen is big and update
/// the animator to show the right animation.
/// </summary>
public class JudgementPanelController : MonoBehaviour
{
    private Animator animator_;

    /// <summary>
    /// Runs on every enable, so the animator flag follows the platform each time. An object with no
    /// animator is skipped.
    /// </summary>
    private void OnEnable() {

        bool isBigScene = !GlobalServiceLocator.ApplicationService.IsMobilePlatform;

        animator_ = GetComponent<Animator>();

        if( animator_){
            animator_.SetBool("isBigScene", isBigScene);
        }


    }
}
