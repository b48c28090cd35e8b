/*
 * Slides a window between two local positions with a Vector3ValueAnimator and tracks when it may
 * be used. Showing raises WindowShowing, activates the object and slides to the end pivot; only
 * once that slide completes do IsShown and IsReadyToUse turn true, content animations start and
 * WindowShown follows. Hiding clears IsReadyToUse and stops content animations at once, then
 * slides back, deactivates the object and raises WindowHidden.
 */
using System;
using Assets.Scripts.Animators;
using UnityEngine;

namespace Assets.Scripts.Controllers.Interface
{
    /// <summary>
    /// Base of every window: it starts hidden at its start pivot, slides to its end pivot when shown
    /// and back when hidden, and raises an event at each step.
    /// </summary>
    public class InterfaceWindowController : MonoBehaviour
    {
        public Vector3 WindowPivotStartPosition;
        public Vector3 WindowPivotEndPosition;

        public bool IsShown { get; protected set; }
        /// <summary>
        /// Set true at the end of a show slide and false at the start of a hide, and subclasses
        /// ignore clicks while it is false.
        /// </summary>
        public bool IsReadyToUse { get; set; }
        public bool ClickLock { get; set; }

        public event Action WindowShowing;
        public event Action WindowShown;
        public event Action WindowHiding;
        public event Action WindowHidden;

        private Vector3ValueAnimator _pivotVector3ValueAnimator;

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
            // Parks the window at its hidden position and turns it off until ShowWindow.
            this.transform.localPosition = this.WindowPivotStartPosition;
            this.gameObject.SetActive(false);
        }

        public void ShowWindow()
        {
            this.OnWindowShowing();
            this.ShowAnimation();
        }

        public void HideWindow()
        {
            this.OnWindowHiding();
            this.HideAnimation();
        }

        public virtual void StartAllContentAnimations()
        {
        }

        public virtual void StopAllContentAnimations()
        {
        }

        protected virtual void ShowAnimation()
        {
            // Activated first, because the slide's animator sits on this object and only updates
            // while it is active.
            this.gameObject.SetActive(true);

            this.SlideTo(this.WindowPivotEndPosition, () =>
            {
                this.IsShown = true;
                this.IsReadyToUse = true;

                this.StartAllContentAnimations();
                this.OnWindowShown();
            });
        }

        protected virtual void HideAnimation()
        {
            // Cleared before the slide, so clicks stop as soon as hiding begins.
            this.IsReadyToUse = false;
            this.StopAllContentAnimations();

            this.SlideTo(this.WindowPivotStartPosition, () =>
            {
                this.IsShown = false;
                this.gameObject.SetActive(false);
                this.OnWindowHidden();
            });
        }

        private void SlideTo(Vector3 position, Action completed)
        {
            // A slide still running in the other direction is stopped, so only one drives the window.
            if (this._pivotVector3ValueAnimator && this._pivotVector3ValueAnimator.IsPlaying)
            {
                this._pivotVector3ValueAnimator.Stop();
            }

            // Stop above raises no Completed, so an interrupted slide's callback never runs:
            // showing during a hide skips WindowHidden and the deactivation.
            this._pivotVector3ValueAnimator = this.gameObject.AddComponent<Vector3ValueAnimator>();
            this._pivotVector3ValueAnimator.Vector3ValueChanged += (vector3) => this.transform.localPosition = vector3;
            this._pivotVector3ValueAnimator.Completed += completed;
            // Starts from the current position, so a reversed slide still takes the full 0.5 s.
            this._pivotVector3ValueAnimator.AnimateValue(this.transform.localPosition, position, 0.5f, GoEaseType.SineOut);
        }

        protected virtual void OnWindowShowing()
        {
            if (this.WindowShowing != null)
                this.WindowShowing();
        }

        protected virtual void OnWindowShown()
        {
            if (this.WindowShown != null)
                this.WindowShown();
        }

        protected virtual void OnWindowHiding()
        {
            if (this.WindowHiding != null)
                this.WindowHiding();
        }

        protected virtual void OnWindowHidden()
        {
            if (this.WindowHidden != null)
                this.WindowHidden();
        }
    }
}
