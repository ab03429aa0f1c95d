using UnityEngine;

namespace WellaZo
{
    /// <summary>
    /// The switch, set in the scene, for the features that need outside services (sharing, the
    /// watch-ad button).
    /// </summary>
    public class PremiumFeaturesManager : MonoBehaviour
    {
        public static PremiumFeaturesManager Instance { get; private set; }

        public bool enablePremiumFeatures;

        private void Awake()
        {
            Instance = this;
        }
    }
}
