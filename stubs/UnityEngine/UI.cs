// Stand-in for Unity's UI and event system: the components and handlers the app's scripts use.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = string.Empty;
        public Color color = new Color(0.2f, 0.2f, 0.2f);

        public float preferredHeight => (text ?? string.Empty).Split('\n').Length * 40f;
    }

    public class Image : Component
    {
        public Color color = Color.white;
    }

    public class InputField : Component
    {
        public string text = string.Empty;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    // the scripts name this namespace and use nothing in it
    public static class SceneManager
    {
    }
}
