/*
 * Story tests drive the game only through host commands: Host.Start loads a scene, and Run issues
 * waits, button sends, toggles and drags, returning what they printed. The tests then inspect the
 * StoryModeController found in the loaded scene and read values from saved preferences. TestBase
 * clears preferences before each test, so any Save call must come before Host.Start for the scene
 * to read it. PlayAsDesigned chains level play into the story tests, so the full path from the
 * menu through stories and levels can be checked.
 */
using Assets.Scripts.Controllers.Common;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The story scenes through the host: dialogs, story mode, closing and the ending.
/// </summary>
public class StoryTests : TestBase
{
    /// <summary>
    /// Host command that presses the story window's Next button; several tests send it twice to get
    /// past a two-line story.
    /// </summary>
    private const string Next = "send StoryWindowController NextButton_OnClick";

    /// <summary>
    /// Looks the controller up in the scene that is active now, so it must be read after Host.Start
    /// and a wait, and read again after each scene change.
    /// </summary>
    private static StoryModeController StoryMode
    {
        get { return Object.FindObjectOfType<StoryModeController>(); }
    }

    private static string Scene
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    private static void Save(string key, int value)
    {
        PlayerPrefsController.Instance.Save(key, value);
    }

    /// <summary>
    /// Returns -1 for a key that was never saved, which keeps an unset key apart from a saved 0
    /// such as ShowGameEndHelp.
    /// </summary>
    private static int Saved(string key)
    {
        return PlayerPrefsController.Instance.GetInt(key, -1);
    }

    [Fact]
    public void StoryOpensWithTheFirstLineItsSpeakerAndColoursAndSavesTheStory()
    {
        Host.Start("Story 3");
        string shown = Run("wait 1", "show");

        Assert.Contains("window: StoryWindowController", shown);
        Assert.Contains("text StoryTextMesh: " + LanguageManager.Instance.GetTextValue("Story3.Dialog1"), shown);
        Assert.Contains("text SpeakerTextMesh: " + LanguageManager.Instance.GetTextValue("Story.Woman"), shown);
        var mode = StoryMode;
        var dialog = mode.Story.Dialogs[0];
        // The first line belongs to the woman, so her name sits on the left at x -4; the raven's
        // line puts it at +4.
        Assert.Equal(-4f, mode.SpeakerTextMesh.transform.localPosition.x);
        Assert.Equal(dialog.DialogColor, mode.StoryTextMesh.color);
        Assert.Equal(dialog.SpeakerColor, mode.SpeakerTextMesh.color);
        Assert.Equal(dialog.FillColor, mode.DialogFill.color);
        Assert.Equal(dialog.FrameColor, mode.ButtonFrameUp.color);
        Assert.Equal(new Vector2(0, 230), mode.TextBarAnchor.AnchorOffsetPixels);
        // Opening the story is enough to save its number; no line needs to be finished.
        Assert.Equal(3, Saved("LastCompletedStory"));
    }

    [Fact]
    public void NextShowsTheRavensLineOnTheRight()
    {
        Host.Start("Story 3");
        string shown = Run("wait 1", Next, "wait 2", "show");

        Assert.Contains("text StoryTextMesh: " + LanguageManager.Instance.GetTextValue("Story3.Dialog2"), shown);
        Assert.Contains("text SpeakerTextMesh: " + LanguageManager.Instance.GetTextValue("Story.Raven"), shown);
        var mode = StoryMode;
        Assert.Equal(4f, mode.SpeakerTextMesh.transform.localPosition.x);
        Assert.Equal(mode.Story.Dialogs[1].FillColor, mode.DialogFill.color);
        Assert.Contains("[GA] event Story3/NextButtonClick/ 1", shown);
    }

    [Fact]
    public void ALineWhoseSceneHoldsNoRavenStillShows()
    {
        Host.Start("Story 3");
        Run("wait 1");
        var dialog = StoryMode.Story.Dialogs[1];
        // The line object itself stays active even with no raven, and no exception reaches the
        // captured output.
        dialog.Raven = null;
        string shown = Run(Next, "wait 2", "show");

        Assert.True(dialog.gameObject.activeSelf);
        Assert.Contains("text StoryTextMesh: " + LanguageManager.Instance.GetTextValue("Story3.Dialog2"), shown);
        Assert.DoesNotContain("EXCEPTION", Output);
    }

    [Fact]
    public void AfterTheLastLineTheStorysLevelLoads()
    {
        Host.Start("Story 2");
        // Story 2 has two lines: the first Next shows line two, and the second Next ends the story
        // and loads Level 3.
        Run("wait 1", Next, "wait 2", Next, "wait 3");

        Assert.Equal("Level 3", Scene);
    }

