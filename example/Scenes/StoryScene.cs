/*
 * Builds story scene K. The next scene is the level at the Kth story index, or the main menu after
 * the ending. One story controller holds two dialogs, the woman's then the raven's, and both move
 * and scale the same two character objects. The raven's dialog picks the woman up where the first
 * dialog left her, at (-2.5, -1) and scale 1.05. Story 17 uses the ending controller, which also
 * receives the text bar, its texts and sprites, and the two shapes. The shapes are tinted black,
 * and the glows are set fully transparent with zero scale after Fill creates them.
 */
using System.Collections.Generic;
using Assets.Scripts.Controllers.Game;
using Assets.Scripts.Controllers.Interface;
using UnityEngine;

/// <summary>
/// Builds "Story K" (K 1..17, 17 being the ending) as its scene file would hold it. Creation order is
/// the order of Awake and Start: the window comes before the controller that subscribes to it in
/// Awake, and the dialogs (left active) come before the story mode controller, so that each dialog
/// has read its text in Start before the first line is shown.
/// </summary>
public static class StoryScene
{
    private static readonly Color WomanFill = new Color(0.96f, 0.89f, 0.74f, 1f);
    private static readonly Color WomanFrame = new Color(0.55f, 0.35f, 0.2f, 1f);
    private static readonly Color WomanText = new Color(0.3f, 0.2f, 0.1f, 1f);
    private static readonly Color WomanName = new Color(0.8f, 0.3f, 0.2f, 1f);
    private static readonly Color RavenFill = new Color(0.2f, 0.22f, 0.3f, 1f);
    private static readonly Color RavenFrame = new Color(0.05f, 0.05f, 0.1f, 1f);
    private static readonly Color RavenText = new Color(0.9f, 0.92f, 1f, 1f);
    private static readonly Color RavenName = new Color(0.6f, 0.7f, 1f, 1f);

