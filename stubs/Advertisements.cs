// Stand-in for the ads plugin, not the plugin: it prints what it shows, has an interstitial ready,
// and answers every rewarded video as watched to the end (see README).
using System;
using UnityEngine.Events;

namespace UnityEngine.Advertisements
{
    public class Advertisements
    {
        public static Advertisements Instance { get; } = new Advertisements();

        public bool IsInterstitialAvailable() { return true; }
        public void ShowInterstitial() { Console.WriteLine("Interstitial ad shown"); }

        public void ShowRewardedVideo(UnityAction<bool, string> completeMethod)
        {
            Console.WriteLine("Rewarded video shown");
            completeMethod(true, "stand-in");
        }
    }
}
