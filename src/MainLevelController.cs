/*
 * Runs one level scene. On start it applies the saved audio settings and starts the main and four
 * season tracks. It then shows the finished board and plays it back layer by layer before it opens
 * the game board window. Afterwards it only reacts to the window and stamp events it subscribes to
 * in Awake. Most screen changes follow one order: attach a handler to BlackoutShown, then call
 * ShowBlackout, so the camera switch, window change or scene load happens while the screen is
 * covered. Stamp use and undo change the move and undo counters on the map singleton, then call
 * AdjustMusicToMap to rebalance the season tracks.
 */
using Assets.Scripts.Animators;
using Assets.Scripts.Controllers.Common;
using Assets.Scripts.Controllers.Game;
using Assets.Scripts.Controllers.Interface;
using SmartLocalization;
using UnityEngine;

/// <summary>
/// Holds little state of its own. The map, stamps, windows and scenes are reached through their
/// singleton Instance properties; only the board camera, the audio handles and the help flag live
/// here.
/// </summary>
public class MainLevelController : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Renders the board. It is switched off under the blackout before the pause or game-over
    /// window opens, and switched back on when play resumes from pause.
    /// </summary>
    public Camera GameBoardCamera;

    /// <summary>
    /// Handles returned by the five Play calls in Start. AdjustMusicToMap changes season loudness
    /// by category name, not through these handles.
    /// </summary>
    private AudioObject _mainAudioObject,
                        _autumnAudioObject,
                        _springAudioObject,
                        _summerAudioObject,
                        _winterAudioObject;

    /// <summary>
    /// Set once the help button is pressed. On a winning finish it is saved per level under
    /// HelpButtonUsedLevel.
    /// </summary>
    private bool _helpUsed;

    #endregion

    #region Unity Methods

    /// <summary>
    /// Attaches every handler before Start runs, so the handlers are already in place when the
    /// rewind in Start ends by opening the game board window.
    /// </summary>
    private void Awake()
    {
        GameBoardWindowController.Instance.WindowShowing += GameBoardWindowController_WindowShowing;
        GameBoardWindowController.Instance.WindowShown += GameBoardWindowController_WindowShown;
        GameBoardWindowController.Instance.WindowHiding += GameBoardWindowController_WindowHiding;
        GameBoardWindowController.Instance.WindowHidden += GameBoardWindowController_WindowHidden;
        GameBoardWindowController.Instance.PauseButtonClicked += GameBoardWindowController_PauseButtonClicked;
        GameBoardWindowController.Instance.UndoButtonClicked += GameBoardWindowController_UndoButtonClicked;
        GameBoardWindowController.Instance.FinishButtonClicked += GameBoardWindowController_FinishButtonClicked;
        GameBoardWindowController.Instance.HelpButtonClicked += GameBoardWindowController_HelpButtonClicked;

        // Stamp placement is raised by the stamps controller, not by the board window.
        StampsController.Instance.UseStampButtonClicked += StampController_UseStampButtonClicked;

        PauseWindowController.Instance.WindowShowing += PauseWindowController_WindowShowing;
        PauseWindowController.Instance.WindowShown += PauseWindowController_WindowShown;
        PauseWindowController.Instance.WindowHiding += PauseWindowController_WindowHiding;
        PauseWindowController.Instance.WindowHidden += PauseWindowController_WindowHidden;
        PauseWindowController.Instance.ResumeButtonClicked += PauseWindowController_ResumeButtonClicked;
        PauseWindowController.Instance.RestartButtonClicked += PauseWindowController_RestartButtonClicked;
        PauseWindowController.Instance.MainMenuButtonClicked += PauseWindowController_MainMenuButtonClicked;

        GameOverWindowController.Instance.WindowShowing += GameOverWindowController_WindowShowing;
        GameOverWindowController.Instance.WindowShown += GameOverWindowController_WindowShown;
        GameOverWindowController.Instance.WindowHiding += GameOverWindowController_WindowHiding;
        GameOverWindowController.Instance.WindowHidden += GameOverWindowController_WindowHidden;
        GameOverWindowController.Instance.RestartButtonClicked += GameOverWindowController_RestartButtonClicked;
        GameOverWindowController.Instance.PlayButtonClicked += GameOverWindowController_PlayButtonClicked;
        GameOverWindowController.Instance.MainMenuButtonClicked += GameOverWindowController_MainMenuButtonClicked;

        HelpUsRateWindowController.Instance.WindowShowing += HelpUsRateWindowController_WindowShowing;
        HelpUsRateWindowController.Instance.WindowShown += HelpUsRateWindowController_WindowShown;
        HelpUsRateWindowController.Instance.WindowHiding += HelpUsRateWindowController_WindowHiding;
        HelpUsRateWindowController.Instance.WindowHidden += HelpUsRateWindowController_WindowHidden;
        HelpUsRateWindowController.Instance.RateButtonClicked += HelpUsRateWindowController_RateButtonClicked;
        HelpUsRateWindowController.Instance.BackButtonClicked += HelpUsRateWindowController_BackButtonClicked;

        GameDonateWindowController.Instance.WindowShowing += DonateWindowController_WindowShowing;
        GameDonateWindowController.Instance.WindowShown += DonateWindowController_WindowShown;
        GameDonateWindowController.Instance.WindowHiding += DonateWindowController_WindowHiding;
        GameDonateWindowController.Instance.WindowHidden += DonateWindowController_WindowHidden;
        GameDonateWindowController.Instance.AcceptButtonClicked += DonateWindowController_AcceptButtonClicked;
        GameDonateWindowController.Instance.BackButtonClicked += DonateWindowController_BackButtonClicked;
    }

    /// <summary>
    /// Sets up audio, puts every tile at the level's end phase, then rewinds the tiles to their
    /// starting phases. The board window opens only after that animation and a further one-second
    /// wait.
    /// </summary>
    private void Start()
    {
        #region Music

        // A missing key falls back to unmuted at volume 1, so a first run plays music and effects
        // at full volume.
        var isMusicMuted = PlayerPrefsController.Instance.GetBool("IsMusicMuted", false);
        var musicVolume = PlayerPrefsController.Instance.GetFloat("MusicVolume", 1f);
        var isSoundMuted = PlayerPrefsController.Instance.GetBool("IsSoundMuted", false);
        var soundVolume = PlayerPrefsController.Instance.GetFloat("SoundVolume", 1f);

        // Muting is applied as a category volume of 0. The saved volume value in preferences is
        // left as it is.
        AudioController.SetCategoryVolume("Music", isMusicMuted ? 0f : musicVolume);
        AudioController.SetCategoryVolume("SFX", isSoundMuted ? 0f : soundVolume);

        // All five tracks start together. The four season tracks are made audible or silent later
        // by their category volumes.
        _mainAudioObject = AudioController.Play("main", 1f, 0f, 0f);

        _autumnAudioObject = AudioController.Play("autumn", 1f, 0f, 0f);

        _springAudioObject = AudioController.Play("spring", 1f, 0f, 0f);

        _summerAudioObject = AudioController.Play("summer", 1f, 0f, 0f);

        _winterAudioObject = AudioController.Play("winter", 1f, 0f, 0f);

        #endregion

        // Every tile jumps to the end phase over 1.5 s, passing false where the rewind passes
        // true. The player sees the finished board before it rewinds.
        for (var i = 0; i < MapController.Instance.MapTiles.Length; i++)
        {
            var mapTile = MapController.Instance.MapTiles[i];
            mapTile.ChangePhase(MapController.Instance.EndPhase, false, 1.5f);
        }

        // The undo button is visible only when the level grants at least one undo.
        if (MapController.Instance.Undos > 0)
        {
            GameBoardWindowController.Instance.UndoButton.gameObject.SetActive(true);
        }
        else
        {
            GameBoardWindowController.Instance.UndoButton.gameObject.SetActive(false);
        }

        // The handler attached here is empty, so nothing extra happens when the blackout finishes
        // hiding.
        UIController.Instance.BlackoutHidden += delegate { };
        UIController.Instance.HideBlackout(0.5f);

        // The highest layer sets the number of rewind steps. For example, layers {0, 2, 1} give
        // maxLayer = 2, so there are two steps.
        var maxLayer = int.MinValue;
        foreach (var layer in MapController.Instance.Layers)
        {
            if (layer > maxLayer)
            {
                maxLayer = layer;
            }
        }

        // Both locals are captured by the delegates below, so currentLayer keeps its count across
        // callbacks and counts the steps already done.
        var currentLayer = 0;
        var timePerStamp = 1f;
        // The animator is added to this game object and reports interpolated values. Steps fire on
        // whole-number crossings, not on every frame.
        var rewindValueAnimator = gameObject.AddComponent<FloatValueAnimator>();
        rewindValueAnimator.FloatValueChanged += delegate(float f)
        {
            // Each callback does at most one step, even if the value has passed more than one
            // whole number since the last call.
            if (f >= currentLayer + 1)
            {
                // One stamp sound is played per rewind step, not per tile.
                AudioController.Play("UseStamp", 0.7f, 0f, 0f);
                for (var i = 0; i < MapController.Instance.MapTiles.Length; i++)
                {
                    var mapTile = MapController.Instance.MapTiles[i];
                    // Only tiles above the current layer are stepped back. A tile on layer 2
                    // therefore moves back twice, at currentLayer = 0 and currentLayer = 1.
                    if (mapTile.Layer > currentLayer)
                    {
                        // Steps the tile back one phase, animated over timePerStamp seconds, which
                        // matches the spacing between steps.
                        mapTile.ChangePhase(mapTile.Phase - 1, true, timePerStamp);
                    }
                }

                // Rebalances the music after each step, so the season tracks follow the board as
                // it rewinds.
                AdjustMusicToMap();

                currentLayer++;
            }
        };
        // When the rewind ends, a second animator serves only as a one-second timer before the
        // game board window opens.
        rewindValueAnimator.Completed += delegate
        {
            var dummyValueAnimator = gameObject.AddComponent<FloatValueAnimator>();
            dummyValueAnimator.Completed +=
                delegate { UIController.Instance.OpenWindow<GameBoardWindowController>(); };
            dummyValueAnimator.AnimateValue(0f, 1f, 1f);
        };
        // Runs the rewind from 0 to the highest layer over maxLayer * timePerStamp * 1.1 seconds.
        // For example, with maxLayer = 3 it lasts 3.3 s, and tiles step back as the value passes
        // 1, 2 and 3.
        rewindValueAnimator.AnimateValue(0f, maxLayer, maxLayer * timePerStamp * 1.1f);

        // Logged once per scene start, with the current level index.
        SeasonsAnalyticsController.Instance.LogLevelStarted(Singleton<ScenesController>.Instance.CurrentLevelIndex);
    }

    #endregion

    #region Map

    /// <summary>
    /// Counts the unlocked tiles that hold a tree and sorts them by phase. Each pair of phases
    /// becomes a season share: Spring is First and Second, Summer is Third and Fourth, Autumn is
    /// Fifth and Sixth, and Winter is Seventh and Eighth. A season with share s above 0 gets volume
    /// 0.5 + 0.5 * s, otherwise 0. For example, 10 trees with 4 in Second and 6 in Fifth give
    /// Spring 0.4 → 0.7, Autumn 0.6 → 0.8, and 0 for Summer and Winter.
    /// </summary>
    public void AdjustMusicToMap()
    {
        var countClearTrees = 0;
        // These counts are floats, so the divisions below give fractions instead of truncating to
        // whole numbers.
        float phaseFirstCountTrees = 0,
              phaseSecondCountTrees = 0,
              phaseThirdCountTrees = 0,
              phaseFourthCountTrees = 0,
              phaseFifthCountTrees = 0,
              phaseSixthCountTrees = 0,
              phaseSeventhCountTrees = 0,
              phaseEighthCountTrees = 0;

        for (var i = 0; i < MapController.Instance.MapTiles.Length; i++)
        {
            var mapTile = MapController.Instance.MapTiles[i];
            // Locked tiles and tiles without a tree count neither toward the total nor toward any
            // phase.
            if (!mapTile.IsLock && mapTile.Tree != null)
            {
                countClearTrees++;
                switch (mapTile.Phase)
                {
                    case Phases.First:
                        phaseFirstCountTrees++;
                        break;
                    case Phases.Second:
                        phaseSecondCountTrees++;
                        break;
                    case Phases.Third:
                        phaseThirdCountTrees++;
                        break;
                    case Phases.Fourth:
                        phaseFourthCountTrees++;
                        break;
                    case Phases.Fifth:
                        phaseFifthCountTrees++;
                        break;
                    case Phases.Sixth:
                        phaseSixthCountTrees++;
                        break;
                    case Phases.Seventh:
                        phaseSeventhCountTrees++;
                        break;
                    case Phases.Eighth:
                        phaseEighthCountTrees++;
                        break;
                }
            }
        }

        // Turns each count into a fraction of the counted trees. The eight fractions add up to 1
        // when every counted tree is in one of the eight phases.
        phaseFirstCountTrees /= countClearTrees;
        phaseSecondCountTrees /= countClearTrees;
        phaseThirdCountTrees /= countClearTrees;
        phaseFourthCountTrees /= countClearTrees;
        phaseFifthCountTrees /= countClearTrees;
        phaseSixthCountTrees /= countClearTrees;
        phaseSeventhCountTrees /= countClearTrees;
        phaseEighthCountTrees /= countClearTrees;

        var winter = phaseSeventhCountTrees + phaseEighthCountTrees;
        var spring = phaseFirstCountTrees + phaseSecondCountTrees;
        var summer = phaseThirdCountTrees + phaseFourthCountTrees;
        var autumn = phaseFifthCountTrees + phaseSixthCountTrees;

        // Any presence of a season puts its track at no less than half volume, rising linearly to
        // full volume when every counted tree is in that season.
        AudioController.SetCategoryVolume("Winter", winter > 0 ? 0.5f + winter * 0.5f : 0f);
        AudioController.SetCategoryVolume("Spring", spring > 0 ? 0.5f + spring * 0.5f : 0f);
        AudioController.SetCategoryVolume("Summer", summer > 0 ? 0.5f + summer * 0.5f : 0f);
        AudioController.SetCategoryVolume("Autumn", autumn > 0 ? 0.5f + autumn * 0.5f : 0f);
    }

    #endregion

    #region RateUs

    /// <summary>
    /// Saves IsRated before opening the URL with Application.OpenURL.
    /// GameOverWindowController_PlayButtonClicked checks IsRated before it offers the rate window
    /// again.
    /// </summary>
    private void RateUs()
    {
        PlayerPrefsController.Instance.Save("IsRated", true);
        Application.OpenURL("market://details?id=com.meltaza.fourseasons");
    }

    #endregion

    #region GameBoardWindowController event handlers

    /// <summary>
    /// Hides the current window first. Once the blackout covers the screen, it turns off the board
    /// camera and opens the pause window. The handler is attached before ShowBlackout so it is in
    /// place when the blackout reports shown.
    /// </summary>
    private void GameBoardWindowController_PauseButtonClicked()
    {
        SeasonsAnalyticsController.Instance.GALogEvent("Gameboard", "PauseButtonClicked", string.Empty, 1);

        UIController.Instance.GetCurrentWindow().HideWindow();
        UIController.Instance.BlackoutShown += delegate

        {
            GameBoardCamera.gameObject.SetActive(false);

            UIController.Instance.OpenWindow<PauseWindowController>();
        };
        UIController.Instance.ShowBlackout(0.2f, 0.1f, 0.2f);
    }

    /// <summary>
    /// Reverses the last stamp through StampsController, gives back a move and spends an undo.
    /// Nothing changes unless an undo remains and the stamps controller allows it.
    /// </summary>
    private void GameBoardWindowController_UndoButtonClicked()
    {
        if (MapController.Instance.Undos > 0 && StampsController.Instance.IsUndoEnabled())
        {
            StampsController.Instance.UndoMove();

            // Checked before Moves is raised: a value of 0 means the finish button was showing, so
            // the bottom bar comes back. For example, Moves 0 and Undos 2 become Moves 1 and Undos
            // 1, with the finish button hidden.
            if (MapController.Instance.Moves == 0)
            {
                GameBoardWindowController.Instance.HideFinishButton();
                GameBoardWindowController.Instance.ShowBottomBar();
            }

            MapController.Instance.Moves++;
            MapController.Instance.Undos--;

            // The value sent with the event is the undo count left after the decrement.
            SeasonsAnalyticsController.Instance.GALogEvent("Gameboard", "UndoButtonClicked",
                "Level" + Singleton<ScenesController>.Instance.CurrentLevelIndex, MapController.Instance.Undos);

            // The undo button is hidden as soon as the last undo is spent.
            if (MapController.Instance.Undos > 0)
            {
                GameBoardWindowController.Instance.UndoButton.gameObject.SetActive(true);
            }
            else
            {
                GameBoardWindowController.Instance.UndoButton.gameObject.SetActive(false);
            }

            GameBoardWindowController.Instance.MovesLabel.text = MapController.Instance.Moves.ToString();

            AdjustMusicToMap();
        }
    }

    /// <summary>
    /// Applies a stamp and spends one move for it. On level 1, a stamp is accepted only at stamp
    /// position (17, 18); any other position returns before anything changes, and the help button
    /// stays visible too.
    /// </summary>
    private void StampController_UseStampButtonClicked(Stamps stamp)
    {
        if (Singleton<ScenesController>.Instance.CurrentLevelIndex == 1 &&
            StampsController.Instance.StampPosition != new Vector2(17f, 18f))
        {
            return;
        }

        // Runs before the move check, so the help button hides even when no moves are left.
        GameBoardWindowController.Instance.HideHelpButton();

        if (MapController.Instance.Moves > 0)
        {
            // The map music is rebalanced right after the stamp changes tiles, before the counters
            // are updated.
            StampsController.Instance.UseStamp(1);

            AdjustMusicToMap();

            MapController.Instance.Moves--;
            // Counts the stamps placed in this play. The pause restart compares it with
            // HelpStampUsageCounter before it takes a help charge.
            MapController.Instance.HelpStampUsageCounterValue++;
            GameBoardWindowController.Instance.MovesLabel.text = MapController.Instance.Moves.ToString();

            StampsController.Instance.HideStamp();

            // Every stamp toggle is switched off after use, so the next stamp has to be chosen
            // again.
            GameBoardWindowController.Instance.Stamp1ToggleButton.IsOn = false;
            GameBoardWindowController.Instance.Stamp2ToggleButton.IsOn = false;
            GameBoardWindowController.Instance.Stamp3ToggleButton.IsOn = false;
            GameBoardWindowController.Instance.Stamp4ToggleButton.IsOn = false;
            GameBoardWindowController.Instance.Stamp5ToggleButton.IsOn = false;

            // The off-state images get alpha 0.55 if any toggle still reports on after the reset,
            // otherwise 0.9.
            var color = Color.white;
            color.a = (GameBoardWindowController.Instance.Stamp1ToggleButton.IsOn
                       || GameBoardWindowController.Instance.Stamp2ToggleButton.IsOn
                       || GameBoardWindowController.Instance.Stamp3ToggleButton.IsOn
                       || GameBoardWindowController.Instance.Stamp4ToggleButton.IsOn
                       || GameBoardWindowController.Instance.Stamp5ToggleButton.IsOn)
                          ? 0.55f
                          : 0.9f;

            GameBoardWindowController.Instance.Stamp1OffBackground.color = color;
            GameBoardWindowController.Instance.Stamp1OffIcon.color = color;
            GameBoardWindowController.Instance.Stamp2OffBackground.color = color;
            GameBoardWindowController.Instance.Stamp2OffIcon.color = color;
            GameBoardWindowController.Instance.Stamp3OffBackground.color = color;
            GameBoardWindowController.Instance.Stamp3OffIcon.color = color;
            GameBoardWindowController.Instance.Stamp4OffBackground.color = color;
            GameBoardWindowController.Instance.Stamp4OffIcon.color = color;
            GameBoardWindowController.Instance.Stamp5OffBackground.color = color;
            GameBoardWindowController.Instance.Stamp5OffIcon.color = color;

            // At zero moves, the finish button replaces the bottom bar. An undo from Moves 0
            // reverses this swap.
            if (MapController.Instance.Moves <= 0)
            {
                GameBoardWindowController.Instance.HideBottomBar();
                GameBoardWindowController.Instance.ShowFinishButton();
            }
        }
    }

    /// <summary>
    /// Scores the board, saves the results and moves to the game-over window behind a blackout. A
    /// win means the progress is at least WinCondition.
    /// </summary>
    private void GameBoardWindowController_FinishButtonClicked()
    {
        var progress = MapController.Instance.GetMapProgress();

        SeasonsAnalyticsController.Instance.LogLevelEnded(Singleton<ScenesController>.Instance.CurrentLevelIndex,
            progress, (MapController.Instance.WinCondition <= progress));

        // The order matters here: the previous best is copied to OldLevelProgress before
        // LevelProgress is overwritten. Reversing the two saves would copy the new value.
        PlayerPrefsController.Instance.Save("OldLevelProgress" + Singleton<ScenesController>.Instance.CurrentLevelIndex,
            PlayerPrefsController.Instance.GetFloat(
                "LevelProgress" + Singleton<ScenesController>.Instance.CurrentLevelIndex, 0f));
        // The stored best only goes up. For example, a stored 0.8 and a progress of 0.6 keep 0.8.
        PlayerPrefsController.Instance.Save("LevelProgress" + Singleton<ScenesController>.Instance.CurrentLevelIndex,
            Mathf.Max(progress,
                PlayerPrefsController.Instance.GetFloat(
                    "LevelProgress" + Singleton<ScenesController>.Instance.CurrentLevelIndex, 0f)));

        if (MapController.Instance.WinCondition <= progress)
        {
            // LastCompletedLevel never goes down, so replaying an earlier level leaves the higher
            // saved index in place.
            var level = Mathf.Max(Singleton<ScenesController>.Instance.CurrentLevelIndex,
                PlayerPrefsController.Instance.GetInt("LastCompletedLevel", 0));

            PlayerPrefsController.Instance.Save("LastCompletedLevel", level);

            // The help counter and the help-used flag are written only on a win, keyed by level
            // index.
            PlayerPrefsController.Instance.Save("HelpCounterLevel" + Singleton<ScenesController>.Instance.CurrentLevelIndex,
                MapController.Instance.HelpCounter);
            PlayerPrefsController.Instance.Save("HelpButtonUsedLevel" + Singleton<ScenesController>.Instance.CurrentLevelIndex,
                _helpUsed);
        }

        UIController.Instance.GetCurrentWindow().HideWindow();
        UIController.Instance.BlackoutShown += delegate

        {
            GameBoardCamera.gameObject.SetActive(false);

            // The progress is handed to the game-over window before the window opens.
            GameOverWindowController.Instance.PercentageValue = progress;
            UIController.Instance.OpenWindow<GameOverWindowController>();
        };
        UIController.Instance.ShowBlackout(0.2f, 0.1f, 0.2f);
    }

    /// <summary>
    /// Replays the recorded stamps in UsedStamps as hints, one about every 2.2 s. The board is
    /// marked not ready for the whole replay and ready again when the animation completes. Any
    /// stamp selection is cleared first.
    /// </summary>
    private void GameBoardWindowController_HelpButtonClicked()
    {
        GameBoardWindowController.Instance.IsReadyToUse = false;
        _helpUsed = true;

        SeasonsAnalyticsController.Instance.GALogEvent("Gameboard", "HelpButtonClicked",
            "Level" + Singleton<ScenesController>.Instance.CurrentLevelIndex, 0);

        StampsController.Instance.HideStamp();
        StampsController.Instance.StampSprite.gameObject.SetActive(false);

        GameBoardWindowController.Instance.Stamp1ToggleButton.IsOn = false;
        GameBoardWindowController.Instance.Stamp2ToggleButton.IsOn = false;
        GameBoardWindowController.Instance.Stamp3ToggleButton.IsOn = false;
        GameBoardWindowController.Instance.Stamp4ToggleButton.IsOn = false;
        GameBoardWindowController.Instance.Stamp5ToggleButton.IsOn = false;

        var color = Color.white;
        color.a = (GameBoardWindowController.Instance.Stamp1ToggleButton.IsOn
                   || GameBoardWindowController.Instance.Stamp2ToggleButton.IsOn
                   || GameBoardWindowController.Instance.Stamp3ToggleButton.IsOn
                   || GameBoardWindowController.Instance.Stamp4ToggleButton.IsOn
                   || GameBoardWindowController.Instance.Stamp5ToggleButton.IsOn)
                      ? 0.55f
                      : 0.9f;

        GameBoardWindowController.Instance.Stamp1OffBackground.color = color;
        GameBoardWindowController.Instance.Stamp1OffIcon.color = color;
        GameBoardWindowController.Instance.Stamp2OffBackground.color = color;
        GameBoardWindowController.Instance.Stamp2OffIcon.color = color;
        GameBoardWindowController.Instance.Stamp3OffBackground.color = color;
        GameBoardWindowController.Instance.Stamp3OffIcon.color = color;
        GameBoardWindowController.Instance.Stamp4OffBackground.color = color;
        GameBoardWindowController.Instance.Stamp4OffIcon.color = color;
        GameBoardWindowController.Instance.Stamp5OffBackground.color = color;
        GameBoardWindowController.Instance.Stamp5OffIcon.color = color;

        // Each UsedStamps entry holds a position in x and y, the Stamps value plus one in z, and
        // an integer in w that is passed on to ShowStampHint.
        var helpCount = MapController.Instance.UsedStamps.Count;

        var index = 0;
        var timePerItem = 2f;
        var hintValueAnimator = gameObject.AddComponent<FloatValueAnimator>();
        hintValueAnimator.FloatValueChanged += delegate(float f)
        {
            // Shows hint number index when the value passes index + 1. Starting at 0.95 puts the
            // first threshold only 0.05 away, so the first hint appears almost at once.
            if (f >= index + 1)
            {
                Debug.Log(index + ": " + MapController.Instance.UsedStamps[index]);

                StampsController.Instance.ShowStampHint(
                    (Stamps)(int)(MapController.Instance.UsedStamps[index].z - 1),
                    new Vector2(MapController.Instance.UsedStamps[index].x,
                        MapController.Instance.UsedStamps[index].y),
                    (int)MapController.Instance.UsedStamps[index].w);

                index++;
            }
        };
        hintValueAnimator.Completed += delegate
        {
            GameBoardWindowController.Instance.IsReadyToUse = true;
        };
        // Runs from 0.95 to helpCount over (helpCount - 1) * 2.2 s. For example, 3 entries take
        // 4.4 s, with thresholds at 1, 2 and 3, the last reached at the end value.
        hintValueAnimator.AnimateValue(0.95f, helpCount, (helpCount - 1) * timePerItem * 1.1f);
    }

    #region WindowController

    private void GameBoardWindowController_WindowShowing()
    {
    }

    /// <summary>
    /// Each WindowShown handler in this class logs one screen name; the showing, hiding and hidden
    /// handlers do nothing.
    /// </summary>
    private void GameBoardWindowController_WindowShown()
    {
        SeasonsAnalyticsController.Instance.GALogScreen("Gameboard");
    }

    private void GameBoardWindowController_WindowHiding()
    {
    }

    private void GameBoardWindowController_WindowHidden()
    {
    }

    #endregion

    #endregion

    #region PauseWindowController event handlers

    /// <summary>
    /// Unlike pause, no window is hidden first. Under the blackout, the board camera comes back on
    /// and the pause window is closed.
    /// </summary>
    private void PauseWindowController_ResumeButtonClicked()
    {
        SeasonsAnalyticsController.Instance.GALogEvent("Pause", "ResumeButtonClicked", string.Empty, 1);

        UIController.Instance.BlackoutShown += delegate

        {
            GameBoardCamera.gameObject.SetActive(true);

            UIController.Instance.CloseCurrentWindow();
        };
        UIController.Instance.ShowBlackout(0.2f, 0.1f, 0.2f);
    }

    /// <summary>
    /// Under a longer blackout this may take one help charge from the saved counter, then reloads
    /// the scene. Audio is paused with 0.5 s passed to PauseAll.
    /// </summary>
    private void PauseWindowController_RestartButtonClicked()
    {
        SeasonsAnalyticsController.Instance.GALogEvent("Pause", "RestartButtonClicked", string.Empty, 1);

        UIController.Instance.BlackoutShown += delegate
        {
            if (MapController.Instance.HelpEnabled)
            {
                // When the level has no saved value yet, the map's HelpCounter is used as the
                // default.
                var helpCounterValue =
                    PlayerPrefsController.Instance.GetInt(
                        "HelpCounterLevel" + Singleton<ScenesController>.Instance.CurrentLevelIndex,
                        MapController.Instance.HelpCounter);
                // A charge is taken only when at least HelpStampUsageCounter stamps were placed in
                // this play. For example, a saved 3 with 5 stamps placed against a required 4
                // saves 2.
                if (helpCounterValue > 0 &&
                    MapController.Instance.HelpStampUsageCounterValue >= MapController.Instance.HelpStampUsageCounter)
                {
                    PlayerPrefsController.Instance.Save(
                        "HelpCounterLevel" + Singleton<ScenesController>.Instance.CurrentLevelIndex, helpCounterValue - 1);
                }
            }

            Singleton<ScenesController>.Instance.RestartCurrentScene();
        };
        UIController.Instance.ShowBlackout(0.75f, 0f, 0f);
        AudioController.PauseAll(0.5f);
    }

    /// <summary>
    /// After the blackout, a 0.1 s animator acts as a short delay before MainMenu is loaded.
    /// </summary>
    private void PauseWindowController_MainMenuButtonClicked()
    {
        SeasonsAnalyticsController.Instance.GALogEvent("Pause", "MainMenuButtonClicked", string.Empty, 1);

        UIController.Instance.BlackoutShown += delegate

        {
            var valueAnimator = gameObject.AddComponent<FloatValueAnimator>();
            valueAnimator.Completed += delegate { Singleton<ScenesController>.Instance.LoadNextScene("MainMenu"); };
            valueAnimator.AnimateValue(0f, 1f, 0.1f);
        };
        UIController.Instance.ShowBlackout(0.75f, 0f, 0f);
        AudioController.PauseAll(0.5f);
    }

    #region WindowController

    private void PauseWindowController_WindowShowing()
    {
    }

    private void PauseWindowController_WindowShown()
    {
        SeasonsAnalyticsController.Instance.GALogScreen("Pause");
    }

    private void PauseWindowController_WindowHiding()
    {
    }

    private void PauseWindowController_WindowHidden()
    {
    }

    #endregion

    #endregion

    #region GameOverMenuController event handlers

    private void GameOverWindowController_WindowShowing()
    {
    }

    private void GameOverWindowController_WindowShown()
    {
        SeasonsAnalyticsController.Instance.GALogScreen("Gameover");
    }

    private void GameOverWindowController_WindowHiding()
    {
    }

    private void GameOverWindowController_WindowHidden()
    {
    }

    /// <summary>
    /// Same as the pause restart, except that a charge is taken whenever one remains, whatever the
    /// stamp usage.
    /// </summary>
    private void GameOverWindowController_RestartButtonClicked()
    {
        SeasonsAnalyticsController.Instance.GALogEvent("GameOver", "RestartButtonClicked", string.Empty, 1);

        UIController.Instance.BlackoutShown += delegate
        {
            if (MapController.Instance.HelpEnabled)
            {
                var helpCounterValue =
                    PlayerPrefsController.Instance.GetInt(
                        "HelpCounterLevel" + Singleton<ScenesController>.Instance.CurrentLevelIndex,
                        MapController.Instance.HelpCounter);
                if (helpCounterValue > 0)
                {
                    PlayerPrefsController.Instance.Save(
                        "HelpCounterLevel" + Singleton<ScenesController>.Instance.CurrentLevelIndex, helpCounterValue - 1);
                }
            }

            Singleton<ScenesController>.Instance.RestartCurrentScene();
        };
        UIController.Instance.ShowBlackout(0.75f, 0f, 0f);
        AudioController.PauseAll(0.5f);
    }

    /// <summary>
    /// Decides what follows a finished level: the rate window, else the donate window, else the
    /// next scene. A missing timestamp defaults to 24 hours ago, so a first check already counts as
    /// 24 hours elapsed.
    /// </summary>
    private void GameOverWindowController_PlayButtonClicked()
    {
        SeasonsAnalyticsController.Instance.GALogEvent("GameOver", "PlayButtonClicked", string.Empty, 1);

        var now = System.DateTime.Now;
        var lastRateUsDate = PlayerPrefsController.Instance.GetDateTime("LastRateUsDate",
            now - new System.TimeSpan(24, 0, 0));
        var lastDonateUsDate = PlayerPrefsController.Instance.GetDateTime("LastDonateUsDate",
            now - new System.TimeSpan(24, 0, 0));

        var hourDiffRateUsDate = (now - lastRateUsDate).TotalHours;
        var hourDiffDonateUsDate = (now - lastDonateUsDate).TotalHours;

        Debug.Log("Rate us hours diff: " + hourDiffRateUsDate);
        Debug.Log("Donate us hours diff: " + hourDiffDonateUsDate);

        // && binds tighter than ||. The rate window shows when the game is not rated and either
        // the level is 44, or there are at least 3 sessions, 24 hours since the last prompt, and
        // the level is 20, 52 or 60. For example, unrated, session 1, level 44 shows it.
        if (!PlayerPrefsController.Instance.GetBool("IsRated", false)
            && Singleton<ScenesController>.Instance.CurrentLevelIndex == 44
            || !PlayerPrefsController.Instance.GetBool("IsRated", false)
            && PlayerPrefsController.Instance.GetInt("SessionNumber", 0) >= 3
            && hourDiffRateUsDate >= 24
            && (Singleton<ScenesController>.Instance.CurrentLevelIndex == 20
            || Singleton<ScenesController>.Instance.CurrentLevelIndex == 52
            || Singleton<ScenesController>.Instance.CurrentLevelIndex == 60))
        {
            // The timestamp is saved before the window opens, so the 24-hour wait restarts
            // whichever button the player then presses.
            PlayerPrefsController.Instance.Save("LastRateUsDate", now);

            UIController.Instance.BlackoutShown += delegate

            {
                UIController.Instance.OpenWindow<HelpUsRateWindowController>();
            };
            UIController.Instance.ShowBlackout(0.2f, 0.1f, 0.2f);
        }
        else if (!PlayerPrefsController.Instance.GetBool("IsDonated", false)
                 && Singleton<ScenesController>.Instance.CurrentLevelIndex == 32
                 || !PlayerPrefsController.Instance.GetBool("IsDonated", false)
                 && PlayerPrefsController.Instance.GetInt("SessionNumber", 0) >= 2
                 && hourDiffDonateUsDate >= 24
                 && (Singleton<ScenesController>.Instance.CurrentLevelIndex == 40
                 || Singleton<ScenesController>.Instance.CurrentLevelIndex == 48
                 || Singleton<ScenesController>.Instance.CurrentLevelIndex == 56))
        {
            // Reached only when the rate test failed. The donate window needs IsDonated unset and
            // either level 32, or at least 2 sessions, 24 hours since the last donate prompt, and
            // level 40, 48 or 56.
            PlayerPrefsController.Instance.Save("LastDonateUsDate", now);

            UIController.Instance.BlackoutShown += delegate

            {
                UIController.Instance.OpenWindow<GameDonateWindowController>();
            };
            UIController.Instance.ShowBlackout(0.2f, 0.1f, 0.2f);
        }
        else
        {
            // StoryMode is cleared before the next scene loads; every handler here that loads
            // NextSceneName does the same.
            PlayerPrefsController.Instance.Save("StoryMode", false);

            UIController.Instance.BlackoutShown += delegate

            {
                var valueAnimator = gameObject.AddComponent<FloatValueAnimator>();
                valueAnimator.Completed +=
                    delegate { Singleton<ScenesController>.Instance.LoadNextScene(Singleton<ScenesController>.Instance.NextSceneName); };
                valueAnimator.AnimateValue(0f, 1f, 0.1f);
            };
            // A 0.75 s blackout, followed by a 0.1 s delay animator, comes before the next scene
            // loads.
            UIController.Instance.ShowBlackout(0.75f, 0f, 0f);
            AudioController.PauseAll(0.5f);
        }
    }

    /// <summary>
    /// Leaves the game-over window the same way the pause window does: blackout, short delay, then
    /// MainMenu.
    /// </summary>
    private void GameOverWindowController_MainMenuButtonClicked()
    {
        SeasonsAnalyticsController.Instance.GALogEvent("GameOver", "MainMenuButtonClicked", string.Empty, 1);

        UIController.Instance.BlackoutShown += delegate

        {
            var valueAnimator = gameObject.AddComponent<FloatValueAnimator>();
            valueAnimator.Completed += delegate { Singleton<ScenesController>.Instance.LoadNextScene("MainMenu"); };
            valueAnimator.AnimateValue(0f, 1f, 0.1f);
        };
        UIController.Instance.ShowBlackout(0.75f, 0f, 0f);
        AudioController.PauseAll(0.5f);
    }

    #endregion

    #region HelpUsWindowController event handlers

    private void HelpUsRateWindowController_WindowShowing()
    {
    }

    private void HelpUsRateWindowController_WindowShown()
    {
        SeasonsAnalyticsController.Instance.GALogScreen("GameplayRateUs");
    }

    private void HelpUsRateWindowController_WindowHiding()
    {
    }

    private void HelpUsRateWindowController_WindowHidden()
    {
    }

    /// <summary>
    /// Saves the rating and opens the URL, then moves on to the next scene after a 0.2 s delay
    /// instead of the 0.1 s used elsewhere.
    /// </summary>
    private void HelpUsRateWindowController_RateButtonClicked()
    {
        SeasonsAnalyticsController.Instance.GALogEvent("GameplayRate", "RateUsButtonClicked", string.Empty, 1);

        RateUs();

        PlayerPrefsController.Instance.Save("StoryMode", false);

        UIController.Instance.BlackoutShown += delegate

        {
            var valueAnimator = gameObject.AddComponent<FloatValueAnimator>();
            valueAnimator.Completed +=
                delegate { Singleton<ScenesController>.Instance.LoadNextScene(Singleton<ScenesController>.Instance.NextSceneName); };
            valueAnimator.AnimateValue(0f, 1f, 0.2f);
        };
        UIController.Instance.ShowBlackout(0.75f, 0f, 0f);
        AudioController.PauseAll(0.5f);
    }

    /// <summary>
    /// Declining still moves on to the next scene. The LastRateUsDate saved earlier keeps the
    /// prompt away for 24 hours, except on level 44, whose condition ignores the date.
    /// </summary>
    private void HelpUsRateWindowController_BackButtonClicked()
    {
        SeasonsAnalyticsController.Instance.GALogEvent("GameplayRate", "BackButtonClicked", string.Empty, 1);

        PlayerPrefsController.Instance.Save("StoryMode", false);

        UIController.Instance.BlackoutShown += delegate

        {
            var valueAnimator = gameObject.AddComponent<FloatValueAnimator>();
            valueAnimator.Completed +=
                delegate { Singleton<ScenesController>.Instance.LoadNextScene(Singleton<ScenesController>.Instance.NextSceneName); };
            valueAnimator.AnimateValue(0f, 1f, 0.1f);
        };
        UIController.Instance.ShowBlackout(0.75f, 0f, 0f);
        AudioController.PauseAll(0.5f);
    }

    #endregion

    #region HelpUsDonateWindowController event handlers

    private void HelpUsDonateWindowController_WindowShowing()
    {
    }

    private void HelpUsDonateWindowController_WindowShown()
    {
        SeasonsAnalyticsController.Instance.GALogScreen("GameplayHelpUsDonate");
    }

    private void HelpUsDonateWindowController_WindowHiding()
    {
    }

    private void HelpUsDonateWindowController_WindowHidden()
    {
    }

    /// <summary>
    /// Logs the click, then opens the menu donate window once the blackout is shown.
    /// </summary>
    private void HelpUsDonateWindowController_DonateButtonClicked()
    {
        SeasonsAnalyticsController.Instance.GALogEvent("GameplayDonate", "DonateButtonClicked", string.Empty, 1);

        UIController.Instance.BlackoutShown += delegate
        {
            UIController.Instance.OpenWindow<MenuDonateWindowController>();
        };
        UIController.Instance.ShowBlackout(0.2f, 0.1f, 0.2f);
    }

    /// <summary>
    /// Leaves for the next scene after the blackout, clearing StoryMode first like the other exits.
    /// </summary>
    private void HelpUsDonateWindowController_BackButtonClicked()
    {
        SeasonsAnalyticsController.Instance.GALogEvent("GameplayDonate", "BackButtonClicked", string.Empty, 1);

        PlayerPrefsController.Instance.Save("StoryMode", false);

        UIController.Instance.BlackoutShown += delegate
        {
            var valueAnimator = gameObject.AddComponent<FloatValueAnimator>();
            valueAnimator.Completed +=
                delegate { Singleton<ScenesController>.Instance.LoadNextScene(Singleton<ScenesController>.Instance.NextSceneName); };
            valueAnimator.AnimateValue(0f, 1f, 0.1f);
        };
        UIController.Instance.ShowBlackout(0.75f, 0f, 0f);
        AudioController.PauseAll(0.5f);
    }

    #endregion

    #region DonateWindowController event handlers

    private void DonateWindowController_WindowShowing()
    {
    }

    private void DonateWindowController_WindowShown()
    {
        SeasonsAnalyticsController.Instance.GALogScreen("GameplayDonate");
    }

    private void DonateWindowController_WindowHiding()
    {
    }

    private void DonateWindowController_WindowHidden()
    {
    }

    private void DonateWindowController_AcceptButtonClicked()
    {
    }

    /// <summary>
    /// Backing out of the donate window moves on to the next scene, the same way as declining the
    /// rate window.
    /// </summary>
    private void DonateWindowController_BackButtonClicked()
    {
        PlayerPrefsController.Instance.Save("StoryMode", false);

        UIController.Instance.BlackoutShown += delegate
        {
            var valueAnimator = gameObject.AddComponent<FloatValueAnimator>();
            valueAnimator.Completed +=
                delegate { Singleton<ScenesController>.Instance.LoadNextScene(Singleton<ScenesController>.Instance.NextSceneName); };
            valueAnimator.AnimateValue(0f, 1f, 0.1f);
        };
        UIController.Instance.ShowBlackout(0.75f, 0f, 0f);
        AudioController.PauseAll(0.5f);
    }

    #endregion
}
