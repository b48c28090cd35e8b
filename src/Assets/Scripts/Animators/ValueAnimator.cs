using System;
using UnityEngine;

namespace Assets.Scripts.Animators
{
    /// <summary>
    /// Runs a value from one end to the other over a duration, once, a number of times or until
    /// stopped, and hands each frame's value to the subclass. The last value handed over is
    /// exactly the end of the last iteration, followed by Completed.
    /// </summary>
    public abstract class ValueAnimator<T> : MonoBehaviour
    {
        public event Action Completed;

        public bool IsPlaying { get; private set; }

        private T _from;
        private T _to;
        private float _duration;
        private GoEaseType _ease;
        private int _iterations;
        private GoLoopType _loop;
        private int _iteration;
        // Kept as double so that summed frame times do not fall just short of the duration.
        private double _elapsed;
        // Changes on every start and stop, so a handler that restarts or stops the animator
        // during Update is not overridden by the rest of that Update.
        private int _run;

        /// <summary>
        /// Starts over from the beginning, also when already playing. An iterations value below 0
        /// loops until Stop; with PingPong every other iteration runs from "to" back to "from".
        /// </summary>
        public void AnimateValue(T from, T to, float duration, GoEaseType ease = GoEaseType.Linear,
                                 int iterations = 1, GoLoopType loop = GoLoopType.RestartFromBeginning)
        {
            _from = from;
            _to = to;
            _duration = duration;
            _ease = ease;
            _iterations = iterations < 0 ? -1 : Math.Max(1, iterations);
            _loop = loop;
            _iteration = 0;
            _elapsed = 0;
            _run++;
            IsPlaying = true;
        }

        /// <summary>
        /// Ends the animation where it is, without Completed.
        /// </summary>
        public void Stop()
        {
            _run++;
            IsPlaying = false;
        }

        protected abstract T Lerp(T from, T to, float t);

        protected abstract void OnValueChanged(T value);

        private void Update()
        {
            if (!IsPlaying)
            {
                return;
            }

            if (_duration <= 0)
            {
                Finish();
                return;
            }

            _elapsed += Time.deltaTime;
            if (_elapsed >= _duration)
            {
                // Whole iterations that have passed; the remainder carries into the next one.
                int passed = (int)Math.Floor(_elapsed / _duration);
                if (_iterations >= 0 && _iteration + passed >= _iterations)
                {
                    Finish();
                    return;
                }

                _iteration += passed;
                if (_iterations < 0)
                {
                    // Only even or odd matters for a loop without end.
                    _iteration %= 2;
                }
                _elapsed -= passed * (double)_duration;
                if (_elapsed < 0 || _elapsed >= _duration)
                {
                    _elapsed = 0;
                }
            }

            float t = GoEasing.Evaluate(_ease, (float)(_elapsed / _duration));
            if (IsReversed(_iteration))
            {
                OnValueChanged(Lerp(_to, _from, t));
            }
            else
            {
                OnValueChanged(Lerp(_from, _to, t));
            }
        }

        private bool IsReversed(int iteration)
        {
            return _loop == GoLoopType.PingPong && iteration % 2 == 1;
        }

        private void Finish()
        {
            int run = _run;
            // The end of the last iteration; a loop without end that is finished by a duration of 0
            // ends at "to".
            bool reversed = _iterations > 0 && IsReversed(_iterations - 1);
            OnValueChanged(reversed ? _from : _to);
            if (run != _run)
            {
                return;
            }

            IsPlaying = false;
            if (Completed != null)
            {
                Completed();
            }
        }
    }
}
