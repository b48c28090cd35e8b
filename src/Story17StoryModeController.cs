/*
 * Drives the Next button of the final story scene. While dialogs remain, the text bar slides down
 * out of view, the story advances and the bar slides back up. After the last dialog, tweens run in
 * a chain: a short delay, then the bar fading out while the characters brighten from black and a
 * glow grows. After that comes a blackout, after which end-screen preferences are saved and the
 * main menu scene loads.
 */
using System;
using Assets.Scripts.Animators;
using Assets.Scripts.Controllers.Common;
using Assets.Scripts.Controllers.Game;
using Assets.Scripts.Controllers.Interface;
using UnityEngine;
using Random = UnityEngine.Random;

public class Story17StoryModeController : StoryModeController
{
    public GameObject TextBar;
    public tk2dTextMesh TextBarTM;
    public tk2dTextMesh SpeakerTM;
    public tk2dSprite TextBarFillS;
    public tk2dSprite TextBarFrameS;
    public GameObject CloseButton;
    public tk2dSprite WomanShape;
    public tk2dSprite RavenShape;
    public tk2dSprite Glow1;
    public tk2dSprite Glow2;


    protected override void StoryWindowController_NextButtonClicked()
    {
        if (!Story.HasNext())
        {
            // Each step adds a new FloatValueAnimator to this object, and each Completed handler
            // starts the next step. The order is a 0.5 delay, then fade, character colour and glow
            // together, then the blackout.
            FloatValueAnimator delayAnimator = gameObject.AddComponent<FloatValueAnimator>();
            delayAnimator.Completed += () =>
            {
                FloatValueAnimator textBarFadeAnimator = gameObject.AddComponent<FloatValueAnimator>();
                textBarFadeAnimator.FloatValueChanged += f =>
                {
                    // Alpha of the body text, speaker name, fill and frame follows f from 1 down
                    // to 0. Each color is read first, so only alpha changes.
                    Color col = TextBarTM.color;
                    col.a = f;
                    TextBarTM.color = col;
                    col = SpeakerTM.color;
                    col.a = f;
                    SpeakerTM.color = col;
                    col = TextBarFillS.color;
                    col.a = f;
                    TextBarFillS.color = col;
                    col = TextBarFrameS.color;
                    col.a = f;
                    TextBarFrameS.color = col;
                };
                textBarFadeAnimator.Completed += () =>
                {
                    // The bar and close button are deactivated only once the fade has finished.
                    TextBar.SetActive(false);
                    CloseButton.SetActive(false);
                };
                textBarFadeAnimator.AnimateValue(1, 0, 1.25f, GoEaseType.SineInOut);
                FloatValueAnimator characterColorAnimator = gameObject.AddComponent<FloatValueAnimator>();
                characterColorAnimator.FloatValueChanged += f =>
                {
                    // The characters go from black at 0 to white at 1 in even grey steps over 2,
                    // shorter than the glow's 3.5, so they reach white before the glow ends.
                    Color col = Color.black;
                    col.r = f;
                    col.g = f;
                    col.b = f;
                    WomanShape.color = col;
                    RavenShape.color = col;
                };
                characterColorAnimator.AnimateValue(0, 1, 2, GoEaseType.SineIn);
                FloatValueAnimator glowAnimator = gameObject.AddComponent<FloatValueAnimator>();
                glowAnimator.FloatValueChanged += f =>
                {
                    Color col = Color.white;
                    col.a = f;
                    Glow1.color = col;
                    Glow2.color = col;
                    // Glow scale follows alpha and reaches 30 in x and y at full opacity.
                    Glow1.scale=new Vector3(f*30,f*30,1);
                    Glow2.scale=new Vector3(f*30,f*30,1);
                };
                glowAnimator.Completed += () =>
                {
                    // The handler is attached before ShowBlackout is called, so it is in place
                    // when the blackout reports shown.
                    UIController.Instance.BlackoutShown += () =>
                {
                    // The two end-screen flags are always saved as opposites, chosen by the
                    // StoryMode preference.
                    if (Singleton<PlayerPrefsController>.Instance.GetBool("StoryMode", false))
                    {
                        Singleton<PlayerPrefsController>.Instance.Save("ShowGameEndCongrats", false);
                        Singleton<PlayerPrefsController>.Instance.Save("ShowGameEndHelp", true);
                    }
                    else
                    {
                        Singleton<PlayerPrefsController>.Instance.Save("ShowGameEndCongrats", true);
                        Singleton<PlayerPrefsController>.Instance.Save("ShowGameEndHelp", false);
                    }
                    FloatValueAnimator menuDelayAnimator = gameObject.AddComponent<FloatValueAnimator>();
                    // The 0.1 tween only acts as a short delay before MainMenu loads.
                    menuDelayAnimator.Completed += () => Singleton<ScenesController>.Instance.LoadNextScene("MainMenu");
                    menuDelayAnimator.AnimateValue(0, 1, .1f);
                    };
                    UIController.Instance.ShowBlackout(1, 0.5f, 0.5f);
                    // Audio pausing starts together with the blackout.
                    AudioController.PauseAll(0.5f);
                };
                glowAnimator.AnimateValue(0, 1, 3.5f, GoEaseType.SineIn);
            };
            delayAnimator.AnimateValue(0, 1, .5f, GoEaseType.Linear);
        }
        else
        {


            // The bar slides out to y -400 and back in to y 230, keeping its x, with the dialog
            // switched in between.
            Vector2ValueAnimator slideOutAnimator = gameObject.AddComponent<Vector2ValueAnimator>();
            slideOutAnimator.Vector2ValueChanged += vector2 => TextBarAnchor.AnchorOffsetPixels = vector2;
            slideOutAnimator.Completed += () =>
            {
                DialogController currentDialog;
                // HasNext was true on entry, so Next moves to and shows the following dialog
                // before SetDialog applies it.
                Story.Next(out currentDialog);
                SetDialog(currentDialog);
                Vector2ValueAnimator slideInAnimator = gameObject.AddComponent<Vector2ValueAnimator>();
                slideInAnimator.Vector2ValueChanged +=
                    vector2 => TextBarAnchor.AnchorOffsetPixels = vector2;
                // The slide-in starts from where the slide-out left the anchor, at y -400.
                slideInAnimator.AnimateValue(
                    TextBarAnchor.AnchorOffsetPixels,
                    new Vector2(TextBarAnchor.AnchorOffsetPixels.x, 230),
                    0.6f,
                    GoEaseType.SineInOut);
            };
            slideOutAnimator.AnimateValue(
                TextBarAnchor.AnchorOffsetPixels,
                new Vector2(TextBarAnchor.AnchorOffsetPixels.x, -400),
                0.6f,
                GoEaseType.SineInOut);
        }
    }
}
