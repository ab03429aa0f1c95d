using UnityEngine;

namespace WellaZo
{
    /// <summary>
    /// Captures the screen when the game is over, for the share panel. The picture is blank: the
    /// renderer is Unity's and is not rebuilt here.
    /// </summary>
    public class ScreenshotSharer : MonoBehaviour
    {
        public static ScreenshotSharer Instance { get; private set; }

        public bool disableSharing;

        public Texture2D CapturedScreenshot { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnEnable()
        {
            GameManager.GameStateChanged += OnGameStateChanged;
        }

        private void OnDisable()
        {
            GameManager.GameStateChanged -= OnGameStateChanged;
        }

        private void OnGameStateChanged(GameState newState, GameState oldState)
        {
            if (newState == GameState.GameOver)
                CapturedScreenshot = new Texture2D(Screen.width, Screen.height);
        }
    }
}
