// Stand-in for the engine's UI, event system and scene manager (UnityEngine.UI,
// UnityEngine.EventSystems, UnityEngine.SceneManagement): plain state that the player prints.
using System;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
        public RectTransform rectTransform = new RectTransform();
    }

    public class RawImage : Behaviour
    {
        public Texture texture;
    }

    /// <summary>
    /// The player clicks a button only while it is active in the hierarchy and interactable.
    /// </summary>
    public class Button : Behaviour
    {
        public bool interactable = true;
        internal Action onClick;
    }

    public class Outline : Behaviour
    {
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// A pointer press lands on the world, never on the UI; the last clicked button is selected.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        public GameObject currentSelectedGameObject { get; internal set; }

        private void OnEnable()
        {
            current = this;
        }

        public bool IsPointerOverGameObject()
        {
            return false;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return false;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene is loaded at the start of the next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }
    }
}
