/*
 * Play gives each listed leaf two endless animators on its own GameObject: one moves it down from
 * its current local position and jumps back to restart, the other swings its z rotation back and
 * forth. Each call to Play adds another pair.
 */
namespace Assets.Scripts.Controllers.Interface
{
    using System.Collections.Generic;
    using Assets.Scripts.Animators;
    using UnityEngine;

    /// <summary>
    /// The menu's falling leaves: each leaf falls from where it lies and starts over, swaying as
    /// it goes, until the scene ends.
    /// </summary>
    public class UILeavesController : MonoBehaviour
    {
        public List<tk2dSprite> Leaves;

        public void Play()
        {
            foreach (var leaf in this.Leaves)
            {
                var leafTransform = leaf.transform;
                // Taken once, so every restart of the fall returns to this position; with y at 2
                // and a drop of 4, the leaf runs from 2 to -2, then back to 2.
                var start = leafTransform.localPosition;

                var fall = leaf.gameObject.AddComponent<Vector3ValueAnimator>();
                fall.Vector3ValueChanged += (vector3) => leafTransform.localPosition = vector3;
                fall.AnimateValue(start, start - new Vector3(0f, Random.Range(3f, 6f), 0f), Random.Range(4f, 8f),
                                  GoEaseType.Linear, -1, GoLoopType.RestartFromBeginning);

                var sway = leaf.gameObject.AddComponent<FloatValueAnimator>();
                // Sets all three angles, so any x or y tilt on the leaf becomes 0.
                sway.FloatValueChanged += (f) => leafTransform.localEulerAngles = new Vector3(0f, 0f, f);
                // With PingPong, every other iteration runs from 30 back to -30.
                sway.AnimateValue(-30f, 30f, Random.Range(1f, 2f), GoEaseType.SineInOut, -1, GoLoopType.PingPong);
            }
        }
    }
}
