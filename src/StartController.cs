/*
 * Drives the main menu scene. Awake subscribes handlers to the show, hide and button events of
 * seven window singletons. Start opens the main menu, reads two persisted game-end flags and, if
 * either is set, opens the congratulations or help-us window on top. Almost every navigation
 * handler follows one pattern: it adds a callback to UIController.BlackoutShown and then calls
 * ShowBlackout, so the window change happens only once the screen is covered. The Play, level and
 * story buttons instead load a scene after a short FloatValueAnimator, with the name resolved by
 * GetLevelOrStoryName. The game-end flags are shared between Start and the credits back handler,
 * which uses them to decide how many windows to close.
 */
using Assets.Scripts.Animators;
using Assets.Scripts.Controllers.Game;
using Assets.Scripts.Controllers.Common;
using Assets.Scripts.Controllers.Interface;
using UnityEngine;

public class StartController : MonoBehaviour
{
    /// <summary>
    /// Loaded in Start from the persisted ShowGameEndCongrats value. While true, the credits back
    /// handler treats the open windows as the congrats, help-us and credits chain, then clears it
    /// and writes it back as false.
    /// </summary>
    public bool ShowGameEnd1;
    /// <summary>
    /// Loaded in Start from the persisted ShowGameEndHelp value. It is only consulted when
    /// ShowGameEnd1 is false, and is cleared by the credits back handler on either game-end branch.
    /// </summary>
    public bool ShowGameEnd2;
    /// <summary>
    /// Leaves animation, started once in Start together with the menu music.
    /// </summary>
    public UILeavesController Leaves;

