/*
 * Drives level scenes through the test host with text commands and checks both the printed output
 * and the live controller state. Helpers build the command strings for the board's buttons. Stamp
 * chains a toggle, rotations, a drag and the two-step tap that places a stamp, and Solve feeds it
 * a level's designer stamps. Settings are written to PlayerPrefs before Host.Start so the scene
 * reads them on load. Assertions read back saved keys, audio category volumes, tile phases and
 * window types, mostly after waits long enough for the opening rewind to end.
 */
using System.Linq;
using System.Reflection;
using Assets.Scripts.Controllers.Interface;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The level scenes through the host: start, stamps, undo, finish, help, the windows after and
/// around the board, the tutorials and the map generator's editor calls.
/// </summary>
public class LevelTests : TestBase
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from reset audio category
    /// volumes.
    /// </summary>
    public LevelTests()
    {
        AudioController.Reset();
    }

    private static MapController Map
    {
        get { return MapController.Instance; }
    }

    private static GameBoardWindowController Board
    {
        get { return GameBoardWindowController.Instance; }
    }

    private static string Scene
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    private static string Window
    {
        // Gives the class name of the top window, which the tests compare against controller names
        // such as PauseWindowController.
        get { return UIController.Instance.GetCurrentWindow().GetType().Name; }
    }

    /// <summary>Starts a level and waits for the rewind and the board window.</summary>
    private string Open(int level)
    {
        // Five seconds covers the tile rewind and the board window opening; the returned text is
        // the output printed during that wait.
        Host.Start("Level " + level);
        return Run("wait 5");
    }

    private static string Toggle(int button)
    {
        // Builds a toggle command from three parts: the window, the stamp's toggle button and its
        // handler, all numbered from 1.
        return "toggle GameBoardWindowController Stamp" + button + "ToggleButton Stamp" + button + "_OnToggle";
    }

    private const string Pause = "send GameBoardWindowController PauseButton_OnClick";
    private const string Resume = "send PauseWindowController ResumeButton_OnClick";
    private const string Rotate = "send GameBoardWindowController RotateRightButton_OnClick";
    private const string Undo = "send GameBoardWindowController UnDoButton_OnClick";
    private const string Finish = "send GameBoardWindowController FinishButton_OnClick";

    /// <summary>Toggles a stamp on, turns it, drags it to a cell and taps it.</summary>
    private string Stamp(int button, int turns, int x, int y)
    {
        // Rotations only take effect on the chosen stamp, so the toggle has to come first.
        Run(Toggle(button));
        for (int i = 0; i < turns; i++) Run(Rotate);
        // The stamp is moved to the cell before the down-and-click pair; the last second lets the
        // tile step and the move count settle.
        return Run("drag " + x + " " + y, "send StampsController UseStampButton_OnDown", "send StampsController UseStampButton_OnClick", "wait 1");
    }

    /// <summary>Plays the level's designer stamps, in order.</summary>
    private void Solve(int level)
    {
        // Stamp buttons are 1-based, so a designer stamp at index 0 in Map.Stamps uses button 1. A
        // rotation of 270 becomes 270 / 90 = 3 presses of the rotate-right button.
        foreach (var d in LevelScene.DesignerStamps(level))
            Stamp(Map.Stamps.IndexOf(d.Stamp) + 1, d.Rotation / 90, d.X, d.Y);
    }

    private static (Phases, int)[] Tiles()
    {
        // A snapshot of phase and layer for each tile, in map order, so two snapshots can be
        // compared element by element.
        return Map.MapTiles.Select(t => (t.Phase, t.Layer)).ToArray();
    }

    private static Phases PhaseAt(int x, int y)
    {
        return Map.GetMapTile(x, y).Phase;
    }

    private void NoErrors()
    {
        // Any logged exception or error line fails the test, even if every other assertion passes.
        Assert.DoesNotContain("EXCEPTION", Output);
        Assert.DoesNotContain("ERROR", Output);
    }

    [Fact]
    public void LevelStartSetsSavedVolumesRewindsTheTilesByLayerThenOpensTheBoard()
    {
        // The saved audio keys are set before the scene starts so the level reads them on load.
        PlayerPrefs.SetInt("IsMusicMuted", 1);
        PlayerPrefs.SetFloat("SoundVolume", 0.5f);
        Host.Start("Level 2");
        var end = Map.EndPhase;
        // Half a second in, the rewind is still running: no window is open and every tile still
        // shows the end phase.
        string rewinding = Run("wait 0.5", "show");

        Assert.Contains("text ScreenInfo: Map 2", rewinding);
        Assert.Contains("window: none", rewinding);
        Assert.Equal(0f, AudioController.GetCategoryVolume("Music"));
        Assert.Equal(0.5f, AudioController.GetCategoryVolume("SFX"));
        Assert.All(Map.MapTiles, t => Assert.Equal(end, t.Phase));

        string open = Run("wait 4", "show");
        Assert.Contains("window: GameBoardWindowController", open);
        Assert.Contains("text MovesLabel: 2", open);
        Assert.Contains("buttons: stamps undo", open);
        // Once the rewind ends, tiles on a layer above 0 are at Phases.Eighth, and layer-0 tiles
        // keep the end phase.
        Assert.All(Map.MapTiles, t => Assert.Equal(t.Layer > 0 ? Phases.Eighth : end, t.Phase));
        Assert.Equal(0f, AudioController.GetCategoryVolume("Summer"));
        // The Winter category must sit just above the saved 0.5 sound volume but stay at or below
        // 0.6, while Summer stays silent.
        Assert.InRange(AudioController.GetCategoryVolume("Winter"), 0.501f, 0.6f);
        NoErrors();
    }

    [Fact]
    public void StampStepsTheCoveredTilesSpendsAMoveResetsTheTogglesAndAtZeroMovesShowsFinish()
    {
        Open(2);
        float winter = AudioController.GetCategoryVolume("Winter");
        // Stamp 1 turned twice (180 degrees) at cell (8, 12) moves that tile to Phases.First and
        // costs one move.
        Stamp(1, 2, 8, 12);

        Assert.Equal(Phases.First, PhaseAt(8, 12));
        Assert.Equal(1, Map.Moves);
        Assert.Equal("1", Board.MovesLabel.text);
        Assert.False(Board.Stamp1ToggleButton.IsOn);
        Assert.False(StampsController.Instance.StampSprite.gameObject.activeSelf);
        // Placing a stamp must lower the Winter volume from its value just after the board opened.
        Assert.True(AudioController.GetCategoryVolume("Winter") < winter);

        Stamp(2, 1, 15, 22);
        string shown = Run("show");
        Assert.Contains("buttons: finish undo", shown);
        // With the second stamp, level 2's moves reach 0: the finish button replaces the stamps
        // and progress is reported as 100 %.
        Assert.Contains("moves: 0, undos: 3, progress: 100 %", shown);
        Assert.Equal(0f, AudioController.GetCategoryVolume("Winter"));
        NoErrors();
    }

    [Fact]
    public void OnLevel1OnlyCell17_18TakesTheStamp()
    {
        Open(1);
        var before = Tiles();
        // On level 1 a stamp at (10, 10) still spends a move but leaves every tile as it was.
        Stamp(1, 0, 10, 10);

        Assert.Equal(1, Map.Moves);
        Assert.Equal(before, Tiles());

        // No wait follows this tap, so the move and the progress are checked straight after it.
        Run("drag 17 18", "send StampsController UseStampButton_OnDown", "send StampsController UseStampButton_OnClick");
        Assert.Equal(0, Map.Moves);
        Assert.Equal(1f, Map.GetMapProgress());
    }

    [Fact]
    public void UndoRestoresTheTilesReturnsTheMoveSpendsAnUndoAndHidesTheButtonAtZero()
    {
        Open(5);
        // The undo count is forced to 1 so a single undo brings it to 0.
        Map.Undos = 1;
        var before = Tiles();
        var layers = Map.Layers.ToArray();
        Stamp(1, 1, 6, 9);
        Assert.NotEqual(before, Tiles());

        string shown = Run(Undo, "wait 1", "show");
        Assert.Equal(before, Tiles());
        Assert.Equal(layers, Map.Layers);
        // After the undo, the move count is back to its start value, which equals the number of
        // designer stamps for level 5.
        Assert.Equal(LevelScene.DesignerStamps(5).Count, Map.Moves);
        Assert.Equal(0, Map.Undos);
        // Carriage returns are removed so the check works with either line ending; the line must
        // end right after "stamps", so the undo button is no longer listed.
        Assert.Contains("buttons: stamps\n", shown.Replace("\r", ""));
        Assert.False(Board.UndoButton.gameObject.activeSelf);
    }

    [Fact]
    public void UndoTurnsTheStampBackToTheRotationItWasUsedAt()
    {
        Open(2);
        var before = Tiles();
        Stamp(2, 1, 12, 20);
        Run(Toggle(2), Rotate, Rotate);

        Run(Undo, "wait 1");
        Assert.Equal(before, Tiles());
        Assert.Equal(270, StampsController.Instance.CurrentStamp.Rotation);
    }

    [Fact]
    public void FinishSavesProgressAndTheWinThenShowsThePercentage()
    {
        Open(1);
        Solve(1);
        string shown = Run(Finish, "wait 1.5", "show");

        Assert.Contains("window: GameOverWindowController", shown);
        Assert.Contains("text PercentageLabel: 100%", shown);
        // A win saves 1 as this level's progress and leaves the old-progress key at 0, its
        // default.
        Assert.Equal(1f, PlayerPrefs.GetFloat("LevelProgress1"));
        Assert.Equal(0f, PlayerPrefs.GetFloat("OldLevelProgress1"));
        Assert.Equal(1, PlayerPrefs.GetInt("LastCompletedLevel"));
        // The game board camera is off once the game-over window shows.
        Assert.False(Object.FindObjectOfType<MainLevelController>().GameBoardCamera.gameObject.activeSelf);
    }

    [Fact]
    public void ALossKeepsTheBestProgressAndNeverLowersTheLastCompletedLevel()
    {
        // A saved best of 0.5 and a last completed level of 9 are set so a weaker run on level 6
        // can be checked against them.
        PlayerPrefs.SetFloat("LevelProgress6", 0.5f);
        PlayerPrefs.SetInt("LastCompletedLevel", 9);
        Open(6);
        var first = LevelScene.DesignerStamps(6)[0];
        // Only the first designer stamp is played, which leaves progress between 1 % and 79 %.
        Stamp(1, first.Rotation / 90, first.X, first.Y);
        float progress = Map.GetMapProgress();
        Assert.InRange(progress, 0.01f, 0.79f);
        string shown = Run(Finish, "wait 1.5", "show");

        // The label shows this run's progress rounded to a whole percent, while both saved
        // progress keys keep 0.5 and the last completed level stays 9.
        Assert.Contains("text PercentageLabel: " + Mathf.RoundToInt(progress * 100) + "%", shown);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("OldLevelProgress6"));
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("LevelProgress6"));
        Assert.Equal(9, PlayerPrefs.GetInt("LastCompletedLevel"));
        // A finish with stamps played creates no help counter for the level.
        Assert.False(PlayerPrefs.HasKey("HelpCounterLevel6"));
    }

    [Fact]
    public void HelpButtonDropsInAfterTheRestartsAndReplaysTheDesignerStampsAsHints()
    {
        for (int i = 0; i < 3; i++)
        {
            // For each of the three opens the help button must not be listed yet.
            Assert.DoesNotContain(" help", Open(7) + Run("show"));
            Run(Finish, "wait 1.5", "send GameOverWindowController RestartButton_OnClick", "wait 1.5");
        }
        // After three finish-and-restart rounds the counter is 0, and six more seconds bring the
        // help button to y = 0 with its collider enabled.
        Assert.Equal(0, PlayerPrefs.GetInt("HelpCounterLevel7"));
        Run("wait 6");
        Assert.Equal(0f, Board.HelpButton.transform.localPosition.y);
        Assert.True(Board.HelpButtonCollider.enabled);

        var designer = LevelScene.DesignerStamps(7);
        Run("send GameBoardWindowController HelpButton_OnClick");
        // The first hint appears 0.5 s after the click and each later one 2.2 s after the
        // previous. The board is ready for input only once the last hint is shown.
        for (int i = 0; i < designer.Count; i++)
        {
            var d = designer[i];
            Assert.Contains("hint: p" + ((int)d.Stamp + 1) + " at (" + d.X + ", " + d.Y + "), rotation " + d.Rotation,
                Run("wait " + (i == 0 ? "0.5" : "2.2"), "show"));
            Assert.Equal(i == designer.Count - 1, Board.IsReadyToUse);
        }
        Run("wait 1");
        Assert.True(Board.IsReadyToUse);
        // One second after the last hint, the help button is back at y = 3 (compared to one
        // decimal place).
        Assert.Equal(3f, Board.HelpButton.transform.localPosition.y, 1);
    }

    [Fact]
    public void PauseRestartCostsAHelpOnlyAfterTheStampsAndAWinResetsTheCounter()
    {
        Open(8);
        // A restart from pause before any stamp is played leaves the help counter unsaved.
        Run(Pause, "wait 1", "send PauseWindowController RestartButton_OnClick", "wait 1.5");
        Assert.False(PlayerPrefs.HasKey("HelpCounterLevel8"));

        Run("wait 5");
        Stamp(1, 0, 5, 9);
        Stamp(1, 0, 5, 9);
        Run(Pause, "wait 1", "send PauseWindowController RestartButton_OnClick", "wait 1.5");
        // Two stamps followed by a pause-restart leave the level 8 counter at 2.
        Assert.Equal(2, PlayerPrefs.GetInt("HelpCounterLevel8"));

        Run("wait 5");
        Solve(8);
        Run(Finish, "wait 1");
        // Solving and finishing then sets the counter to 3.
        Assert.Equal(3, PlayerPrefs.GetInt("HelpCounterLevel8"));
    }

    [Fact]
    public void PauseResumesRestartsOrGoesToTheMainMenu()
    {
        Open(4);
        var camera = Object.FindObjectOfType<MainLevelController>().GameBoardCamera.gameObject;
        Run(Pause, "wait 1");
        Assert.Equal("PauseWindowController", Window);
        // Opening the pause window turns the game board camera off; resuming turns it back on.
        Assert.False(camera.activeSelf);

        Run(Resume, "wait 1");
        Assert.Equal("GameBoardWindowController", Window);
        Assert.True(Board.IsShown && camera.activeSelf);

        Stamp(1, 0, 5, 9);
        Run(Pause, "wait 1", "send PauseWindowController RestartButton_OnClick", "wait 1.5");
        Assert.Equal("Level 4", Scene);
        // The restart reloads level 4 with its move count back at 2, even though a stamp was
        // spent.
        Assert.Equal(2, Map.Moves);

        // The restarted level needs its opening wait before the pause button works again.
        Run("wait 5", Pause, "wait 1", "send PauseWindowController MainMenuButton_OnClick", "wait 1.5");
        Assert.Equal("MainMenu", Scene);
        NoErrors();
    }

    [Theory]
    [InlineData("RestartButton", 10, "Level 10")]
    [InlineData("PlayButton", 10, "Story 4")]
    [InlineData("MainMenuButton", 10, "MainMenu")]
    public void GameOverRestartsPlaysTheNextSceneOrGoesToTheMainMenu(string button, int level, string scene)
    {
        Open(level);
        Run(Finish, "wait 1.5", "send GameOverWindowController " + button + "_OnClick", "wait 1.5");
        Assert.Equal(scene, Scene);
        NoErrors();
    }

    [Fact]
    public void Level44AsksForARatingRateSavesItAndOpensTheStoreThenPlays()
    {
        Open(44);
        Run(Finish, "wait 1.5", "send GameOverWindowController PlayButton_OnClick", "wait 1");
        Assert.Equal("HelpUsRateWindowController", Window);

        string rated = Run("send HelpUsRateWindowController RateButton_OnClick", "wait 1.5");
        Assert.Contains("OpenURL: market://", rated);
        Assert.Equal(1, PlayerPrefs.GetInt("IsRated"));
        Assert.Equal("Level 45", Scene);
    }

    [Fact]
    public void Level20AsksForARatingFromTheThirdSession24HoursAfterTheLastPrompt()
    {
        PlayerPrefs.SetInt("SessionNumber", 3);
        // The last prompt time is stored in round-trip "o" format. At 50 hours ago with session 3
        // the prompt appears, while at 2 hours ago play goes straight to Story 7.
        PlayerPrefs.SetString("LastRateUsDate", System.DateTime.Now.AddHours(-50).ToString("o"));
        Open(20);
        Run(Finish, "wait 1.5", "send GameOverWindowController PlayButton_OnClick", "wait 1");
        Assert.Equal("HelpUsRateWindowController", Window);

        PlayerPrefs.SetString("LastRateUsDate", System.DateTime.Now.AddHours(-2).ToString("o"));
        Open(20);
        Run(Finish, "wait 1.5", "send GameOverWindowController PlayButton_OnClick", "wait 1.5");
        Assert.Equal("Story 7", Scene);
    }

    [Fact]
    public void TheRatingPromptsBackGoesOnToTheNextScene()
    {
        Open(44);
        Run(Finish, "wait 1.5", "send GameOverWindowController PlayButton_OnClick", "wait 1");
        Run("send HelpUsRateWindowController BackButton_OnClick", "wait 1.5");
        // Leaving the prompt with back saves no rating but still loads the next scene.
        Assert.False(PlayerPrefs.HasKey("IsRated"));
        Assert.Equal("Level 45", Scene);
    }

    [Fact]
    public void Level32AsksForADonationAndBackGoesOn()
    {
        Open(32);
        Run(Finish, "wait 1.5", "send GameOverWindowController PlayButton_OnClick", "wait 1");
        // Level 32's play button opens the donation window, and back continues to Story 9.
        Assert.Equal("GameDonateWindowController", Window);

        Run("send GameDonateWindowController BackButton_OnClick", "wait 1.5");
        Assert.Equal("Story 9", Scene);
    }

    [Fact]
    public void Level1TutorialPointsAtTheStampThenTheCellThenTheTapThenFinishAndHidesWhenDone()
    {
        Assert.Contains("pointing at StampToggleButton", Open(1) + Run("show"));
        var tutorial = Object.FindObjectOfType<Level1TutorialController>();

        Run(Toggle(1), "wait 0.5");
        // With the stamp toggled on, the hand object stays active but points at nothing until the
        // stamp is on the target cell.
        Assert.True(tutorial.HandMainObject.activeSelf);
        Assert.Contains("pointing at nothing", Run("show"));

        // A tap before the stamp is on the cell is not the tutorial's tap: its hint follows the drag.
        Run("send StampsController UseStampButton_OnDown", "send StampsController UseStampButton_OnClick", "drag 17 18", "wait 1");
        Assert.True(tutorial.HandMainObject.activeSelf);
        Assert.Contains("pointing at nothing", Run("show"));

        Run("send StampsController UseStampButton_OnDown", "send StampsController UseStampButton_OnClick", "wait 1.5");
        // The tap on (17, 18) completes the level's one cell, and the hand then points at the
        // finish button.
        Assert.Contains("pointing at FinishButton", Run("show"));

        Run(Finish);
        // Finish marks the tutorial completed and deactivates its object.
        Assert.True(tutorial.IsCompleted);
        Assert.False(tutorial.gameObject.activeSelf);
    }

    [Fact]
    public void Level2TutorialPointsAtEachStampAndTheRotateButtonInTurn()
    {
        // Level 2's pointer alternates: each stamp toggle leads to the rotate button, and after
        // the needed turns it points at nothing until the stamp is placed.
        Assert.Contains("pointing at StampToggleButton1", Open(2) + Run("show"));
        Assert.Contains("pointing at RotateButton", Run(Toggle(1), "show"));
        Assert.Contains("pointing at nothing", Run(Rotate, Rotate, "show"));
        Assert.Contains("pointing at StampToggleButton2", Run("drag 8 12", "send StampsController UseStampButton_OnDown", "send StampsController UseStampButton_OnClick", "show"));
        Assert.Contains("pointing at RotateButton", Run(Toggle(2), "show"));
        Assert.Contains("pointing at nothing", Run(Rotate, "show"));

        Run("drag 15 22", "send StampsController UseStampButton_OnDown", "send StampsController UseStampButton_OnClick");
        // Placing the second stamp removes the tutorial object and brings progress to 1.
        Assert.False(Object.FindObjectOfType<Level2TutorialController>());
        Assert.Equal(1f, Map.GetMapProgress());
    }

    [Fact]
    public void Level3TutorialPointsAtTheStampThenRotateAndOnceDoneStaysHiddenAfterAPause()
    {
        Assert.Contains("pointing at StampToggleButton", Open(3) + Run("show"));
        var tutorial = Object.FindObjectOfType<Level3TutorialController>();
        // A pause and resume before the first step leaves the pointer on the stamp toggle.
        Assert.Contains("pointing at StampToggleButton", Run(Pause, "wait 1", Resume, "wait 1", "show"));
        Assert.Contains("pointing at RotateButton", Run(Toggle(1), "show"));

        Run(Rotate);
        Assert.True(tutorial.IsCompleted);
        Assert.False(tutorial.gameObject.activeSelf);

        // Once completed, the tutorial stays inactive across a later pause and resume.
        Run(Pause, "wait 1", Resume, "wait 1");
        Assert.False(tutorial.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    public void ADestroyedTutorialLeavesNoHandlerOnTheStampsOrTheBoard(int level)
    {
        Open(level);
        var tutorial = Object.FindObjectOfType<TutorialController>();
        Object.DestroyImmediate(tutorial.gameObject);

        // Each private field declared on each class from the concrete type up to MonoBehaviour is
        // read once. Any delegate found must have no handler whose target is the destroyed
        // tutorial.
        foreach (var owner in new Component[] { StampsController.Instance, Board })
            for (var type = owner.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.GetValue(owner) is System.Delegate handlers)
                        Assert.DoesNotContain(handlers.GetInvocationList(), handler => handler.Target == (object)tutorial);
    }

    [Fact]
    public void TheHelpButtonsBlinkPulsesAndComesBackToItsScaleAndAlpha()
    {
        Host.Start("Level 5");
        // The board opens after 4 s, and 2 s later the help button background has grown past its
        // starting scale.
        Run("wait 4");
        var scale = Board.HelpButtonUpBackground.scale;

        Run("wait 2");
        Assert.True(Board.HelpButtonUpBackground.scale.x > scale.x);
        for (int i = 0; i < 2; i++)
        {
            // Checks are made at 8 s and at 16 s after the start; both times the scale matches the
            // start and the red icon is fully transparent.
            Run("wait " + (i == 0 ? 2 : 8));
            Assert.Equal(scale, Board.HelpButtonUpBackground.scale);
            Assert.Equal(0f, Board.HelpButtonUpIconRed.color.a);
        }
    }

    [Fact]
    public void HelpLeavesTheStampsTapAreaAsItWasWhenAStampIsChosenAgain()
    {
        // A counter of 0 makes the help button available on the first open, as after the three
        // restarts in the help test.
        PlayerPrefs.SetInt("HelpCounterLevel7", 0);
        Open(7);
        Run("wait 2", Toggle(1));
        // The tap area of the chosen stamp is recorded before help so it can be compared once
        // stamp 1 is chosen again.
        var size = StampsController.Instance.StampSprite.boxCollider.size;

        // Fifteen seconds covers the full hint replay, after which the board must accept input
        // again.
        Run("send GameBoardWindowController HelpButton_OnClick", "wait 15");
        Assert.True(Board.IsReadyToUse);
        Run(Toggle(1));
        Assert.Equal(size, StampsController.Instance.StampSprite.boxCollider.size);
    }

    [Fact]
    public void MapGeneratorEditorCallsChangeTheBoard()
    {
        Open(12);
        var end = Map.EndPhase;
        Run("call MapGenerator FinalPhaseUp");
        // FinalPhaseUp raises the end phase by one and moves tile (1, 5) with it; FinalPhaseDown
        // brings the tile back.
        Assert.Equal(end + 1, Map.EndPhase);
        Assert.Equal(end + 1, PhaseAt(1, 5));
        Run("call MapGenerator FinalPhaseDown");
        Assert.Equal(end, PhaseAt(1, 5));

        Run("call MapGenerator LockAll");
        Assert.All(Map.MapTiles, t => Assert.True(t.IsLock));
        Run("call MapGenerator Unlock 1 23 5 31");
        // The unlock bounds give 23 - 1 = 22 by 31 - 5 = 26, so exactly 572 tiles end up unlocked.
        Assert.Equal(22 * 26, Map.MapTiles.Count(t => !t.IsLock));

        var hill = Map.GetMapTile(6, 12).Tree.TreeSprite;
        var flat = Map.GetMapTile(12, 25).Tree.TreeSprite;
        Assert.Equal(1f, hill.color.r);
        Assert.Equal(0.9f, flat.color.r, 3);
        // The height map is row-major: index 25 * SizeX + 12 is cell (12, 25), the flat tile.
        // After SetShadows the hill's tree drops to 0.9 red and the flat one rises to 1.
        Map.HeightMap[25 * Map.SizeX + 12] = 4;
        Run("call MapGenerator SetShadows");
        Assert.Equal(0.9f, hill.color.r, 3);
        Assert.Equal(1f, flat.color.r);

        Run("call MapGenerator HideTrees");
        Assert.False(hill.gameObject.activeSelf);
        Run("call MapGenerator ShowTrees", "call MapGenerator Refresh", "wait 0.5");
        Assert.True(hill.gameObject.activeSelf);
        // Half a second after ShowTrees and Refresh, the tree is active with an alpha strictly
        // between 0 and 1.
        Assert.InRange(hill.color.a, 0.01f, 0.99f);

        Run("call MapGenerator RemoveMapGrid");
        Assert.Equal(0, Map.TilesHolder.childCount);
        Run("call MapGenerator GenerateMapGrid Third");
        // Regenerating makes 24 * 36 = 864 tile objects, all at the requested phase.
        Assert.Equal(24 * 36, Map.TilesHolder.childCount);
        Assert.All(Map.MapTiles, t => Assert.Equal(Phases.Third, t.Phase));
        NoErrors();
    }
}
