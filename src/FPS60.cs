/*
 * Asks for a target rate of 60 frames per second when the component starts.
 */
using UnityEngine;

public class FPS60 : MonoBehaviour
{
    void Start()
    {
        Application.targetFrameRate = 60;
    }
}
