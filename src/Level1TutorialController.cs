using Assets.Scripts.Animators;
using Assets.Scripts.Controllers.Interface;
using UnityEngine;

/// <summary>
/// Represents level 1 tutorial controller
/// </summary>
public class Level1TutorialController : TutorialController
{
    /// <summary>
    /// Represents stamp toggle button
    /// </summary>
    public GameObject StampToggleButton;

    /// <summary>
    /// Represents hand's main object
    /// </summary>
    public GameObject HandMainObject;

    /// <summary>
    /// Represents hand sprite
    /// </summary>
    public tk2dSprite Hand;

    /// <summary>
    /// Represents hand sprite animator
    /// </summary>
    public tk2dSpriteAnimator HandAnimator;

    /// <summary>
    /// Represents border sprite
    /// </summary>
    public tk2dSprite Border;

    /// <summary>
    /// Represents finish button
    /// </summary>
    public GameObject FinishButton;

    /// <summary>
    ///   Represents that step 1 completed or not
    /// </summary>
    private bool _isStep1Completed;

    /// <summary>
    /// Represents that step 2 completed or not
    /// </summary>
    private bool _isStep2Completed;

    /// <summary>
    ///   Represents that step3 completed or not
    /// </summary>
    private bool _isStep3Completed;

    /// <summary>
    /// Represents that step 4 completed or not
    /// </summary>
    private bool _isStep4Completed;

    /// <summary>
    /// Represents FloatValueAnimator for showHand method
    /// </summary>
    private FloatValueAnimator _showHandFloatValueAnimator;

    /// <summary>
    /// Represents FloatValueAnimator for showBorder method
    /// </summary>
    private FloatValueAnimator _showBorderFloatValueAnimator;

    /// <summary>
    /// Represents target vector3 for slide animation
    /// </summary>
    public Vector3 Target;

    /// <summary>
    /// Represents wait animator for slide animation
    /// </summary>
    private FloatValueAnimator _wait1Animator;

    /// <summary>
    /// Represents wait animator for slide animation
    /// </summary>
    private FloatValueAnimator _wait2Animator;
    
    /// <summary>
    /// Represents wait animator for slide animation
    /// </summary>
    private FloatValueAnimator _wait3Animator;
    
    /// <summary>
    /// Represents wait animator for slide animation
    /// </summary>
    private FloatValueAnimator _wait4Animator;
    
    /// <summary>
    /// Represents wait animator for slide animation
    /// </summary>
    private FloatValueAnimator _wait5Animator;

    /// <summary>
    /// Represents wait animator for slide animation
    /// </summary>
    private FloatValueAnimator _wait6Animator;


    /// <summary>
    /// Represents vector3 value animator
    /// </summary>
    private Vector3ValueAnimator _slideVector3ValueAnimator;

    #region Methods


    /// <summary>
    /// Performs actions after start initialization.
    /// </summary>
    protected override void Start()
    {
        // base.Start runs first so the base class is set up before the hand is hidden and the
        // tutorial shown.
        base.Start();

        // The hand starts hidden and transparent; it only appears once step 1 places it on the
        // stamp.
        HideHandIndicator();
        ShowTutorial();
    }

