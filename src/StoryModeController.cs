/*
 * Runs a story scene: it opens the story window, records the story number taken from the scene
 * name, shows the first dialog and slides the text bar in. Each Next click slides the bar out,
 * advances the StoryController, restyles the text and sprites through SetDialog, and slides the
 * bar back. When no dialog is left, or Close is clicked, a blackout is shown and a scene is loaded
 * after the blackout's shown event. Both button handlers are hooked in Awake, so they are in place
 * before Start opens the window.
 */
using Assets.Scripts.Animators;
using Assets.Scripts.Controllers.Common;
using Assets.Scripts.Controllers.Game;
using Assets.Scripts.Controllers.Interface;
using UnityEngine;

/// <summary>
/// Represents story controller.
/// </summary>
public class StoryModeController : Singleton<StoryModeController>
{
    #region

    public tk2dCamera Camera;

    /// <summary>
    /// Its AnchorOffsetPixels y is animated to 230 while a dialog is shown and to -400 while
    /// dialogs are switched. The x value is always kept.
    /// </summary>
    public tk2dCameraAnchor TextBarAnchor;

    public tk2dTextMesh StoryTextMesh;

    public tk2dTextMesh SpeakerTextMesh;

    public tk2dSprite ButtonFillUp;

    public tk2dSprite ButtonFrameUp;

    public tk2dSprite ButtonFillDown;

    public tk2dSprite ButtonFrameDown;

    public tk2dSprite DialogFill;

    public tk2dSprite DialogFrame;

    #endregion

    #region Fields

    /// <summary>
    /// Represents current Story.
    /// </summary>
    public StoryController Story;

    #endregion

    /// <summary>
    /// Performs actions after awake initialization.
    /// </summary>
    private void Awake()
    {
        StoryWindowController.Instance.NextButtonClicked += StoryWindowController_NextButtonClicked;
        StoryWindowController.Instance.CloseButtonClicked += StoryWindowController_CloseButtonClicked;
    }

    /// <summary>
    /// Performs actions after start initialization.
    /// </summary>
    private void Start()
    {
        UIController.Instance.HideBlackout(0.25f);
        UIController.Instance.OpenWindow<StoryWindowController>();

        // The scene name must be a word, a space and a number, such as "Story 3", which gives 3.
        // Any other form makes the index or int.Parse throw.
        int s = int.Parse(Singleton<ScenesController>.Instance.CurrentSceneName.Split(' ')[1]);

        SeasonsAnalyticsController.Instance.GALogScreen("Story" + s);

        // Only the highest story reached is saved: with 5 stored and story 3 playing, 5 stays.
        PlayerPrefsController.Instance.Save("LastCompletedStory", Mathf.Max(PlayerPrefsController.Instance.GetInt("LastCompletedStory", 0), s));

        // Dialog 0 is applied before the bar starts sliding in over 0.9 seconds.
        SetDialog(Story.Show(0));

        var vector2ValueAnimator = gameObject.AddComponent<Vector2ValueAnimator>();
        vector2ValueAnimator.Vector2ValueChanged += (vector2) =>
            {
                TextBarAnchor.AnchorOffsetPixels = vector2;
            };
        vector2ValueAnimator.AnimateValue(TextBarAnchor.AnchorOffsetPixels, new Vector2(TextBarAnchor.AnchorOffsetPixels.x, 230), 0.9f, GoEaseType.SineInOut);
    }

    #region Handlers

