using UnityEngine;

/// <summary>
/// Gives access to the scene's one T. The first use looks it up in the scene and caches it; when
/// none exists, or the cached one has been destroyed, it is found again or created on a new
/// GameObject named after T.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            // A destroyed object counts as false, so a scene change finds the new scene's T.
            if (!_instance)
            {
                _instance = FindObjectOfType<T>();
                if (!_instance)
                {
                    var singletonObject = new GameObject(typeof(T).Name);
                    _instance = singletonObject.AddComponent<T>();
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// True while the T found by Instance is alive; reading it never finds or creates one, so it is
    /// safe while a scene is being torn down.
    /// </summary>
    public static bool HasInstance
    {
        get { return _instance; }
    }
}
