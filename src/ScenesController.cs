/*
 * Records the active scene's name on startup and loads scenes by index or name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScenesController : Singleton<ScenesController>
{
    public int CurrentLevelIndex;

    public string CurrentSceneName;

    public string NextSceneName;

    void Awake ()
    {
        CurrentSceneName = SceneManager.GetActiveScene ().name;
    }

    public void RestartCurrentScene ()
    {
        // Builds the name from the index, so index 3 reloads "Level 3" rather than
        // CurrentSceneName.
        Application.LoadLevel ("Level " + CurrentLevelIndex);
    }

    public void LoadNextScene (int index)
    {
        Application.LoadLevel (index);
    }

    public void LoadNextScene (string name)
    {
        // A null or empty name only logs an error and loads nothing.
        if (!string.IsNullOrEmpty (name)) {
            Application.LoadLevel (name);
        }
        else {
            Debug.LogError ("NextSceneName not defined!");
        }
    }
}