    /// <summary>
    /// Subscribing in Awake puts every handler in place before Start opens the main menu window.
    /// That way the first WindowShown for the main menu already reaches
    /// MainMenuWindowController_WindowShown and logs its screen.
    /// </summary>
    private void Awake()
    {
        MainMenuWindowController.Instance.WindowShowing += MainMenuWindowController_WindowShowing;
        MainMenuWindowController.Instance.WindowShown += MainMenuWindowController_WindowShown;
        MainMenuWindowController.Instance.WindowHiding += MainMenuWindowController_WindowHiding;
        MainMenuWindowController.Instance.WindowHidden += MainMenuWindowController_WindowHidden;

        MainMenuWindowController.Instance.PlayButtonClicked += MainMenuWindowController_PlayButtonClicked;
        MainMenuWindowController.Instance.SettingsButtonClicked += MainMenuWindowController_SettingsButtonClicked;
        MainMenuWindowController.Instance.DonateButtonClicked += MainMenuWindowController_DonateButtonClicked;
        MainMenuWindowController.Instance.RateUsButtonClicked += MainMenuWindowController_RateUsButtonClicked;
        MainMenuWindowController.Instance.LevelSelectButtonClicked += MainMenuWindowController_LevelSelectButtonClicked;

        MenuDonateWindowController.Instance.WindowShowing += DonateWindowController_WindowShowing;
        MenuDonateWindowController.Instance.WindowShown += DonateWindowController_WindowShown;
        MenuDonateWindowController.Instance.WindowHiding += DonateWindowController_WindowHiding;
        MenuDonateWindowController.Instance.WindowHidden += DonateWindowController_WindowHidden;

        MenuDonateWindowController.Instance.AcceptButtonClicked += DonateWindowController_AcceptButtonClicked;
        MenuDonateWindowController.Instance.BackButtonClicked += DonateWindowController_BackButtonClicked;

        CreditsWindowController.Instance.WindowShowing += CreditsWindowController_WindowShowing;
        CreditsWindowController.Instance.WindowShown += CreditsWindowController_WindowShown;
        CreditsWindowController.Instance.WindowHiding += CreditsWindowController_WindowHiding;
        CreditsWindowController.Instance.WindowHidden += CreditsWindowController_WindowHidden;

        CreditsWindowController.Instance.BackButtonClicked += CreditsWindowController_BackButtonClicked;

        LevelSelectWindowController.Instance.WindowShowing += LevelSelectWindowController_WindowShowing;
        LevelSelectWindowController.Instance.WindowShown += LevelSelectWindowController_WindowShown;
        LevelSelectWindowController.Instance.WindowHiding += LevelSelectWindowController_WindowHiding;
        LevelSelectWindowController.Instance.WindowHidden += LevelSelectWindowController_WindowHidden;

        LevelSelectWindowController.Instance.BackButtonClicked += LevelSelectWindowController_BackButtonClicked;
        // The level select event carries the chosen level index, which the handler passes on to
        // GetLevelOrStoryName.
        LevelSelectWindowController.Instance.SelectLevelClicked += LevelSelectWindowController_LevelSelectButtonClicked;
        LevelSelectWindowController.Instance.StoryButtonClicked += LevelSelectWindowController_StoryButtonClicked;

        SettingsWindowController.Instance.WindowShowing += SettingsWindowController_WindowShowing;
        SettingsWindowController.Instance.WindowShown += SettingsWindowController_WindowShown;
        SettingsWindowController.Instance.WindowHiding += SettingsWindowController_WindowHiding;
        SettingsWindowController.Instance.WindowHidden += SettingsWindowController_WindowHidden;

        SettingsWindowController.Instance.CreditsButtonClicked += SettingsWindowController_CreditsButtonClicked;
        SettingsWindowController.Instance.BackButtonClicked += SettingsWindowController_BackButtonClicked;

        CongratsWindowController.Instance.WindowShowing += CongratsWindowController_WindowShowing;
        CongratsWindowController.Instance.WindowShown += CongratsWindowController_WindowShown;
        CongratsWindowController.Instance.WindowHiding += CongratsWindowController_WindowHiding;
        CongratsWindowController.Instance.WindowHidden += CongratsWindowController_WindowHidden;

        CongratsWindowController.Instance.ShareButtonClicked += CongratsWindowController_ShareButtonClicked;
        CongratsWindowController.Instance.NextButtonClicked += CongratsWindowController_NextButtonClicked;

        HelpUsDonateWindowController.Instance.WindowShowing += HelpUsWindowController_WindowShowing;
        HelpUsDonateWindowController.Instance.WindowShown += HelpUsWindowController_WindowShown;
        HelpUsDonateWindowController.Instance.WindowHiding += HelpUsWindowController_WindowHiding;
        HelpUsDonateWindowController.Instance.WindowHidden += HelpUsWindowController_WindowHidden;

        HelpUsDonateWindowController.Instance.DonateButtonClicked += HelpUsWindowController_DonateButtonClicked;
        // The help-us window's back button is wired to a handler that opens the credits window
        // instead of closing the help-us window.
        HelpUsDonateWindowController.Instance.BackButtonClicked += HelpUsWindowController_MenuButtonClicked;
    }

    private void Start()
    {
        // The session is started only when the GoogleAnalytics reference is assigned; with an
        // unassigned reference the Unity null check skips it.
        if(SeasonsAnalyticsController.Instance.GoogleAnalytics)
        {
            SeasonsAnalyticsController.Instance.GoogleAnalytics.StartSession();
        }

        UIController.Instance.HideBlackout(0.5f);
        // The main menu opens before any game-end window, so a congrats or help-us window opened
        // below lands on top of it.
        UIController.Instance.OpenWindow<MainMenuWindowController>();
        ShowGameEnd1 = PlayerPrefsController.Instance.GetBool("ShowGameEndCongrats", false);
        ShowGameEnd2 = PlayerPrefsController.Instance.GetBool("ShowGameEndHelp", false);
        // The session counter is read with a default of 0, so the first launch stores 1 and each
        // later launch of this scene adds one.
        PlayerPrefsController.Instance.Save("SessionNumber", PlayerPrefsController.Instance.GetInt("SessionNumber", 0) + 1);

        // Congrats takes precedence: when both flags are true, only the congrats window opens
        // here. The help-us window then follows from the congrats Next button.
        if(ShowGameEnd1)
        {
            Debug.Log("End 1");
            UIController.Instance.OpenWindow<CongratsWindowController>();
        }
        else if(ShowGameEnd2)
        {
            Debug.Log("End 2");
            UIController.Instance.OpenWindow<HelpUsDonateWindowController>();
        }

        Leaves.Play();
        AudioController.PlayMusic("menumusic");
    }

