/*
 * Runs a two-step tutorial on the game board. The indicator first points at the stamp toggle until
 * Stamp2 is switched on. It then points at the rotate button, and a rotation at that point
 * completes the tutorial. Switching Stamp2 off, choosing another stamp, or using Stamp2 before
 * rotating sends the player back to step one. Using a stamp with no moves left hides the tutorial.
 */
using Assets.Scripts.Controllers.Interface;
using UnityEngine;

public class Level3TutorialController : TutorialController
{
    public GameObject StampToggleButton;
    public GameObject RotateButton;

    private bool _isStep1Completed;
    private bool _isStep2Completed;

    protected override void Start()
    {

        base.Start();
        // This must follow base.Start, because base.Start hides the tutorial; called the other way
        // round, the tutorial would start hidden.
        ShowTutorial();
    }

    protected override void SubscribeEvents()
    {
        base.SubscribeEvents();
        // This extra handler is removed in UnsubscribeEvents.
        StampsController.Instance.UseStampButtonClicked += StampsController_UseStampButtonClicked;
    }

    protected override void GameBoardWindowController_WindowShown()
    {
        base.GameBoardWindowController_WindowShown();

        // The indicator target is picked from progress: the toggle until step one is done, then
        // the rotate button.
        if (!_isStep1Completed)
        {
            ShowButtonIndicator(StampToggleButton, Sides.Top);
        }
        else if (!_isStep2Completed)
        {
            ShowButtonIndicator(RotateButton, Sides.Top);
        }
    }

    protected override void GameBoardWindowController_WindowHiding()
    {
        base.GameBoardWindowController_WindowHiding();
        HideButtonIndicator();
    }

    protected override void GameBoardWindowController_StampToggleClicked(tk2dUIToggleButton item, Stamps stamp)
    {
        base.GameBoardWindowController_StampToggleClicked(item, stamp);

        // Only switching Stamp2 on advances the tutorial. Switching it off or choosing any other
        // stamp resets both steps.
        if (stamp == Stamps.Stamp2)
        {
            if (item.IsOn)
            {
                _isStep1Completed = true;
            }
            else
            {
                _isStep1Completed = false;
                _isStep2Completed = false;
            }
        }
        else
        {
            _isStep1Completed = false;
            _isStep2Completed = false;
        }

        // The indicator is hidden first so it is placed again at the target for the current step.
        HideButtonIndicator();

        if (!_isStep1Completed)
        {
            ShowButtonIndicator(StampToggleButton, Sides.Top);
        }
        else if (!_isStep2Completed)
        {
            ShowButtonIndicator(RotateButton, Sides.Top);
        }
    }

    private void StampsController_UseStampButtonClicked(Stamps stamp)
    {
        // With no moves left, the tutorial is hidden for good on any stamp use.
        if (MapController.Instance.Moves <= 0)
        {
            HideTutorial();
            return;
        }

        // Using Stamp2 before rotating resets both steps; the branch below then always points back
        // at the toggle.
        if (stamp == Stamps.Stamp2 && !_isStep2Completed)
        {
            _isStep1Completed = false;
            _isStep2Completed = false;
            HideButtonIndicator();

            if (!_isStep1Completed)
            {
                ShowButtonIndicator(StampToggleButton, Sides.Top);
            }
            else if (!_isStep2Completed)
            {
                ShowButtonIndicator(RotateButton, Sides.Top);
            }
        }
    }

    protected override void GameBoardWindowController_RotateButtonClicked()
    {
        base.GameBoardWindowController_RotateButtonClicked();

        // A rotation counts only after step one. IsCompleted stops the base WindowShown handler
        // from showing the tutorial again.
        if (_isStep1Completed)
        {
            _isStep2Completed = true;
            IsCompleted = true;

            HideButtonIndicator();
            HideTutorial();
        }
    }

    protected override void UnsubscribeEvents()
    {
        base.UnsubscribeEvents();
        // The handler is removed only when a StampsController instance exists.
        if (StampsController.HasInstance)
        {
            StampsController.Instance.UseStampButtonClicked -= StampsController_UseStampButtonClicked;
        }
    }
}
