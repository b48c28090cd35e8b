using System;

namespace Assets.Scripts.Animators
{
    public class FloatValueAnimator : ValueAnimator<float>
    {
        public event Action<float> FloatValueChanged;

        /// <summary>
        /// Not clamped, so eases that overshoot (BackIn, ElasticOut) go past the ends.
        /// </summary>
        protected override float Lerp(float from, float to, float t)
        {
            return from + (to - from) * t;
        }

        protected override void OnValueChanged(float value)
        {
            if (FloatValueChanged != null)
            {
                FloatValueChanged(value);
            }
        }
    }
}
