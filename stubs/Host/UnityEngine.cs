// Stand-in for the Unity engine: objects that can be destroyed, GameObjects with components,
// and the unscaled clock that the host sets before each frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static readonly List<Object> live = new List<Object>();
        private bool destroyed;

        protected Object()
        {
            live.Add(this);
        }

        /// <summary>
        /// Unity defers Destroy until after the current Update loop; this stub marks the object
        /// destroyed and drops it from FindObjectsOfType at once.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            live.Remove(obj);
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return live.FindAll(type.IsInstanceOfType).ToArray();
        }

        public static implicit operator bool(Object obj)
        {
            return !(obj is null) && !obj.destroyed;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Call(component, "Awake");
            return component;
        }

        /// <summary>
        /// Unity's SendMessage logs an error when no component has the method; this stub silently
        /// skips it.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (var component in components.ToArray())
            {
                Call(component, methodName);
            }
        }

        private static void Call(Component component, string methodName)
        {
            var method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            method?.Invoke(component, null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>()
        {
            return (T)(object)gameObject.components.Find(component => component is T);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public static class Time
    {
        public static float unscaledTime { get; set; }
    }
}