    /// <summary>
    /// Show hand indicator to target object
    /// </summary>
    /// <param name="target">
    /// Target object
    /// </param>
    public void ShowHandIndicator(Vector3 target)
    {
        // Resets hand and border alpha to 0 before moving, so fade-ins always start from
        // transparent.
        HideHandIndicator();

        HandMainObject.transform.position = target;
        HandMainObject.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hide hand indicator
    /// </summary>
    public void HideHandIndicator()
    {
        // Alpha 0 on both sprites as well as deactivating, so a later SetActive(true) does not
        // flash them at full opacity.
        Color color = Color.white;
        color.a = 0;

        Hand.color = color;
        Border.color = color;

        HandMainObject.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows hand
    /// </summary>
    public void ShowHand()
    {
        // The running fade is stopped before a new one starts, so two fades never write Hand alpha
        // at once; the old component stays attached.
        if (_showHandFloatValueAnimator && _showHandFloatValueAnimator.IsPlaying)
        {
            _showHandFloatValueAnimator.Stop();
        }

        _showHandFloatValueAnimator = gameObject.AddComponent<FloatValueAnimator>();
        _showHandFloatValueAnimator.FloatValueChanged += (f) =>
        {
            Color color = Hand.color;
            color.a = f;

            Hand.color = color;
        };

        _showHandFloatValueAnimator.AnimateValue(0, 1, 0.5f, GoEaseType.SineInOut);
    }

    /// <summary>
    /// Hides hand
    /// </summary>
    public void HideHand()
    {
        if (_showHandFloatValueAnimator && _showHandFloatValueAnimator.IsPlaying)
        {
            _showHandFloatValueAnimator.Stop();
        }

        _showHandFloatValueAnimator = gameObject.AddComponent<FloatValueAnimator>();
        _showHandFloatValueAnimator.FloatValueChanged += (f) =>
        {
            Color color = Hand.color;
            color.a = f;

            Hand.color = color;
        };

        _showHandFloatValueAnimator.AnimateValue(1, 0, 0.5f, GoEaseType.SineInOut);
    }

    /// <summary>
    /// Shows border
    /// </summary>
    public void ShowBorder()
    {
        // Same rule as ShowHand: stop the running border fade before starting another.
        if (_showBorderFloatValueAnimator && _showBorderFloatValueAnimator.IsPlaying)
        {
            _showBorderFloatValueAnimator.Stop();
        }

        _showBorderFloatValueAnimator = gameObject.AddComponent<FloatValueAnimator>();
        _showBorderFloatValueAnimator.FloatValueChanged += (f) =>
        {
            Color color = Border.color;
            color.a = f;

            Border.color = color;
        };

        _showBorderFloatValueAnimator.AnimateValue(0, 1, 0.5f, GoEaseType.SineInOut);
    }

    /// <summary>
    /// Hides hand border
    /// </summary>
    public void HideBorder()
    {
        if (_showBorderFloatValueAnimator && _showBorderFloatValueAnimator.IsPlaying)
        {
            _showBorderFloatValueAnimator.Stop();
        }

        _showBorderFloatValueAnimator = gameObject.AddComponent<FloatValueAnimator>();
        _showBorderFloatValueAnimator.FloatValueChanged += (f) =>
        {
            Color color = Border.color;
            color.a = f;

            Border.color = color;
        };

        _showBorderFloatValueAnimator.AnimateValue(1, 0, 0.5f, GoEaseType.SineInOut);
    }

    #endregion


    #region Handlers

    /// <summary>
    /// Subscribes events
    /// </summary>
    protected override void SubscribeEvents()
    {
        base.SubscribeEvents();

        GameBoardWindowController.Instance.FinishButtonClicked += GameBoardWindowController_FinishButtonClicked;
        StampsController.Instance.DragStarted += StampsController_DragStarted;
        StampsController.Instance.DragEnded += StampsController_DragEnded;
        StampsController.Instance.UseStampButtonClicked += StampsController_UseStampButtonClicked;
    }

    /// <summary>
    /// Unsubscribes events
    /// </summary>
    protected override void UnsubscribeEvents()
    {
        base.UnsubscribeEvents();

        GameBoardWindowController.Instance.FinishButtonClicked -= GameBoardWindowController_FinishButtonClicked;
        // A StampsController already destroyed with the scene is not looked up again.
        if (StampsController.HasInstance)
        {
            StampsController.Instance.DragStarted -= StampsController_DragStarted;
            StampsController.Instance.DragEnded -= StampsController_DragEnded;
            StampsController.Instance.UseStampButtonClicked -= StampsController_UseStampButtonClicked;
        }
    }

    /// <summary>
    /// Subscribes to GameBoardWindowController.WindowShown event
    /// </summary>
    protected override void GameBoardWindowController_WindowShown()
    {
        base.GameBoardWindowController_WindowShown();

        // Steps run in order: 1 select the stamp, 2 drag it to Target, 3 use it, 4 press Finish;
        // the indicator points at the first open step.
        if (!_isStep1Completed)
        {
            ShowButtonIndicator(StampToggleButton, Sides.Top);
        }
        else
        if (_isStep1Completed && _isStep2Completed && _isStep3Completed && !_isStep4Completed)
        {
            ShowButtonIndicator(FinishButton, Sides.Top);
        }
    }

    /// <summary>
    /// Subscribes to GameBoardWindowController.WindowHiding event
    /// </summary>
    protected override void GameBoardWindowController_WindowHiding()
    {
        base.GameBoardWindowController_WindowHiding();
        HideButtonIndicator();
    }

    /// <summary>
    ///  Subscribes to GameBoardWindowController.StampToggleClicked event
    /// </summary>
    /// <param name="item">
    /// Object handle
    /// </param>
    /// <param name="stamp">
    /// Clicked stamp
    /// </param>
    protected override void GameBoardWindowController_StampToggleClicked(tk2dUIToggleButton item, Stamps stamp)
    {
        base.GameBoardWindowController_StampToggleClicked(item, stamp);

        // Stamp1 is the tutorial's stamp; toggling any other stamp resets all four steps.
        if (stamp == Stamps.Stamp1)
        {
            if (item.IsOn)
            {
                _isStep1Completed = true;
                ShowHandIndicator(StampsController.Instance.StampSprite.transform.position);
                AnimateSlide();
            }
            else
            {
                // Turning the stamp off stops the slide hint and resets progress, so the tutorial
                // restarts at step 1.
                StopSlideAnimation();
                HideHandIndicator();

                _isStep1Completed = false;
                _isStep2Completed = false;
                _isStep3Completed = false;
                _isStep4Completed = false;
            }
        }
        else
        {
            _isStep1Completed = false;
            _isStep2Completed = false;
            _isStep3Completed = false;
            _isStep4Completed = false;
        }

        // The indicator is cleared first so at most one button indicator shows after the checks
        // below.
        HideButtonIndicator();

        if (!_isStep1Completed)
        {
            ShowButtonIndicator(StampToggleButton, Sides.Top);
        }
        else
        if (_isStep1Completed && _isStep2Completed && _isStep3Completed && !_isStep4Completed)
        {
            ShowButtonIndicator(FinishButton, Sides.Top);
        }
    }

    /// <summary>
    /// Subscribes to StampsController.UseStampButtonClicked event
    /// </summary>
    /// <param name="stamp">
    /// Selected stamp
    /// </param>
    private void StampsController_UseStampButtonClicked(Stamps stamp)
    {
        if (!_isStep1Completed)
        {
            ShowButtonIndicator(StampToggleButton, Sides.Top);
            return;
        }

        if (!_isStep2Completed)
        {
            ShowHandIndicator(StampsController.Instance.StampSprite.transform.position);
            AnimateSlide();
            return;
        }

        _isStep3Completed = true;

        if (!_isStep4Completed)
        {
            // Waits 1 s before pointing at Finish, giving the stamp action time to play out.
            var animator = gameObject.AddComponent<FloatValueAnimator>();
            animator.Completed += () =>
            {
                ShowButtonIndicator(FinishButton, Sides.Top);
            };
            animator.AnimateValue(0, 1, 1f);
            return;
        }
    }

    /// <summary>
    /// Subscribes to StampsController.DragEnded event
    /// </summary>
    private void StampsController_DragEnded()
    {
        if (_isStep1Completed)
        {
            // Exact Vector3 equality with Target; a drop only counts if the stamp lands on that
            // position, otherwise steps 2 to 4 reset.
            if (StampsController.Instance.StampSprite.transform.position == Target)
            {
                _isStep2Completed = true;
            }
            else
            {
                _isStep2Completed = false;
                _isStep3Completed = false;
                _isStep4Completed = false;
            }
        }
        else
        {
            _isStep1Completed = false;
            _isStep2Completed = false;
            _isStep3Completed = false;
            _isStep4Completed = false;
        }

        if (!_isStep1Completed)
        {
            ShowButtonIndicator(StampToggleButton, Sides.Top);
            return;
        }

        if (!_isStep2Completed)
        {
            ShowHandIndicator(StampsController.Instance.StampSprite.transform.position);
            AnimateSlide();

            return;
        }

        if (!_isStep3Completed)
        {
            ShowHandIndicator(StampsController.Instance.StampSprite.transform.position);
            AnimateTap();
            return;
        }

        if (!_isStep4Completed)
        {
            ShowButtonIndicator(FinishButton, Sides.Top);
            return;
        }
    }

    /// <summary>
    /// Subscribes to StampsController.DragStarted event
    /// </summary>
    private void StampsController_DragStarted()
    {
       // Hides the hint as soon as dragging starts; the chained slide animators keep running and
       // may re-show hand or border later.
       HideHandIndicator();
    }

    /// <summary>
    /// Subscribes to StampsController.FinishButtonClicked event
    /// </summary>
    private void GameBoardWindowController_FinishButtonClicked()
    {
        // Finish only completes the tutorial after the stamp was used; earlier clicks are ignored.
        if (_isStep3Completed)
        {
            _isStep4Completed = true;

            IsCompleted = true;

            HideButtonIndicator();
            HideTutorial();
        }
    }

    /// <summary>
    /// Starts slide animation
    /// </summary>
    private void AnimateSlide()
    {
        // Any previous hint chain is stopped first so two chains never move the hand together.
        StopSlideAnimation();

        // Timeline: 0.5 s wait, fade in, 0.75 s, press down, 0.5 s, 2 s slide to Target, release,
        // 0.5 s, hide hand, 0.25 s, hide border, 0.5 s, hide indicator; about 5 s plus fades.
        _wait1Animator = gameObject.AddComponent<FloatValueAnimator>();
        _wait1Animator.Completed += () =>
        {
            ShowBorder();
            ShowHand();

            _wait2Animator = gameObject.AddComponent<FloatValueAnimator>();
            _wait2Animator.Completed += () =>
            {
                HandAnimator.Play("HandDown");

                _wait3Animator = gameObject.AddComponent<FloatValueAnimator>();
                _wait3Animator.Completed += () =>
                {
                    _slideVector3ValueAnimator = gameObject.AddComponent<Vector3ValueAnimator>();
                    _slideVector3ValueAnimator.Vector3ValueChanged += (vector3) =>
                    {
                        HandMainObject.transform.position = vector3;
                    };
                    _slideVector3ValueAnimator.Completed += () =>
                    {
                        HandAnimator.Play("HandUp");

                        _wait4Animator = gameObject.AddComponent<FloatValueAnimator>();
                        _wait4Animator.Completed += () =>
                        {
                            HideHand();

                            _wait5Animator = gameObject.AddComponent<FloatValueAnimator>();
                            _wait5Animator.Completed += () =>
                            {
                                HideBorder();

                                _wait6Animator = gameObject.AddComponent<FloatValueAnimator>();
                                _wait6Animator.Completed += () =>
                                {
                                    HideHandIndicator();
                                };
                                _wait6Animator.AnimateValue(0, 1, 0.5f);
                            };
                            _wait5Animator.AnimateValue(0, 1, 0.25f);
                        };
                        _wait4Animator.AnimateValue(0, 1, 0.5f);
                    };
                    // The slide starts from the stamp's position at this moment, not where the
                    // hand was first placed.
                    _slideVector3ValueAnimator.AnimateValue(StampsController.Instance.StampSprite.transform.position, Target, 2, GoEaseType.SineInOut);
                };
                _wait3Animator.AnimateValue(0, 1, 0.5f);
            };
            _wait2Animator.AnimateValue(0, 1, 0.75f);
        };
        _wait1Animator.AnimateValue(0, 1, 0.5f);
    }

    /// <summary>
    /// Stops slide animation
    /// </summary>
    private void StopSlideAnimation()
    {
        if (_wait1Animator && _wait1Animator.IsPlaying)
        {
            _wait1Animator.Stop();
        }

        if (_wait2Animator && _wait2Animator.IsPlaying)
        {
            _wait2Animator.Stop();
        }

        if (_wait3Animator && _wait3Animator.IsPlaying)
        {
            _wait3Animator.Stop();
        }

        if (_wait4Animator && _wait4Animator.IsPlaying)
        {
            _wait4Animator.Stop();
        }

        if (_wait5Animator && _wait5Animator.IsPlaying)
        {
            _wait5Animator.Stop();
        }

        if (_wait6Animator && _wait6Animator.IsPlaying)
        {
            _wait6Animator.Stop();
        }

        if (_slideVector3ValueAnimator && _slideVector3ValueAnimator.IsPlaying)
        {
            _slideVector3ValueAnimator.Stop();
        }

        // Resets the hand to its "hand1" frame so a stopped press or tap does not leave it
        // mid-animation.
        HandAnimator.Stop();
        Hand.SetSprite("hand1");
    }

    /// <summary>
    /// Starts tap animation
    /// </summary>
    private void AnimateTap()
    {
        // The tap chain reuses the wait 1, 2, 3 and 5 fields; a slide chain still running is
        // stopped at every stage, so it no longer moves or hides the hand during the tap.
        StopSlideAnimation();

        _wait1Animator = gameObject.AddComponent<FloatValueAnimator>();
        _wait1Animator.Completed += () =>
        {
            ShowHand();

            _wait2Animator = gameObject.AddComponent<FloatValueAnimator>();
            _wait2Animator.Completed += () =>
            {
                HandAnimator.Play("HandTap");

                _wait3Animator = gameObject.AddComponent<FloatValueAnimator>();
                _wait3Animator.Completed += () =>
                {
                    HideHand();

                    _wait5Animator = gameObject.AddComponent<FloatValueAnimator>();
                    _wait5Animator.Completed += () =>
                    {
                        HideHandIndicator();
                    };
                    _wait5Animator.AnimateValue(0, 1, 0.5f);
                };
                _wait3Animator.AnimateValue(0, 1, 1f);
            };
            _wait2Animator.AnimateValue(0, 1, 0.75f);
        };
        _wait1Animator.AnimateValue(0, 1, 0.5f);
    }

    #endregion
}
