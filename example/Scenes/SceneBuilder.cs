using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// What the scene builders share: making objects, and filling a component's unset fields with new
/// child objects, as a scene file would hold them.
/// </summary>
public static class SceneBuilder
{
    public static GameObject Create(string name, Transform parent = null)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.parent = parent;
        return gameObject;
    }

    public static T Add<T>(string name, Transform parent = null) where T : Component
    {
        return Create(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// Fills each unset public field of a component, GameObject or Transform type with a new child
    /// object named after the field, holding that component.
    /// </summary>
    public static T Fill<T>(T component) where T : Component
    {
        foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            var type = field.FieldType;
            if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract || (Object)field.GetValue(component)) continue;
            var child = Create(field.Name, component.transform);
            if (type == typeof(GameObject)) field.SetValue(component, child);
            else if (type == typeof(Transform)) field.SetValue(component, child.transform);
            else if (typeof(Component).IsAssignableFrom(type)) field.SetValue(component, child.AddComponent(type));
        }
        return component;
    }
}