    /// <summary>
    /// IsRated is saved as true before the store URL is handed to Application.OpenURL, so the flag
    /// is written whatever the URL open does.
    /// </summary>
    private void RateUs()
    {
        PlayerPrefsController.Instance.Save("IsRated", true);
        Application.OpenURL("market://details?id=com.meltaza.fourseasons");
    }

    /// <summary>
    /// Maps a level index to the scene name to load. Sixteen listed indices map to story scenes;
    /// for example, 11 gives "Story 4" and 63 gives "Story 16". Any other index, including 0 or
    /// values above 64, gives "Level " plus the number, so 12 gives "Level 12".
    /// </summary>
    private string GetLevelOrStoryName(int index)
    {
        string name = "Level 1";
        // Story
        switch(index)
        {
            case 1: 
                name = "Story 1";
                break;            
            case 3: 
                name = "Story 2";
                break;            
            case 6: 
                name = "Story 3";
                break;            
            case 11: 
                name = "Story 4";
                break;            
            case 15: 
                name = "Story 5";
                break;            
            case 18: 
                name = "Story 6";
                break;            
            case 21: 
                name = "Story 7";
                break;            
            case 28: 
                name = "Story 8";
                break;            
            case 33: 
                name = "Story 9";
                break;            
            case 37: 
                name = "Story 10";
                break;            
            case 43: 
                name = "Story 11";
                break;            
            case 48: 
                name = "Story 12";
                break;            
            case 51: 
                name = "Story 13";
                break;            
            case 54: 
                name = "Story 14";
                break;            
            case 58: 
                name = "Story 15";
                break;            
            case 63: 
                name = "Story 16";
                break;            
            default:          
                name = "Level " + index;  
                break;
        }
        
        return name;
    }

    private void MainMenuWindowController_PlayButtonClicked()
    {
        SeasonsAnalyticsController.Instance.GALogEvent("MainMenu", "PlayButtonClicked", string.Empty, 1);
        // The next level is the last completed level plus one. Because the stored value defaults
        // to 0, a fresh save starts at 1. Example: LastCompletedLevel 2 gives 3, which
        // GetLevelOrStoryName turns into "Story 2"; a stored 64 gives 65, which wraps to 1 and
        // loads "Story 1".
        int nextIndex = PlayerPrefsController.Instance.GetInt("LastCompletedLevel", 0) + 1;

        if (nextIndex > 64)
        {
            nextIndex = 1;
        }

        // Play always stores StoryMode as false before loading. Only the story button stores it as
        // true.
        PlayerPrefsController.Instance.Save("StoryMode", false);

        // nextIndex is captured by this closure, so the index loaded is the one computed at click
        // time.
        UIController.Instance.BlackoutShown += () =>
        {
            // Create FloatValueAnimator
            FloatValueAnimator animator = gameObject.AddComponent<FloatValueAnimator>();
            // The animator is used only for its Completed event: the scene load waits for a
            // 0.1-long animation that starts after the blackout is fully shown.
            animator.Completed += () =>
            {
                ScenesController.Instance.LoadNextScene(GetLevelOrStoryName(nextIndex));
            };

            // Play animation
            animator.AnimateValue(0f, 1f, 0.1f);
        };

        // The callback above is attached before ShowBlackout starts, so it is already subscribed
        // when BlackoutShown is raised for this blackout.
        UIController.Instance.ShowBlackout(0.75f);

        // Audio is paused at the same moment the blackout starts, so the music fades alongside the
        // screen rather than after the scene change.
        AudioController.PauseAll(0.5f);
    }

    private void MainMenuWindowController_SettingsButtonClicked()
    {
        SeasonsAnalyticsController.Instance.GALogEvent("MainMenu", "SettingsButtonClicked", string.Empty, 1);

        // Settings opens behind the covered screen. From there, the credits button leads into the
        // settings branch of the credits back handler.
        UIController.Instance.BlackoutShown += () =>
        {
            UIController.Instance.OpenWindow<SettingsWindowController>();
        };

        UIController.Instance.ShowBlackout(0.2f, 0.1f, 0.2f);
    }    
    
