/*
 * Drives the main menu scene through the test host and checks windows, the window stack, scenes
 * and saved PlayerPrefs keys. StartMenu writes the given ints before Host.Start, so the menu reads
 * them on load, and Tap builds send commands from a window prefix and a button name. Tests cover
 * the window flows from the menu and the end-game windows, the audio toggles kept across starts,
 * purchases, rating and the play and level-select routing. Each test begins from reset audio
 * volumes, since xUnit runs the constructor before every test.
 */
using Assets.Scripts.Controllers.Interface;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The main menu scene through the host: start, play, settings, donations, rating, level select
/// and the end screens.
/// </summary>
public class MenuTests : TestBase
{
    public MenuTests()
    {
        // Gives every test fresh audio category volumes, so saved mute keys alone decide the
        // values checked.
        AudioController.Reset();
    }

    private static string Scene
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    private static InterfaceWindowController Current
    {
        get { return UIController.Instance.GetCurrentWindow(); }
    }

    /// <summary>Starts the menu with the given saved ints and lets the main menu open.</summary>
    private string StartMenu(params (string Key, int Value)[] saved)
    {
        // Every pair is saved as an int before the scene starts, so the menu reads it during
        // startup.
        foreach (var pair in saved) PlayerPrefs.SetInt(pair.Key, pair.Value);
        Host.Start("MainMenu");
        return Run("wait 1");
    }

    private static string Tap(string window, string button)
    {
        // Window and button are short names; "MainMenu", "Play" becomes a send to
        // MainMenuWindowController PlayButton_OnClick.
        return "send " + window + "WindowController " + button + "Button_OnClick";
    }

    [Fact]
    public void StartOpensTheMenuCountsTheSessionPlaysMusicAndLetsLeavesFall()
    {
        Host.Start("MainMenu");
        // The first leaf's height is read before the wait so its fall can be measured.
        var leaf = Object.FindObjectOfType<UILeavesController>().Leaves[0].transform;
        float top = leaf.localPosition.y;
        string shown = Run("wait 1", "show");

        Assert.Contains("window: MainMenuWindowController", shown);
        Assert.Contains("text Title: Main menu", shown);
        Assert.Contains("music: menumusic", shown);
        Assert.True(leaf.localPosition.y < top);
        Assert.False(UIController.Instance.BlackoutSprite.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("SessionNumber"));

        // A second start in the same test keeps the saved keys, so the session count rises from 1
        // to 2.
        StartMenu();
        Assert.Equal(2, PlayerPrefs.GetInt("SessionNumber"));
    }

    [Theory]
    [InlineData("ShowGameEndCongrats", typeof(CongratsWindowController))]
    [InlineData("ShowGameEndHelp", typeof(HelpUsDonateWindowController))]
    public void ASavedEndFlagOpensItsWindowOverTheMenu(string flag, System.Type window)
    {
        StartMenu((flag, 1));

        Assert.IsType(window, Current);
        // The end window sits on top of the main menu, giving a stack of two.
        Assert.Equal(2, UIController.Instance.GetStackSize());
    }

    [Fact]
    public void PlayOnAFreshStartLoadsTheFirstStory()
    {
        StartMenu();
        Run(Tap("MainMenu", "Play"), "wait 1");

        Assert.Equal("Story 1", Scene);
        // A default of -1 makes sure StoryMode was actually written as 0, not just missing.
        Assert.Equal(0, PlayerPrefs.GetInt("StoryMode", -1));
    }

    [Fact]
    public void SettingsThenCreditsThenBackReturnsToTheMenu()
    {
        StartMenu();
        Run(Tap("MainMenu", "Settings"), "wait 1");
        Assert.IsType<SettingsWindowController>(Current);
        Run(Tap("Settings", "Credits"), "wait 1");
        Assert.IsType<CreditsWindowController>(Current);
        Run(Tap("Credits", "Back"), "wait 1");

        Assert.IsType<MainMenuWindowController>(Current);
        // Going back from credits pops to the menu, leaving only that window on the stack.
        Assert.Equal(1, UIController.Instance.GetStackSize());
    }

    [Fact]
    public void TheTogglesSaveTheMutedKeysAndSetTheCategoryVolumesAlsoOnTheNextStart()
    {
        StartMenu();
        Run(Tap("MainMenu", "Settings"), "wait 1",
            "toggle SettingsWindowController MusicToggleButton MusicToggle_OnToggle",
            "toggle SettingsWindowController SoundToggleButton SoundToggle_OnToggle");

        Assert.Equal(1, PlayerPrefs.GetInt("IsMusicMuted"));
        Assert.Equal(1, PlayerPrefs.GetInt("IsSoundMuted"));
        Assert.Equal(0f, AudioController.GetCategoryVolume("Music"));
        Assert.Equal(0f, AudioController.GetCategoryVolume("SFX"));
        Assert.False(SettingsWindowController.Instance.MusicToggleButton.onStateGO.activeSelf);

        // Audio is reset before the second start so the muted volumes come only from the saved
        // keys.
        AudioController.Reset();
        StartMenu();
        Assert.Equal(0f, AudioController.GetCategoryVolume("Music"));
        Assert.Equal(0f, AudioController.GetCategoryVolume("SFX"));

        Run(Tap("MainMenu", "Settings"), "wait 1", "toggle SettingsWindowController MusicToggleButton MusicToggle_OnToggle");
        Assert.Equal(0, PlayerPrefs.GetInt("IsMusicMuted"));
        // Toggling music again saves 0 and brings the Music volume back to 1.
        Assert.Equal(1f, AudioController.GetCategoryVolume("Music"));
    }

