using System;
using UnityEngine;

namespace Assets.Scripts.Animators
{
    public class Vector3ValueAnimator : ValueAnimator<Vector3>
    {
        public event Action<Vector3> Vector3ValueChanged;

        /// <summary>
        /// Not clamped, so eases that overshoot (BackIn, ElasticOut) go past the ends.
        /// </summary>
        protected override Vector3 Lerp(Vector3 from, Vector3 to, float t)
        {
            return from + (to - from) * t;
        }

        protected override void OnValueChanged(Vector3 value)
        {
            if (Vector3ValueChanged != null)
            {
                Vector3ValueChanged(value);
            }
        }
    }
}
