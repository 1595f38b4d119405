/*
 * Stand-in for Unity's UI and event-system types that the game uses, and the namespaces it
 * imports. Nothing is drawn; the host reads these components to print the screen.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);

        /// <summary>A placeholder sprite has no pixel size, so the size stays as it is.</summary>
        public void SetNativeSize()
        {
        }
    }

    public class Text : MonoBehaviour
    {
        public string text;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Button : MonoBehaviour
    {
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

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The game loads no other scene; the type keeps the imported namespace.</summary>
    public static class SceneManager
    {
    }
}

namespace AOT
{
    /// <summary>Marks a method that native code calls back; the type keeps the imported namespace.</summary>
    public sealed class MonoPInvokeCallbackAttribute : System.Attribute
    {
        public MonoPInvokeCallbackAttribute(System.Type type)
        {
        }
    }
}