    [Fact]
    public void DonateAcceptIsUnpaidAndSavesNothing()
    {
        StartMenu();
        Run(Tap("MainMenu", "Donate"), "wait 1");
        Assert.IsType<MenuDonateWindowController>(Current);
        // Index 2 is expected to buy the product whose id ends in .donate3. Without a paid
        // purchase the accept only prints a failure.
        string printed = Run("call MenuDonateWindowController SelectDonation 2", Tap("MenuDonate", "Accept"));

        Assert.Matches(@"Purchase failed: \S+\.donate3", printed);
        Assert.False(PlayerPrefs.HasKey("IsDonated"));
    }

    [Fact]
    public void RateUsSavesIsRatedAndOpensTheStore()
    {
        StartMenu();
        string printed = Run(Tap("MainMenu", "RateUs"));

        Assert.Equal(1, PlayerPrefs.GetInt("IsRated"));
        Assert.Contains("OpenURL: market://details?id=", printed);
    }

    [Fact]
    public void LevelSelectLoadsTheTappedLevel()
    {
        StartMenu();
        Run(Tap("MainMenu", "LevelSelect"), "wait 1", "call LevelSelectWindowController SelectLevel 5", "wait 1");

        Assert.Equal("Level 5", Scene);
    }

    [Fact]
    public void LevelSelectStorySavesStoryModeAndTheStopIndexAndLoadsTheFirstStory()
    {
        StartMenu(("LastCompletedStory", 4));
        Run(Tap("MainMenu", "LevelSelect"), "wait 1", Tap("LevelSelect", "Story"), "wait 1");

        Assert.Equal("Story 1", Scene);
        Assert.Equal(1, PlayerPrefs.GetInt("StoryMode"));
        // The last completed story, 4, is saved as the stop index and play starts from Story 1.
        Assert.Equal(4, PlayerPrefs.GetInt("StopStoryIndex"));
    }

    [Fact]
    public void LevelSelectBackReturnsToTheMenu()
    {
        StartMenu();
        Run(Tap("MainMenu", "LevelSelect"), "wait 1", Tap("LevelSelect", "Back"), "wait 1");

        Assert.IsType<MainMenuWindowController>(Current);
        Assert.Equal(1, UIController.Instance.GetStackSize());
    }

    [Fact]
    public void CongratsNextHelpUsMenuCreditsBackUnwindsToTheMenuAndClearsTheFlag()
    {
        StartMenu(("ShowGameEndCongrats", 1));
        Run(Tap("Congrats", "Next"), "wait 1");
        Assert.IsType<HelpUsDonateWindowController>(Current);
        Run(Tap("HelpUsDonate", "Back"), "wait 1");
        Assert.IsType<CreditsWindowController>(Current);
        Run(Tap("Credits", "Back"), "wait 1");

        Assert.IsType<MainMenuWindowController>(Current);
        Assert.Equal(1, UIController.Instance.GetStackSize());
        Assert.Equal(0, PlayerPrefs.GetInt("ShowGameEndCongrats"));
        Assert.False(CongratsWindowController.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void HelpUsDonateOpensTheDonateWindowAndBackReturnsToHelpUs()
    {
        StartMenu(("ShowGameEndHelp", 1));
        Run(Tap("HelpUsDonate", "Donate"), "wait 1");
        Assert.IsType<MenuDonateWindowController>(Current);
        Run(Tap("MenuDonate", "Back"), "wait 1");

        Assert.IsType<HelpUsDonateWindowController>(Current);
        Assert.Equal(1, PlayerPrefs.GetInt("ShowGameEndHelp"));
    }

    // The rules the jobs rest on.

    [Theory]
    [InlineData(2, "Story 2")]
    [InlineData(3, "Level 4")]
    [InlineData(64, "Story 1")]
    public void PlayFollowsTheMenusMappingOfStoryAndLevelIndicesAndWrapsPast64(int completed, string scene)
    {
        StartMenu(("LastCompletedLevel", completed));
        Run(Tap("MainMenu", "Play"), "wait 1");

        Assert.Equal(scene, Scene);
    }

    [Fact]
    public void TapsAreIgnoredUntilTheWindowIsReady()
    {
        Host.Start("MainMenu");
        // At 0.1 s the window is not ready yet, so neither the rate nor the settings tap may take
        // effect.
        Run("wait 0.1", Tap("MainMenu", "RateUs"), Tap("MainMenu", "Settings"), "wait 1");

        Assert.False(PlayerPrefs.HasKey("IsRated"));
        Assert.IsType<MainMenuWindowController>(Current);
    }

    [Fact]
    public void CongratsStarsBlinkOnlyWhileTheWindowIsShown()
    {
        StartMenu(("ShowGameEndCongrats", 1));
        // The first tk2dSprite child stands in for the blinking stars; its alpha must change
        // within 0.3 s while shown.
        var star = CongratsWindowController.Instance.GetComponentsInChildren<tk2dSprite>()[0];
        float alpha = star.color.a;
        Run("wait 0.3");
        Assert.NotEqual(alpha, star.color.a);

        // The window hides 0.2 s after Next and slides out for 0.5 s, still active.
        Run(Tap("Congrats", "Next"), "wait 0.3");
        alpha = star.color.a;
        Run("wait 0.2");
        Assert.True(star.gameObject.activeInHierarchy);
        // During the slide-out the star is still active but its alpha no longer changes.
        Assert.Equal(alpha, star.color.a);
    }

    [Fact]
    public void APaidDonationSavesIsDonated()
    {
        StartMenu();
        Run(Tap("MainMenu", "Donate"), "wait 1");
        // With the next purchase marked as paid, accepting saves IsDonated as 1, unlike the unpaid
        // path above.
        UnityPurchasing.PayNextPurchaseForTest();
        Run(Tap("MenuDonate", "Accept"));

        Assert.Equal(1, PlayerPrefs.GetInt("IsDonated"));
    }
}