    [Fact]
    public void StoryModeGoesOnToTheNextStoryBelowTheStopIndexThenToTheMenu()
    {
        // With StoryMode on and StopStoryIndex 4, story 3 is below the stop and goes on to Story
        // 4. Story 4 is not below it, so the game returns to the menu.
        Save("StoryMode", 1);
        Save("StopStoryIndex", 4);
        Host.Start("Story 3");
        Run("wait 1", Next, "wait 2", Next, "wait 3");
        Assert.Equal("Story 4", Scene);

        Run("wait 1", Next, "wait 2", Next, "wait 3");
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void ReplayingAnEarlierStoryNeverLowersTheSavedStory()
    {
        // Story 2 is lower than the saved 5, so the saved value is kept.
        Save("LastCompletedStory", 5);
        Host.Start("Story 2");
        Run("wait 1");

        Assert.Equal(5, Saved("LastCompletedStory"));
    }

    [Fact]
    public void CloseReturnsToTheMainMenu()
    {
        Host.Start("Story 5");
        string output = Run("wait 1", "send StoryWindowController CloseButton_OnClick", "wait 2");

        Assert.Equal("MainMenu", Scene);
        Assert.Contains("Story5/CloseButtonClick", output);
    }

    [Fact]
    public void TheEndingLightsTheCharactersSavesCongratsAndTheMenuShowsThem()
    {
        Host.Start("Story 17");
        // After 4.1 seconds the ending scene is still showing. Two more seconds bring the main
        // menu.
        Run("wait 1", Next, "wait 2", Next, "wait 4.1");
        Assert.Equal("Story 17", Scene);
        var ending = (Story17StoryModeController)StoryMode;
        Assert.False(ending.TextBar.activeSelf);
        Assert.Equal(Color.white, ending.WomanShape.color);
        Assert.Equal(new Vector3(30, 30, 1), ending.Glow1.scale);

        string shown = Run("wait 2", "show");
        Assert.Equal("MainMenu", Scene);
        // Outside story mode the ending sets the congrats flag to 1 and the help flag to 0. Story
        // mode swaps the two.
        Assert.Equal(1, Saved("ShowGameEndCongrats"));
        Assert.Equal(0, Saved("ShowGameEndHelp"));
        Assert.Contains("window: CongratsWindowController", shown);
    }

    [Fact]
    public void TheEndingInStoryModeSavesTheHelpScreen()
    {
        Save("StoryMode", 1);
        Save("StopStoryIndex", 17);
        Host.Start("Story 17");
        string shown = Run("wait 1", Next, "wait 2", Next, "wait 7", "show");

        Assert.Equal("MainMenu", Scene);
        Assert.Equal(0, Saved("ShowGameEndCongrats"));
        Assert.Equal(1, Saved("ShowGameEndHelp"));
        Assert.Contains("window: HelpUsDonateWindowController", shown);
    }

    [Fact]
    public void EveryStoryHasTextForBothLinesAndBothSpeakers()
    {
        // Each of the 17 stories is loaded in turn; the 0.1 s wait only lets its controller start.
        for (int story = 1; story <= 17; story++)
        {
            Host.Start("Story " + story);
            Run("wait 0.1");
            foreach (var dialog in StoryMode.Story.Dialogs)
            {
                // The localization key is the failure message, so a failing assert names the line
                // that has no text.
                Assert.False(string.IsNullOrEmpty(dialog.TranslatedText), dialog.SmartLocalizationKey);
                Assert.False(string.IsNullOrEmpty(dialog.TranslatedCharacterName), dialog.SmartLocalizationKey);
            }
        }
        Assert.DoesNotContain("EXCEPTION", Output);
        Assert.DoesNotContain("ERROR", Output);
    }

    /// <summary>Plays a level as its designer solved it: each designer stamp toggled, turned,
    /// dragged to its cell and used; then Finish and the game over window's Play.</summary>
    private void PlayAsDesigned(int level)
    {
        Run("wait 5");
        var stamps = MapController.Instance.Stamps;
        foreach (var d in LevelScene.DesignerStamps(level))
        {
            // Toggle buttons are numbered from 1, so the stamp at list index 0 uses Stamp1.
            int toggle = stamps.IndexOf(d.Stamp) + 1;
            Run("toggle GameBoardWindowController Stamp" + toggle + "ToggleButton Stamp" + toggle + "_OnToggle", "wait 0.5");
            // Each click turns the stamp 90 degrees; a rotation of 270 gives 3 clicks.
            for (int r = 0; r < d.Rotation / 90; r++) Run("send GameBoardWindowController RotateRightButton_OnClick", "wait 0.5");
            // The use button gets its down event and then its click, matching a real press.
            Run("drag " + d.X + " " + d.Y, "wait 0.5",
                "send StampsController UseStampButton_OnDown", "send StampsController UseStampButton_OnClick", "wait 2");
        }
        Run("send GameBoardWindowController FinishButton_OnClick", "wait 3");
        // Finishing must save this level as the last one completed before Play moves on.
        Assert.Equal(level, Saved("LastCompletedLevel"));
        Run("send GameOverWindowController PlayButton_OnClick", "wait 3");
    }

    [Fact]
    public void PlayOnAFreshStartLeadsThroughStory1AndTwoLevelsToStory2AndLevel3()
    {
        Host.Start("MainMenu");
        Run("wait 1", "send MainMenuWindowController PlayButton_OnClick", "wait 2");
        Assert.Equal("Story 1", Scene);

        Run(Next, "wait 2", Next, "wait 3");
        Assert.Equal("Level 1", Scene);
        PlayAsDesigned(1);
        Assert.Equal("Level 2", Scene);
        PlayAsDesigned(2);
        Assert.Equal("Story 2", Scene);

        Run("wait 1", Next, "wait 2", Next, "wait 3");
        Assert.Equal("Level 3", Scene);
        // Story 1 and then Story 2 were played, so the saved value ends at 2.
        Assert.Equal(2, Saved("LastCompletedStory"));
        Assert.DoesNotContain("EXCEPTION", Output);
        Assert.DoesNotContain("ERROR", Output);
    }
}