    /// <summary>
    /// Subscribes tо StoryWindowController.NextButtonClicked event
    /// </summary>
    protected virtual void StoryWindowController_NextButtonClicked()
    {
        int s = int.Parse(Singleton<ScenesController>.Instance.CurrentSceneName.Split(' ')[1]);

        SeasonsAnalyticsController.Instance.GALogEvent("Story" + s, "NextButtonClick", string.Empty, 1);

        var vector2ValueAnimator = gameObject.AddComponent<Vector2ValueAnimator>();
        vector2ValueAnimator.Vector2ValueChanged += (vector2) =>
            {
                TextBarAnchor.AnchorOffsetPixels = vector2;
            };
        // The next dialog is fetched only after the slide out completes, so the text changes while
        // the bar sits at -400.
        vector2ValueAnimator.Completed += () =>
        {
            DialogController dialog;
            // A false result from Next means the story is over. The scene change is queued on
            // BlackoutShown and started by ShowBlackout below, with all audio paused.
            if (!Story.Next(out dialog))
            {
                UIController.Instance.BlackoutShown += () =>
                {
                    var waitValueAnimator = gameObject.AddComponent<FloatValueAnimator>();
                    waitValueAnimator.Completed += () =>
                    {
                        // In story mode, stories play in sequence up to the stored StopStoryIndex:
                        // with i at 2 and a stop index of 4, "Story 3" loads, and with i at 4 the
                        // main menu loads. Outside story mode, NextSceneName is loaded.
                        if (PlayerPrefsController.Instance.GetBool("StoryMode", false))
                        {
                            int stopStoryIndex = PlayerPrefsController.Instance.GetInt("StopStoryIndex", 0);
                            var i = int.Parse(Singleton<ScenesController>.Instance.CurrentSceneName.Split(' ')[1]);
                            if (i < stopStoryIndex)
                            {
                                var f2ValueAnimator = gameObject.AddComponent<FloatValueAnimator>();
                                f2ValueAnimator.Completed += () =>
                                {
                                    Singleton<ScenesController>.Instance.LoadNextScene("Story " + (i + 1));
                                };
                                f2ValueAnimator.AnimateValue(0, 1, 0.1f);
                            }
                            else
                            {
                                var fValueAnimator = gameObject.AddComponent<FloatValueAnimator>();
                                fValueAnimator.Completed += () =>
                                {
                                    Singleton<ScenesController>.Instance.LoadNextScene("MainMenu");
                                };
                                fValueAnimator.AnimateValue(0, 1, 0.1f);
                            }
                        }
                        else
                        {
                            var fValueAnimator = gameObject.AddComponent<FloatValueAnimator>();
                            fValueAnimator.Completed += () =>
                            {
                                Singleton<ScenesController>.Instance.LoadNextScene(Singleton<ScenesController>.Instance.NextSceneName);
                            };

                            fValueAnimator.AnimateValue(0, 1, 0.1f);
                        }
                    };
                    waitValueAnimator.AnimateValue(0, 1, 0.1f);
                };
                UIController.Instance.ShowBlackout(0.2f, 0.2f, 0.2f);
                AudioController.PauseAll(0.25f);
            }
            // This also runs after the last dialog, and the bar still slides back up while the
            // blackout is showing.
            SetDialog(dialog);
            var v2ValueAnimator = gameObject.AddComponent<Vector2ValueAnimator>();
            v2ValueAnimator.Vector2ValueChanged += (vector2) =>
            {
                TextBarAnchor.AnchorOffsetPixels = vector2;
            };
            v2ValueAnimator.AnimateValue(TextBarAnchor.AnchorOffsetPixels, new Vector2(TextBarAnchor.AnchorOffsetPixels.x, 230), 0.9f, GoEaseType.SineInOut);
        };
        vector2ValueAnimator.AnimateValue(TextBarAnchor.AnchorOffsetPixels, new Vector2(TextBarAnchor.AnchorOffsetPixels.x, -400), 0.9f, GoEaseType.SineInOut);
    }

    /// <summary>
    /// Sets dialog to TextMesh's.
    /// </summary>
    /// <param name="dialog">
    /// Target dialog.
    /// </param>
    protected void SetDialog(DialogController dialog)
    {
        // Unity's object test is false for null and for destroyed objects, so in those cases
        // nothing is restyled and the previous dialog stays.
        if (dialog)
        {
            ButtonFillUp.color = dialog.FillColor;
            ButtonFillDown.color = dialog.FillColor;
            DialogFill.color = dialog.FillColor;
            ButtonFrameUp.color = dialog.FrameColor;
            ButtonFrameDown.color = dialog.FrameColor;
            DialogFrame.color = dialog.FrameColor;
            StoryTextMesh.text = dialog.TranslatedText;
            // maxChars is sized to the new text's length so the mesh holds exactly this dialog's
            // characters.
            StoryTextMesh.maxChars = StoryTextMesh.text.Length;
            StoryTextMesh.color = dialog.DialogColor;
            // Left and Right put the speaker name at a local x of -4 or 4, keeping y and z. Any
            // other side leaves the name where the last dialog placed it.
            switch (dialog.SpeakerSide)
            {
                case Sides.Left:
                    SpeakerTextMesh.transform.localPosition = new Vector3(-4, SpeakerTextMesh.transform.localPosition.y, SpeakerTextMesh.transform.localPosition.z);
                    break;
                case Sides.Right:
                    SpeakerTextMesh.transform.localPosition = new Vector3(4, SpeakerTextMesh.transform.localPosition.y, SpeakerTextMesh.transform.localPosition.z);
                    break;
            }
            SpeakerTextMesh.text = dialog.TranslatedCharacterName;
            SpeakerTextMesh.maxChars = SpeakerTextMesh.text.Length;
            SpeakerTextMesh.color = dialog.SpeakerColor;
        }
    }

    /// <summary>
    /// Subscribes tо StoryWindowController.CloseButtonClicked event
    /// </summary>
    private void StoryWindowController_CloseButtonClicked()
    {
        // The handler is attached before ShowBlackout runs, so it is subscribed when the blackout
        // reports itself shown. The analytics event and a 0.1 second wait then lead to the main
        // menu.
        UIController.Instance.BlackoutShown += () =>
        {
            int s = int.Parse(Singleton<ScenesController>.Instance.CurrentSceneName.Split(' ')[1]);

            SeasonsAnalyticsController.Instance.GALogEvent("Story" + s, "CloseButtonClick", string.Empty, 1);

            var fValueAnimator = gameObject.AddComponent<FloatValueAnimator>();
            fValueAnimator.Completed += () =>
            {
                Singleton<ScenesController>.Instance.LoadNextScene("MainMenu");
            };

            fValueAnimator.AnimateValue(0, 1, 0.1f);
        };
        UIController.Instance.ShowBlackout(0.7f, 0f, 0f);
        AudioController.PauseAll(0.5f);
    }

    #endregion
}
