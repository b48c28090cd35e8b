/*
 * Guides the player through a two-phase stamp tutorial by pointing a button indicator at the next
 * control to press. The first phase is steps 1, 2 and 5: turn on Stamp4, rotate the current stamp
 * to 180, then use it. The second is steps 3, 4 and 6, the same for Stamp9 with a rotation of 90.
 * The toggle, rotate and use-stamp handlers set or clear the six flags, and the window-shown
 * handler reads them to choose which indicator to show again.
 */
using Assets.Scripts.Controllers.Interface;
using UnityEngine;

/// <summary>
/// Represents level2 tutorial controller
/// </summary>
public class Level2TutorialController : TutorialController
{
    /// <summary>
    /// Represents stamp toggle button 1
    /// </summary>
    public GameObject StampToggleButton1;

    /// <summary>
    /// Represents stamp toggle button 2
    /// </summary>
    public GameObject StampToggleButton2;

    /// <summary>
    /// Represents rotate button
    /// </summary>
    public GameObject RotateButton;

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
    ///   Represents that step5 completed or not
    /// </summary>
    private bool _isStep5Completed;

    /// <summary>
    ///   Represents that step6 completed or not
    /// </summary>
    private bool _isStep6Completed;

    #region Methods

    /// <summary>
    /// Performs actions after start initialization.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        ShowTutorial();
    }

    /// <summary>
    /// Subscribes events
    /// </summary>
    protected override void SubscribeEvents()
    {
        base.SubscribeEvents();
        // Only the use-stamp event is added here, and UnsubscribeEvents removes the same handler,
        // so the two lists must change together.
        StampsController.Instance.UseStampButtonClicked += StampsController_UseStampButtonClicked;
    }

    #endregion

    #region Handlers

    /// <summary>
    /// Subscribes to GameBoardWindowController.WindowShown event
    /// </summary>
    protected override void GameBoardWindowController_WindowShown()
    {
        base.GameBoardWindowController_WindowShown();

        // The checks run in phase order 1, 2, 5, then 3, 4, 6, not in numeric order. The first
        // unfinished step picks the indicator and ends the method.
        if (!_isStep1Completed)
        {
            ShowButtonIndicator(StampToggleButton1, Sides.Top);
            return;
        }

        if (!_isStep2Completed)
        {
            ShowButtonIndicator(RotateButton, Sides.Top);
            return;
        }

        // Once the stamp is chosen and rotated but not yet used, the indicator points at the
        // toggle only if the toggle is off. If it is still on, no indicator is shown.
        if (!_isStep5Completed)
        {
            if (!StampToggleButton1.GetComponent<tk2dUIToggleButton>().IsOn)
            {
                ShowButtonIndicator(StampToggleButton1, Sides.Top);
            }

            return;
        }

        if (!_isStep3Completed)
        {
            ShowButtonIndicator(StampToggleButton2, Sides.Top);
            return;
        }

        if (!_isStep4Completed)
        {
            ShowButtonIndicator(RotateButton, Sides.Top);
            return;
        }

        // The last step follows the same rule as step 5. Once step 6 is done, nothing is shown.
        if (!_isStep6Completed && !StampToggleButton2.GetComponent<tk2dUIToggleButton>().IsOn)
        {
            ShowButtonIndicator(StampToggleButton2, Sides.Top);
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

        // Turning Stamp4 on marks step 1 and sends the player to the rotate button unless step 2
        // is already done.
        if (stamp == Stamps.Stamp4)
        {
            if (item.IsOn)
            {
                _isStep1Completed = true;

                if (!_isStep2Completed)
                {
                    ShowButtonIndicator(RotateButton, Sides.Top);
                }
                else
                {
                    HideButtonIndicator();
                }
            }
            else
            {
                // Turning a stamp off clears a single selection flag. If the first phase is
                // unfinished, step 1 is cleared and StampToggleButton1 is pointed at; otherwise,
                // if the second phase is unfinished, step 3 is cleared. Rotation flags are kept,
                // so switching the stamp back on skips the rotate prompt.
                HideButtonIndicator();

                if (!_isStep2Completed || !_isStep5Completed)
                {
                    _isStep1Completed = false;
                    ShowButtonIndicator(StampToggleButton1, Sides.Top);
                }
                else
                if (!_isStep4Completed || !_isStep6Completed)
                {
                    _isStep3Completed = false;
                    ShowButtonIndicator(StampToggleButton2, Sides.Top);
                }
            }
        }

        // This branch mirrors Stamp4 for Stamp9. Its off branch uses the same phase checks, so
        // turning Stamp9 off during the first phase clears step 1, not step 3.
        if (stamp == Stamps.Stamp9)
        {
            if (item.IsOn)
            {
                _isStep3Completed = true;

                if (!_isStep4Completed)
                {
                    ShowButtonIndicator(RotateButton, Sides.Top);
                }
                else
                {
                    HideButtonIndicator();
                }
            }
            else
            {
                HideButtonIndicator();

                if (!_isStep2Completed || !_isStep5Completed)
                {
                    _isStep1Completed = false;
                    ShowButtonIndicator(StampToggleButton1, Sides.Top);
                }
                else
                    if (!_isStep4Completed || !_isStep6Completed)
                    {
                        _isStep3Completed = false;
                        ShowButtonIndicator(StampToggleButton2, Sides.Top);
                    }
            }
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
        // Using a stamp completes its whole phase at once, whatever the rotation. Any other stamp
        // changes no flag.
        if (stamp == Stamps.Stamp4)
        {
            _isStep1Completed = true;
            _isStep2Completed = true;
            _isStep5Completed = true;
        }

        if (stamp == Stamps.Stamp9)
        {
            _isStep3Completed = true;
            _isStep4Completed = true;
            _isStep6Completed = true;
        }

        // If both phases are still open, both indicator calls run, first for StampToggleButton1
        // and then for StampToggleButton2.
        if (!_isStep5Completed)
        {
            ShowButtonIndicator(StampToggleButton1, Sides.Top);
        }

        if (!_isStep6Completed)
        {
            ShowButtonIndicator(StampToggleButton2, Sides.Top);
        }

        // The tutorial ends as soon as the map's Moves count is zero or below after a stamp use.
        if (MapController.Instance.Moves <= 0)
        {
            HideTutorial();
        }
    }

    /// <summary>
    /// Subscribes to GameBoardWindowController.RotateButtonClicked event
    /// </summary>
    protected override void GameBoardWindowController_RotateButtonClicked()
    {
        base.GameBoardWindowController_RotateButtonClicked();

        // Only one toggle is judged, and StampToggleButton1 wins if both are on; a finished phase
        // is ignored. For example, if Rotation is 90 during the first phase, step 2 is cleared and
        // the rotate button is pointed at again, while at 180 the indicator is hidden.
        if (StampToggleButton1.GetComponent<tk2dUIToggleButton>().IsOn && !_isStep5Completed)
        {
            if (StampsController.Instance.CurrentStamp.Rotation == 180)
            {
                _isStep2Completed = true;
                HideButtonIndicator();
            }
            else
            {
                _isStep2Completed = false;
                ShowButtonIndicator(RotateButton, Sides.Top);
            }
        }
        else
        if (StampToggleButton2.GetComponent<tk2dUIToggleButton>().IsOn && !_isStep6Completed)
        {
            if (StampsController.Instance.CurrentStamp.Rotation == 90)
            {
                _isStep4Completed = true;
                HideButtonIndicator();
            }
            else
            {
                _isStep4Completed = false;
                ShowButtonIndicator(RotateButton, Sides.Top);
            }
        }
    }

    /// <summary>
    /// Unsubscribes events
    /// </summary>
    protected override void UnsubscribeEvents()
    {
        base.UnsubscribeEvents();
        // Instance is read only while HasInstance reports one, so teardown without a
        // StampsController skips the removal.
        if (StampsController.HasInstance)
        {
            StampsController.Instance.UseStampButtonClicked -= StampsController_UseStampButtonClicked;
        }
    }

    #endregion
}