    private void MainMenuWindowController_DonateButtonClicked()
    {
        SeasonsAnalyticsController.Instance.GALogEvent("MainMenu", "DonateButtonClicked", string.Empty, 1);

        UIController.Instance.BlackoutShown += () =>
        {
            UIController.Instance.OpenWindow<MenuDonateWindowController>();
        };

        UIController.Instance.ShowBlackout(0.2f, 0.1f, 0.2f);
    }

    private void MainMenuWindowController_RateUsButtonClicked()
    {
        SeasonsAnalyticsController.Instance.GALogEvent("MainMenu", "RateButtonClicked", string.Empty, 1);
        RateUs();
    }

    private void MainMenuWindowController_LevelSelectButtonClicked()
    {
        SeasonsAnalyticsController.Instance.GALogEvent("MainMenu", "LevelSelectButtonClicked", string.Empty, 1);

        UIController.Instance.BlackoutShown += () =>
        {
            UIController.Instance.OpenWindow<LevelSelectWindowController>();
        };

        UIController.Instance.ShowBlackout(0.2f, 0.1f, 0.2f);
    }

    #region MainMenuWindowController

    private void MainMenuWindowController_WindowShowing()
    {

    }

    private void MainMenuWindowController_WindowShown()
    {
        SeasonsAnalyticsController.Instance.GALogScreen("MainMenuWindow");
    }

    private void MainMenuWindowController_WindowHiding()
    {

    }

    private void MainMenuWindowController_WindowHidden()
    {

    }

    #endregion

    #region DonateWindowController

    private void DonateWindowController_WindowShowing()
    {

    }

    private void DonateWindowController_WindowShown()
    {
        SeasonsAnalyticsController.Instance.GALogScreen("MainMenuDonateWindow");
    }

    private void DonateWindowController_WindowHiding()
    {

    }

    private void DonateWindowController_WindowHidden()
    {

    }

    #endregion

    private void DonateWindowController_AcceptButtonClicked()
    {

    }

    /// <summary>
    /// Back closes only the top window. This returns to whichever window opened the donate window:
    /// the main menu or the help-us window.
    /// </summary>
    private void DonateWindowController_BackButtonClicked()
    {
        UIController.Instance.BlackoutShown += () =>
        {
            UIController.Instance.CloseCurrentWindow();
        };

        UIController.Instance.ShowBlackout(0.2f, 0.1f, 0.2f);
    }

    #region CreditsWindowController

    private void CreditsWindowController_WindowShowing()
    {

    }

    private void CreditsWindowController_WindowShown()
    {
        SeasonsAnalyticsController.Instance.GALogScreen("CreditsWindow");
    }

    private void CreditsWindowController_WindowHiding()
    {
        
    }

    private void CreditsWindowController_WindowHidden()
    {

    }

    #endregion

    /// <summary>
    /// Credits can be reached by three routes, and each branch closes one window for every window
    /// opened on that route. With ShowGameEnd1 true, the windows above the main menu are congrats,
    /// help-us and credits, so three closes lead back to the menu. With only ShowGameEnd2 true,
    /// help-us and credits need two closes. Coming from settings, settings and credits also need
    /// two.
    /// </summary>
    private void CreditsWindowController_BackButtonClicked()
    {
        UIController.Instance.BlackoutShown += () =>
        {
            if (ShowGameEnd1)
            {
                ShowGameEnd1 = false;
                // The congrats path also passed the help-us screen, so both flags are cleared.
                ShowGameEnd2 = false;
                // Writing false back means Start will not reopen the game-end windows on the next
                // launch of this scene.
                PlayerPrefsController.Instance.Save("ShowGameEndCongrats", ShowGameEnd1);
                PlayerPrefsController.Instance.Save("ShowGameEndHelp", ShowGameEnd2);
                UIController.Instance.CloseCurrentWindow();
                UIController.Instance.CloseCurrentWindow();
                UIController.Instance.CloseCurrentWindow();
                SeasonsAnalyticsController.Instance.GALogEvent("Credits", "BackButtonClicked", "EndGameBack", 1);
            }
            else if (ShowGameEnd2)
            {
                // Only the help flag needs saving on this branch, because ShowGameEnd1 is already
                // false here.
                ShowGameEnd2 = false;
                PlayerPrefsController.Instance.Save("ShowGameEndHelp", ShowGameEnd2);
                UIController.Instance.CloseCurrentWindow();
                UIController.Instance.CloseCurrentWindow();
                SeasonsAnalyticsController.Instance.GALogEvent("Credits", "BackButtonClicked", "HelpUsBack", 1);
            }
            else
            {
                UIController.Instance.CloseCurrentWindow();
                UIController.Instance.CloseCurrentWindow();
                SeasonsAnalyticsController.Instance.GALogEvent("Credits", "BackButtonClicked", "SettingsBack", 1);
            }
        };

        UIController.Instance.ShowBlackout(0.2f, 0.1f, 0.2f);
    }

