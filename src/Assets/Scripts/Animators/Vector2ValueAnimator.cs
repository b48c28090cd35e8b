using System;
using UnityEngine;

namespace Assets.Scripts.Animators
{
    public class Vector2ValueAnimator : ValueAnimator<Vector2>
    {
        public event Action<Vector2> Vector2ValueChanged;

        /// <summary>
        /// Not clamped, so eases that overshoot (BackIn, ElasticOut) go past the ends.
        /// </summary>
        protected override Vector2 Lerp(Vector2 from, Vector2 to, float t)
        {
            return from + (to - from) * t;
        }

        protected override void OnValueChanged(Vector2 value)
        {
            if (Vector2ValueChanged != null)
            {
                Vector2ValueChanged(value);
            }
        }
    }
}
