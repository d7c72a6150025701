// Stand-in for the Unity engine: UI widgets that hold their values, the event system, events and scenes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public float fillAmount = 1;
        public Sprite sprite, overrideSprite;
    }

    public class RawImage : Graphic { }

    public struct Navigation
    {
        public Selectable selectOnDown;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public Navigation navigation;
    }

    /// <summary>
    /// This stub's Button has no onClick event, unlike Unity's Button.
    /// </summary>
    public class Button : Selectable { }

    public class Slider : Selectable
    {
        public float minValue = 0, maxValue = 1;
        float m_value;
        public float value { get => m_value; set => m_value = Mathf.Clamp(value, minValue, maxValue); }
    }

    public class Scrollbar : Selectable
    {
        float m_value;
        public float value { get => m_value; set => m_value = Mathf.Clamp01(value); }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current => FindObjectsOfType<EventSystem>().FirstOrDefault(e => e.enabled);

        public GameObject currentSelectedGameObject { get; private set; }
        /// <summary>
        /// This stub only stores the selection; Unity also sends deselect and select events to the
        /// previous and new objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke()
        {
            foreach (UnityAction a in listeners.ToArray()) a();
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation
    {
        internal string scene;
        public float progress { get; internal set; }
        public bool isDone => progress >= 1;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex => System.Array.IndexOf(Host.BuildScenes, name);
    }

    /// <summary>Loads act at the end of the frame; the new scene starts empty.</summary>
    public static class SceneManager
    {
        internal static string active = "";

        public static Scene GetActiveScene() => new Scene { name = active };
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = Host.BuildScenes[sceneBuildIndex];

        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.pendingAsync = new AsyncOperation { scene = sceneName };
    }
}
