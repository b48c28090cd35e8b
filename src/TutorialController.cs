/*
 * Base class for a tutorial overlay tied to the game board window. Start hides it and subscribes
 * to the window's events. Each time the window is shown, the overlay appears unless IsCompleted is
 * set, and it hides again when the window starts hiding. Subclasses override the virtual handlers,
 * calling base, and add their own subscriptions. ShowButtonIndicator places a pointer sprite 2.6
 * units above or below a target and bobs it 0.4 units. OnDestroy removes the handlers.
 */
using Assets.Scripts.Animators;
using Assets.Scripts.Controllers.Interface;
using UnityEngine;

public class TutorialController : MonoBehaviour
{
    /// <summary>
    /// IsShown makes ShowTutorial do nothing while the overlay is already visible.
    /// </summary>
    public bool IsShown;
    /// <summary>
    /// Subclasses set IsCompleted; once it is set, WindowShown no longer brings the overlay back.
    /// </summary>
    public bool IsCompleted;

    public tk2dSprite ButtonIndicator;

    private Vector3ValueAnimator _buttonIndicatorVector3ValueAnimator;

    protected virtual void Start()
    {
        // The GameObject is deactivated here, but the handlers subscribed next still run, so
        // WindowShown can activate it again.
        HideTutorial();
        SubscribeEvents();
    }

    public void ShowTutorial()
    {
        if (!IsShown)
        {
            IsShown = true;
            gameObject.SetActive(true);
        }
    }

    public void HideTutorial()
    {
        // HideTutorial always runs its steps, even when the overlay is already hidden, and it also
        // hides the indicator.
        IsShown = false;
        HideButtonIndicator();
        gameObject.SetActive(false);
    }

    public enum Sides
    {
        Top,
        Bottom
    }

    public void ShowButtonIndicator(GameObject target, Sides side)
    {
        // Hiding first stops any running bob, so a new call never stacks two animations.
        HideButtonIndicator();

        // A missing target leaves the indicator hidden.
        if (!target) return;

        ButtonIndicator.gameObject.SetActive(true);

        switch (side)
        {
            case Sides.Top:
                ButtonIndicator.transform.position = target.transform.position + new Vector3(0, 2.6f, 0);
                ButtonIndicator.FlipX = false;

                // The animator is added on the first call and restarted after; HideButtonIndicator
                // stops it.
                if (!_buttonIndicatorVector3ValueAnimator)
                {
                    _buttonIndicatorVector3ValueAnimator = gameObject.AddComponent<Vector3ValueAnimator>();
                    _buttonIndicatorVector3ValueAnimator.Vector3ValueChanged += vector3 => { ButtonIndicator.transform.position = vector3; };
                }
                // The indicator moves between the placed position and 0.4 units lower in half a
                // second each way, with ping-pong looping, until HideButtonIndicator stops it.
                _buttonIndicatorVector3ValueAnimator.AnimateValue(
                    ButtonIndicator.transform.position,
                    ButtonIndicator.transform.position - new Vector3(0, 0.4f, 0),
                    0.5f,
                    GoEaseType.SineInOut,
                    -1,
                    GoLoopType.PingPong);

                break;
            case Sides.Bottom:
                // This mirrors the Top case: the indicator sits below the target, is flipped, and
                // bobs upward.
                ButtonIndicator.transform.position = target.transform.position - new Vector3(0, 2.6f, 0);
                ButtonIndicator.FlipX = true;

                if (!_buttonIndicatorVector3ValueAnimator)
                {
                    _buttonIndicatorVector3ValueAnimator = gameObject.AddComponent<Vector3ValueAnimator>();
                    _buttonIndicatorVector3ValueAnimator.Vector3ValueChanged += vector3 => { ButtonIndicator.transform.position = vector3; };
                }
                _buttonIndicatorVector3ValueAnimator.AnimateValue(
                    ButtonIndicator.transform.position,
                    ButtonIndicator.transform.position + new Vector3(0, 0.4f, 0),
                    0.5f,
                    GoEaseType.SineInOut,
                    -1,
                    GoLoopType.PingPong);
                break;
        }
    }

    public void HideButtonIndicator()
    {
        // The animator does not exist until the indicator is first shown, so its absence is
        // checked before Stop is called.
        if (_buttonIndicatorVector3ValueAnimator && _buttonIndicatorVector3ValueAnimator.IsPlaying)
        {
            _buttonIndicatorVector3ValueAnimator.Stop();
        }

        // ButtonIndicator must be assigned, because HideTutorial calls this method from Start.
        ButtonIndicator.gameObject.SetActive(false);
    }

    protected virtual void SubscribeEvents()
    {
        // The handlers are virtual, so a subclass override receives these events through the same
        // subscriptions.
        GameBoardWindowController.Instance.WindowShowing += GameBoardWindowController_WindowShowing;
        GameBoardWindowController.Instance.WindowShown += GameBoardWindowController_WindowShown;
        GameBoardWindowController.Instance.WindowHiding += GameBoardWindowController_WindowHiding;
        GameBoardWindowController.Instance.WindowHidden += GameBoardWindowController_WindowHidden;
        GameBoardWindowController.Instance.StampToggleClicked += GameBoardWindowController_StampToggleClicked;
        GameBoardWindowController.Instance.RotateButtonClicked += GameBoardWindowController_RotateButtonClicked;
    }

    protected virtual void GameBoardWindowController_WindowHiding()
    {
        // Hiding the board window also hides the overlay and its indicator.
        HideTutorial();
    }

    protected virtual void GameBoardWindowController_WindowHidden() { }

    protected virtual void GameBoardWindowController_WindowShowing() { }

    protected virtual void GameBoardWindowController_WindowShown()
    {
        if (!IsCompleted) ShowTutorial();
    }

    protected virtual void GameBoardWindowController_RotateButtonClicked() { }

    protected virtual void GameBoardWindowController_StampToggleClicked(tk2dUIToggleButton item, Stamps stamp) { }

    /// <summary>
    /// A destroyed tutorial leaves no handler on the board window or the stamps controller.
    /// </summary>
    void OnDestroy()
    {
        // UnsubscribeEvents is virtual, so a subclass override also runs here and removes its own
        // handlers.
        UnsubscribeEvents();
    }

    protected virtual void UnsubscribeEvents()
    {
        // These remove the six handlers added in SubscribeEvents; removing a handler that was
        // never added leaves the event unchanged.
        GameBoardWindowController.Instance.WindowShowing -= GameBoardWindowController_WindowShowing;
        GameBoardWindowController.Instance.WindowShown -= GameBoardWindowController_WindowShown;
        GameBoardWindowController.Instance.WindowHiding -= GameBoardWindowController_WindowHiding;
        GameBoardWindowController.Instance.WindowHidden -= GameBoardWindowController_WindowHidden;
        GameBoardWindowController.Instance.StampToggleClicked -= GameBoardWindowController_StampToggleClicked;
        GameBoardWindowController.Instance.RotateButtonClicked -= GameBoardWindowController_RotateButtonClicked;
    }
}