    #region SettingsWindowController

    private void SettingsWindowController_WindowShowing()
    {

    }

    private void SettingsWindowController_WindowShown()
    {
        SeasonsAnalyticsController.Instance.GALogScreen("SettingsWindow");
    }

    private void SettingsWindowController_WindowHiding()
    {
        
    }

    private void SettingsWindowController_WindowHidden()
    {

    }

    #endregion

    private void SettingsWindowController_CreditsButtonClicked()
    {
        // Credits opened from settings leaves settings and credits above the main menu. This is
        // the layout the else branch of the credits back handler unwinds with two closes.
        SeasonsAnalyticsController.Instance.GALogEvent("Settings", "CreditsButtonClicked", string.Empty, 1);

        UIController.Instance.BlackoutShown += () =>
        {
            UIController.Instance.OpenWindow<CreditsWindowController>();
        };

        UIController.Instance.ShowBlackout(0.2f, 0.1f, 0.2f);
    }

    private void SettingsWindowController_BackButtonClicked()
    {
        // Closes only the settings window, returning to the main menu beneath it.
        SeasonsAnalyticsController.Instance.GALogEvent("Settings", "BackButtonClicked", string.Empty, 1);

        UIController.Instance.BlackoutShown += () =>
        {
            UIController.Instance.CloseCurrentWindow();
        };

        UIController.Instance.ShowBlackout(0.2f, 0.1f, 0.2f);
    }

    #region LevelSelectWindowController

    private void LevelSelectWindowController_WindowShowing()
    {

    }

    private void LevelSelectWindowController_WindowShown()
    {
        SeasonsAnalyticsController.Instance.GALogScreen("LevelSelectWindow");
    }

    private void LevelSelectWindowController_WindowHiding()
    {
        
    }

    private void LevelSelectWindowController_WindowHidden()
    {

    }

    #endregion

    /// <summary>
    /// Closes the level select window and returns to the main menu, using the same blackout timing
    /// as the other back buttons.
    /// </summary>
    private void LevelSelectWindowController_BackButtonClicked()
    {
        SeasonsAnalyticsController.Instance.GALogEvent("LevelSelect", "BackButtonClicked", string.Empty, 1);

        UIController.Instance.BlackoutShown += () =>
        {
            UIController.Instance.CloseCurrentWindow();
        };

        UIController.Instance.ShowBlackout(0.2f, 0.1f, 0.2f);
    }

    /// <summary>
    /// The chosen index goes through GetLevelOrStoryName unchanged, so index 6 loads "Story 3" and
    /// index 7 loads "Level 7". The same index is sent as the analytics event value.
    /// </summary>
    private void LevelSelectWindowController_LevelSelectButtonClicked(int index)
    {
        // Level selection clears StoryMode in the same way Play does.
        PlayerPrefsController.Instance.Save("StoryMode", false);
        SeasonsAnalyticsController.Instance.GALogEvent("LevelSelect", "LevelButtonClicked", string.Empty, index);

        UIController.Instance.BlackoutShown += () =>
        {
            // Create FloatValueAnimator
            FloatValueAnimator animator = gameObject.AddComponent<FloatValueAnimator>();
            animator.Completed += () =>
            {
                ScenesController.Instance.LoadNextScene(GetLevelOrStoryName(index));
            };

            // Play animation
            animator.AnimateValue(0f, 1f, 0.1f);
        };

        // As with Play, the scene load is triggered only by BlackoutShown followed by the short
        // animator, not by this call directly.
        UIController.Instance.ShowBlackout(0.7f);

        AudioController.PauseAll(0.5f);
    }

