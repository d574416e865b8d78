// Stand-in for the Unity engine: objects, components, Awake and OnDestroy; no scene.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static implicit operator bool(Object exists) => exists is not null;

        public static GameObject Instantiate(GameObject original)
        {
            var clone = new GameObject(original.name + "(Clone)");
            // The shallow copy shares the original's lists and ItemData, unlike Unity, which
            // copies serialized fields.
            foreach (var component in original.components) clone.Add((Component)component.MemberwiseClone());
            return clone;
        }

        /// <summary>
        /// Unlike Unity, this only sends OnDestroy; the object stays and still tests true.
        /// </summary>
        public static void Destroy(Object obj) => obj.Send("OnDestroy");

        internal void Send(string message) => GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component { }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();

        public GameObject(string name) { this.name = name; }

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            component.Send("Awake");
            return component;
        }
    }
}
