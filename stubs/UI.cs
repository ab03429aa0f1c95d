// Stand-in for Unity's UI, event system and scene manager (the host, not rebuilt), and for the ad
// SDK (a service, not rebuilt): ad requests are printed.
using System;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        private void OnEnable() => current = this;

        /// <summary>The host says whether a touch began over a UI element.</summary>
        public bool IsPointerOverGameObject(int pointerId) => Input.touchCount > 0 && Input.overUI;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>Loading destroys the current objects and builds the new scene with the builder the
    /// host registered (Engine.AddScene); a scene with none becomes the active, empty scene.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);

        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}

public static class SDK
{
    public static bool show = true;

    public static void OnShowAd(int index) => Console.WriteLine("SDK: ad " + index + " requested");
}
