using UnityEngine;

namespace WellaZo
{
    /// <summary>
    /// The buttons' links and click sound.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Not readonly, so these links can be replaced at run time before a button opens them.
        /// </summary>
        public static string RateAppUrl = "market://details?id=com.example.lanehopper";
        public static string TwitterUrl = "https://twitter.com/example";
        public static string FacebookUrl = "https://www.facebook.com/example";

        public static void RateApp()
        {
            Application.OpenURL(RateAppUrl);
        }

        public static void OpenTwitterPage()
        {
            Application.OpenURL(TwitterUrl);
        }

        public static void OpenFacebookPage()
        {
            Application.OpenURL(FacebookUrl);
        }

        public static void ButtonClickSound()
        {
            // Needs SoundManager's Awake to have run; until then Instance is null and this throws.
            SoundManager.Instance.PlaySound(SoundManager.Instance.button);
        }
    }
}
