using UnityEngine;

public static class ComponentExtensions
{
    /// <summary>
    /// Returns the T on the component's GameObject, adding one when there is none.
    /// </summary>
    public static T GetOrAddComponent<T>(this Component component) where T : Component
    {
        T result = component.gameObject.GetComponent<T>();
        if (!result)
        {
            result = component.gameObject.AddComponent<T>();
        }

        return result;
    }
}
