// Stand-in for Unity Monetization, UnityEngine.Monetization (ads): not supported, no ad is
// shown. Monetization.isSupported is false, no placement is ever ready, GetPlacementContent
// answers null, and showing an ad answers ShowResult.Failed at once.
using System;

namespace UnityEngine.Monetization
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public static class Monetization
    {
        /// False: ads are not supported here.
        public static bool isSupported { get { return false; } }

        /// No placement is ever ready.
        public static bool IsReady(string placementId) { return false; }

        /// No content: answers null.
        public static PlacementContent GetPlacementContent(string placementId) { return null; }
    }

    public class PlacementContent
    {
        public PlacementContent(string placementId) { this.placementId = placementId; }

        public string placementId { get; private set; }
    }

    public class ShowAdPlacementContent : PlacementContent
    {
        public ShowAdPlacementContent(string placementId) : base(placementId) { }

        /// The server-side-verification id the game attaches to the ad.
        public string gamerSid { get; set; }

        /// No ad is shown: the callback answers ShowResult.Failed at once.
        public void Show(Action<ShowResult> finishCallback = null)
        {
            if (finishCallback != null) finishCallback(ShowResult.Failed);
        }
    }
}