    private void LevelSelectWindowController_StoryButtonClicked()
    {
        PlayerPrefsController.Instance.Save("StoryMode", true);
        // The last completed story defaults to 1 and is saved as StopStoryIndex. The scene loaded
        // below is always "Story 1", whatever this index is.
        int index = PlayerPrefsController.Instance.GetInt("LastCompletedStory", 1);
        PlayerPrefsController.Instance.Save("StopStoryIndex", index);
        // Unlike the other menu events, the story index is logged as the event value.
        SeasonsAnalyticsController.Instance.GALogEvent("LevelSelect", "StoryModeButtonClicked", string.Empty, index);

        UIController.Instance.BlackoutShown += () =>
        {
            // Create FloatValueAnimator
            FloatValueAnimator animator = gameObject.AddComponent<FloatValueAnimator>();
            animator.Completed += () =>
            {
                // The story scene name is fixed, so StopStoryIndex is the only trace of the
                // player's story progress passed on from here.
                ScenesController.Instance.LoadNextScene("Story 1");
            };

            // Play animation
            animator.AnimateValue(0f, 1f, 0.1f);
        };

        UIController.Instance.ShowBlackout(0.7f);

        AudioController.PauseAll(0.5f);
    }

    #region CongratsWindowController

    private void CongratsWindowController_WindowShowing()
    {

    }

    /// <summary>
    /// Logged when the congrats window finishes showing, whether it was opened by Start or
    /// otherwise.
    /// </summary>
    private void CongratsWindowController_WindowShown()
    {
        SeasonsAnalyticsController.Instance.GALogScreen("CongratulationsWindow");
    }

    private void CongratsWindowController_WindowHiding()
    {
        
    }

    private void CongratsWindowController_WindowHidden()
    {

    }

    #endregion

    private void CongratsWindowController_ShareButtonClicked()
    {

    }

    /// <summary>
    /// Next opens help-us on top of congrats rather than closing it. This is why the congrats
    /// branch of the credits back handler needs three closes.
    /// </summary>
    private void CongratsWindowController_NextButtonClicked()
    {
        SeasonsAnalyticsController.Instance.GALogEvent("Congratulations", "NextButtonClicked", string.Empty, 1);
        UIController.Instance.BlackoutShown += () =>
        {
            UIController.Instance.OpenWindow<HelpUsDonateWindowController>();
        };

        UIController.Instance.ShowBlackout(0.2f, 0.1f, 0.2f);
    }

    #region HelpUsWindowController

    private void HelpUsWindowController_WindowShowing()
    {

    }

    private void HelpUsWindowController_WindowShown()
    {
        // Logged both when help-us opens directly at launch and when it follows the congrats
        // window.
        SeasonsAnalyticsController.Instance.GALogScreen("MainMenuHelpUsWindow");
    }

    private void HelpUsWindowController_WindowHiding()
    {
        
    }

    private void HelpUsWindowController_WindowHidden()
    {

    }

    #endregion

    /// <summary>
    /// The donate window opens above help-us, and its back button closes only itself, returning
    /// here.
    /// </summary>
    private void HelpUsWindowController_DonateButtonClicked()
    {
        SeasonsAnalyticsController.Instance.GALogEvent("HelpUsDonate", "DonateButtonClicked", string.Empty, 1);
        UIController.Instance.BlackoutShown += () =>
        {
            UIController.Instance.OpenWindow<MenuDonateWindowController>();
        };

        UIController.Instance.ShowBlackout(0.2f, 0.1f, 0.2f);
    }

    private void HelpUsWindowController_MenuButtonClicked()
    {
        // Leaving help-us moves forward into credits. The credits back handler then unwinds all of
        // these windows according to the game-end flags.
        SeasonsAnalyticsController.Instance.GALogEvent("HelpUsDonate", "MainMenuButtonClicked", string.Empty, 1);
        UIController.Instance.BlackoutShown += () =>
        {
            UIController.Instance.OpenWindow<CreditsWindowController>();
        };

        UIController.Instance.ShowBlackout(0.2f, 0.1f, 0.2f);
    }
}