    public static bool Build(int story)
    {
        if (story < 1 || story > 17) return false;

        var scenes = SceneBuilder.Add<ScenesController>("ScenesController");
        // Story K leads to the level at StoryIndices[K - 1]: Story 1 goes to Level 1 and Story 2
        // to Level 3. Story 17 returns to the main menu.
        scenes.NextSceneName = story <= 16 ? "Level " + Host.StoryIndices[story - 1] : "MainMenu";

        var analytics = SceneBuilder.Create("Analytics");
        // The two analytics components share one object and are not linked here.
        analytics.AddComponent<SeasonsAnalyticsController>();
        analytics.AddComponent<GoogleAnalyticsV4>();

        var ui = SceneBuilder.Add<UIController>("UIController");
        ui.BlackoutSprite = SceneBuilder.Add<tk2dSprite>("BlackoutSprite", ui.transform);
        ui.BlackoutSprite.color = new Color(1f, 1f, 1f, 1f);
        ui.DimmerSprite = SceneBuilder.Add<tk2dSprite>("DimmerSprite", ui.transform);
        ui.DimmerSprite.color = new Color(1f, 1f, 1f, 0f);
        ui.DimmerSprite.gameObject.SetActive(false);
        var window = SceneBuilder.Add<StoryWindowController>("StoryWindow", ui.transform);
        window.WindowPivotStartPosition = new Vector3(0, -20, 0);
        window.WindowPivotEndPosition = Vector3.zero;
        // The window starts at its pivot start, 20 units below its end position.
        window.transform.localPosition = window.WindowPivotStartPosition;
        // Fill runs after the pivots are set and creates the window's remaining object fields.
        SceneBuilder.Fill(window);

        // The two characters stand in the scene; both dialogs move and scale the same ones.
        var woman = SceneBuilder.Create("Woman").transform;
        // The woman starts at (-3, -1), the start of her first move, and the raven at (3, 1),
        // where the first dialog holds it.
        woman.localPosition = new Vector3(-3f, -1f, 0);
        var womanShape = SceneBuilder.Add<tk2dSprite>("WomanShape", woman);
        womanShape.SetSprite("woman");
        var raven = SceneBuilder.Create("Raven").transform;
        raven.localPosition = new Vector3(3f, 1f, 0);
        var ravenShape = SceneBuilder.Add<tk2dSprite>("RavenShape", raven);
        ravenShape.SetSprite("raven");

        var storyController = SceneBuilder.Add<StoryController>("StoryController");
        var womanDialog = Dialog(story, 1, storyController.transform, woman, womanShape, raven, ravenShape);
        womanDialog.SpeakerCharacter = Characters.Woman;
        womanDialog.SpeakerSide = Sides.Left;
        womanDialog.FillColor = WomanFill;
        womanDialog.FrameColor = WomanFrame;
        womanDialog.DialogColor = WomanText;
        womanDialog.SpeakerColor = WomanName;
        womanDialog.WomanMoveStartValue = new Vector2(-3f, -1f);
        // The woman steps half a unit right while her scale pulses between 1 and 1.05.
        womanDialog.WomanMoveEndValue = new Vector2(-2.5f, -1f);
        womanDialog.WomanScaleStartValue = new Vector2(1f, 1f);
        womanDialog.WomanScaleEndValue = new Vector2(1.05f, 1.05f);
        womanDialog.WomanScaleIsLooped = true;
        womanDialog.WomanScaleLoopType = GoLoopType.PingPong;
        // Start equals end, so the raven stays still during the woman's line.
        womanDialog.RavenMoveStartValue = womanDialog.RavenMoveEndValue = new Vector2(3f, 1f);
        womanDialog.RavenScaleStartValue = womanDialog.RavenScaleEndValue = new Vector2(1f, 1f);

        var ravenDialog = Dialog(story, 2, storyController.transform, woman, womanShape, raven, ravenShape);
        ravenDialog.SpeakerCharacter = Characters.Raven;
        ravenDialog.SpeakerSide = Sides.Right;
        ravenDialog.FillColor = RavenFill;
        ravenDialog.FrameColor = RavenFrame;
        ravenDialog.DialogColor = RavenText;
        ravenDialog.SpeakerColor = RavenName;
        ravenDialog.WomanMoveStartValue = ravenDialog.WomanMoveEndValue = new Vector2(-2.5f, -1f);
        // The woman's pulse from the first line settles back to her normal size.
        ravenDialog.WomanScaleStartValue = new Vector2(1.05f, 1.05f);
        ravenDialog.WomanScaleEndValue = new Vector2(1f, 1f);
        // This shorter time replaces the 0.8 that Dialog set.
        ravenDialog.WomanScaleTime = 0.3f;
        ravenDialog.RavenMoveStartValue = new Vector2(3f, 1f);
        // The raven steps to (2.5, 1.5) while its scale pulses between 1 and 1.1.
        ravenDialog.RavenMoveEndValue = new Vector2(2.5f, 1.5f);
        ravenDialog.RavenScaleStartValue = new Vector2(1f, 1f);
        ravenDialog.RavenScaleEndValue = new Vector2(1.1f, 1.1f);
        ravenDialog.RavenScaleIsLooped = true;
        ravenDialog.RavenScaleLoopType = GoLoopType.PingPong;
        // List order sets the order of the lines: the woman first, then the raven.
        storyController.Dialogs = new List<DialogController> { womanDialog, ravenDialog };

        StoryModeController storyMode = story == 17
            ? SceneBuilder.Add<Story17StoryModeController>("StoryModeController")
            : SceneBuilder.Add<StoryModeController>("StoryModeController");
        storyMode.Story = storyController;
        storyMode.TextBarAnchor = SceneBuilder.Add<tk2dCameraAnchor>("TextBar", storyMode.transform);
        // The bar anchor sits 400 pixels down, holding the text, the speaker name above it, and
        // the fill and frame sprites.
        storyMode.TextBarAnchor.AnchorOffsetPixels = new Vector2(0, -400);
        var bar = storyMode.TextBarAnchor.transform;
        storyMode.StoryTextMesh = SceneBuilder.Add<tk2dTextMesh>("StoryTextMesh", bar);
        storyMode.SpeakerTextMesh = SceneBuilder.Add<tk2dTextMesh>("SpeakerTextMesh", bar);
        storyMode.SpeakerTextMesh.transform.localPosition = new Vector3(0f, 1.2f, -1f);
        storyMode.DialogFill = SceneBuilder.Add<tk2dSprite>("DialogFill", bar);
        storyMode.DialogFrame = SceneBuilder.Add<tk2dSprite>("DialogFrame", bar);

        var ending = storyMode as Story17StoryModeController;
        // Unity's bool test is false here for the plain controller, since the cast then yields
        // null.
        if (ending)
        {
            // The ending fades the same bar, texts and characters the scene already holds.
            ending.TextBar = bar.gameObject;
            ending.TextBarTM = storyMode.StoryTextMesh;
            ending.SpeakerTM = storyMode.SpeakerTextMesh;
            ending.TextBarFillS = storyMode.DialogFill;
            ending.TextBarFrameS = storyMode.DialogFrame;
            ending.WomanShape = womanShape;
            ending.RavenShape = ravenShape;
            // The characters stand as black shapes until the ending lights them up.
            womanShape.color = ravenShape.color = new Color(0f, 0f, 0f, 1f);
            // Fill comes after the fields above, so it keeps them and creates only the glows and
            // any other unset fields.
            SceneBuilder.Fill(ending);
            ending.Glow1.color = ending.Glow2.color = new Color(1f, 1f, 1f, 0f);
            // The glows start invisible: fully transparent and at zero size.
            ending.Glow1.scale = ending.Glow2.scale = new Vector3(0f, 0f, 1f);
        }
        else
        {
            SceneBuilder.Fill(storyMode);
        }
        return true;
    }

    private static DialogController Dialog(int story, int number, Transform parent,
        Transform woman, tk2dSprite womanShape, Transform raven, tk2dSprite ravenShape)
    {
        // The name combines story and line, such as "Story3_Dialog1".
        var dialog = SceneBuilder.Add<DialogController>("Story" + story + "_Dialog" + number, parent);
        // Unity serialises an unset string as "", so the key is taken from the object's name.
        dialog.SmartLocalizationKey = "";
        dialog.Woman = woman;
        dialog.WomanShape = womanShape;
        dialog.Raven = raven;
        dialog.RavenShape = ravenShape;
        // These defaults apply to both dialogs: 1 s moves and 0.8 s scales, all easing in and out.
        // Callers override them per dialog.
        dialog.WomanMoveTime = dialog.RavenMoveTime = 1f;
        dialog.WomanMoveEaseType = dialog.RavenMoveEaseType = GoEaseType.SineInOut;
        dialog.WomanScaleTime = dialog.RavenScaleTime = 0.8f;
        dialog.WomanScaleEaseType = dialog.RavenScaleEaseType = GoEaseType.SineInOut;
        return dialog;
    }
}
