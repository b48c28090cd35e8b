/*
 * Runs the HUD: it fades a full-screen blackout sprite and a dimmer sprite in, optionally holds
 * them, and fades them out, and it keeps a stack of window controllers so that opening a window
 * hides the one beneath it and closing it reveals that one again. Each fade phase runs on a
 * FloatValueAnimator component added to this object. Each animator's Completed callback starts the
 * next phase and finally raises a one-shot event. Window controllers found among the children in
 * Start are appended to the list that OpenWindow searches.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Animators;
using UnityEngine;

namespace Assets.Scripts.Controllers.Interface
{
    /// <summary>
    /// Stores all the logic for the hud
    /// </summary>
    public class UIController : MonoBehaviour
    {
        public tk2dSprite DimmerSprite;
        public tk2dSprite BlackoutSprite;

        /// <summary>
        /// The top of the stack is the current window; windows below it stay hidden until the ones
        /// above are closed.
        /// </summary>
        private Stack<InterfaceWindowController> _windowsStack = new Stack<InterfaceWindowController>();
        /// <summary>
        /// OpenWindow searches this list in order and uses the first controller of the requested
        /// type.
        /// </summary>
        public List<InterfaceWindowController> _windowControllers = new List<InterfaceWindowController>();

        /// <summary>
        /// These four events fire only once per subscription: each On… method clears its event
        /// after invoking it, so callers must subscribe again before every fade.
        /// </summary>
        public event Action DimmerShown;
        public event Action DimmerHidden;

        public event Action BlackoutShown;
        public event Action BlackoutHidden;

        /// <summary>
        /// Assigned in Awake, so with several instances the last one to awake is the one returned.
        /// </summary>
        public static UIController Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            // Without includeInactive, GetComponentsInChildren skips inactive children and also
            // returns matches on this object itself.
            InterfaceWindowController[] windows = GetComponentsInChildren<InterfaceWindowController>();
            foreach (InterfaceWindowController window in windows)
            {
                _windowControllers.Add(window);
            }
        }

        /// <summary>
        /// Fades alpha from its current value to 1, raises BlackoutShown, waits duration seconds if
        /// positive, then calls HideBlackout. For example, (0.5, 2, 0.5) gives a 0.5 s fade-in, a 2
        /// s hold and a 0.5 s fade-out. With the default fadeOutDuration of 0, HideBlackout does
        /// nothing, so the blackout stays opaque and BlackoutHidden never fires.
        /// </summary>
        public void ShowBlackout(float fadeInDuration, float duration = 0, float fadeOutDuration = 0)
        {
            BlackoutSprite.gameObject.SetActive(true);
            AudioController.Play("DarkScreen", 1f, 0f, 0f);

            FloatValueAnimator animator = gameObject.AddComponent<FloatValueAnimator>();
            animator.FloatValueChanged += f =>
            {
                // Only alpha changes; the tint stays white so the sprite keeps its own colours.
                var c = Color.white;
                c.a = f;

                BlackoutSprite.color = c;
            };
            animator.Completed += () =>
            {
                OnBlackoutShown();

                if (duration > 0)
                {
                    // This animator only acts as a timer: its value is ignored and only its
                    // Completed callback is used.
                    FloatValueAnimator waitAnimator = gameObject.AddComponent<FloatValueAnimator>();
                    waitAnimator.Completed += () => { HideBlackout(fadeOutDuration); };
                    waitAnimator.AnimateValue(0, 1, duration, GoEaseType.Linear, 1, GoLoopType.RestartFromBeginning);
                }
                else
                {
                    HideBlackout(fadeOutDuration);
                }
            };

            // Starting from the current alpha lets a fade begun mid-transition continue smoothly
            // instead of jumping.
            animator.AnimateValue(BlackoutSprite.color.a, 1, fadeInDuration, GoEaseType.SineOut, 1, GoLoopType.RestartFromBeginning);
        }

        /// <summary>
        /// A fadeOutDuration of zero or less does nothing: the sprite stays as it is and
        /// BlackoutHidden is not raised.
        /// </summary>
        public void HideBlackout(float fadeOutDuration)
        {
            if (fadeOutDuration > 0)
            {
                BlackoutSprite.gameObject.SetActive(true);

                FloatValueAnimator animator = gameObject.AddComponent<FloatValueAnimator>();
                animator.FloatValueChanged += f =>
                {
                    var c = Color.white;
                    c.a = f;

                    BlackoutSprite.color = c;
                };
                animator.Completed += () =>
                {
                    // The sprite is deactivated only once alpha has reached 0.
                    BlackoutSprite.gameObject.SetActive(false);
                    OnBlackoutHidden();
                };

                animator.AnimateValue(BlackoutSprite.color.a, 0, fadeOutDuration, GoEaseType.SineIn, 1, GoLoopType.RestartFromBeginning);
            }
        }

        /// <summary>
        /// value is the target alpha, from 0 to 1. The rest of the sequence matches ShowBlackout
        /// but uses the dimmer events.
        /// </summary>
        public void ShowDimmer(float value, float fadeInDuration, float duration = 0, float fadeOutDuration = 0)
        {
            DimmerSprite.gameObject.SetActive(true);
            AudioController.Play("DarkScreen", 1f, 0f, 0f);

            FloatValueAnimator animator = gameObject.AddComponent<FloatValueAnimator>();
            animator.FloatValueChanged += f =>
            {
                var c = Color.white;
                c.a = f;

                DimmerSprite.color = c;
            };
            animator.Completed += () =>
            {
                OnDimmerShown();

                if (duration > 0)
                {
                    FloatValueAnimator waitAnimator = gameObject.AddComponent<FloatValueAnimator>();
                    waitAnimator.Completed += () => { HideDimmer(fadeOutDuration); };
                    waitAnimator.AnimateValue(0, 1, duration, GoEaseType.Linear, 1, GoLoopType.RestartFromBeginning);
                }
                else
                {
                    HideDimmer(fadeOutDuration);
                }
            };

            animator.AnimateValue(DimmerSprite.color.a, value, fadeInDuration, GoEaseType.SineOut, 1, GoLoopType.RestartFromBeginning);
        }

        /// <summary>
        /// Unlike HideBlackout, this method does not reactivate the sprite before fading it.
        /// </summary>
        public void HideDimmer(float fadeOutDuration)
        {
            if (fadeOutDuration > 0)
            {
                FloatValueAnimator animator = gameObject.AddComponent<FloatValueAnimator>();
                animator.FloatValueChanged += f =>
                {
                    var c = Color.white;
                    c.a = f;

                    DimmerSprite.color = c;
                };
                animator.Completed += () =>
                {
                    DimmerSprite.gameObject.SetActive(false);
                    OnDimmerHidden();
                };

                animator.AnimateValue(DimmerSprite.color.a, 0, fadeOutDuration, GoEaseType.SineIn, 1, GoLoopType.RestartFromBeginning);
            }
        }

        public InterfaceWindowController GetCurrentWindow()
        {
            // Checking Count first returns null on an empty stack, where Peek would throw.
            return _windowsStack.Count > 0 ? _windowsStack.Peek() : null;
        }

        public InterfaceWindowController CloseCurrentWindow()
        {
            if (_windowsStack.Count <= 0)
                return null;

            InterfaceWindowController window = _windowsStack.Pop();
            // The popped window is hidden first, then the window now on top is shown again.
            window.HideWindow();

            InterfaceWindowController currentWindow = GetCurrentWindow();
            if (currentWindow)
                currentWindow.ShowWindow();

            return window;
        }

        /// <summary>
        /// Matching uses "is T", so a subclass satisfies a request for its base type. Opening a
        /// window that is already on the stack pushes it a second time. If nothing matches, null is
        /// returned and the stack is untouched.
        /// </summary>
        public InterfaceWindowController OpenWindow<T>()
            where T : InterfaceWindowController
        {
            foreach (InterfaceWindowController controller in _windowControllers)
            {
                if (controller is T)
                {
                    InterfaceWindowController currentWindow = GetCurrentWindow();

                    if (currentWindow)
                    {
                        // A current window that is still transitioning is not hidden, but the new
                        // window is pushed above it anyway.
                        if (currentWindow.IsShown && currentWindow.IsReadyToUse)
                            currentWindow.HideWindow();
                    }

                    _windowsStack.Push(controller);
                    controller.ShowWindow();

                    return controller;
                }
            }

            return null;
        }

        public int GetStackSize()
        {
            return _windowsStack.Count;
        }

        public void DebugShowShack()
        {
            Debug.Log("Stack Start");
            // Enumerating a Stack runs from top to bottom, so the current window is logged first.
            foreach (InterfaceWindowController currentWindow in _windowsStack)
            {
                Debug.Log(currentWindow);
            }
            Debug.Log("Stack End");
        }


        protected virtual void OnDimmerShown()
        {
            // Copying the delegate to a local before the null check avoids a race with
            // unsubscription. Clearing the event afterwards makes the notification one-shot.
            var handler = DimmerShown;
            if (handler != null)
            {
                handler();
                DimmerShown = null;
            }
        }

        protected virtual void OnDimmerHidden()
        {
            var handler = DimmerHidden;
            if (handler != null)
            {
                handler();
                DimmerHidden = null;
            }
        }

        protected virtual void OnBlackoutShown()
        {
            var handler = BlackoutShown;
            if (handler != null)
            {
                handler();
                BlackoutShown = null;
            }
        }

        protected virtual void OnBlackoutHidden()
        {
            var handler = BlackoutHidden;
            if (handler != null)
            {
                handler();
                BlackoutHidden = null;
            }
        }
    }
}
