/*
 * Drives the in-game board overlay: a top bar with pause, undo and help, a bottom bar of up to
 * five stamp toggles plus a rotate button, and a finish button. Show and hide work by adding
 * animator components that slide camera-anchor offsets, and the top bar's completion callback is
 * what sets IsShown and IsReadyToUse. Those two flags gate every click and toggle handler, the
 * help-button pulse in Update and the Escape key. Button clicks share the inherited ClickLock for
 * half a second and then raise public events through the protected On... methods. Stamp toggles
 * act as a radio group that picks a MapController stamp in StampsController and snaps it to the
 * grid.
 */
namespace Assets.Scripts.Controllers.Interface
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class GameBoardWindowController : InterfaceWindowController
    {
        /// <summary>
        /// Assigned on every Awake, so if several windows of this type exist the one that woke last
        /// is the one returned.
        /// </summary>
        public static GameBoardWindowController Instance { get; private set; }

        /// <summary>
        /// Each of these anchors moves by animating its AnchorOffsetPixels, not its transform; the
        /// y component is the value the show and hide methods change.
        /// </summary>
        public tk2dCameraAnchor TopBarAnchor;
        public tk2dCameraAnchor BottomBarAnchor;
        public tk2dCameraAnchor FinishButtonAnchor;

        /// <summary>
        /// Set once in Start from MapController.Moves; nothing in this class writes it again.
        /// </summary>
        public tk2dTextMesh MovesLabel;
        /// <summary>
        /// Filled by OnLanguageChanged, faded out during ShowAnimation and then deactivated.
        /// </summary>
        public tk2dTextMesh ScreenInfo;

        [Header("Top bar buttons")]
        public tk2dUIUpDownButton UndoButton;
        public tk2dUIUpDownButton HelpButton;
        /// <summary>
        /// Disabled while StartAllContentAnimations slides the help button in and re-enabled when
        /// that slide completes, so taps cannot land on a moving button.
        /// </summary>
        public BoxCollider HelpButtonCollider;
        /// <summary>
        /// These sprites are the ones Update scales and, for the red icons, fades during the
        /// periodic help pulse.
        /// </summary>
        public tk2dSprite HelpButtonUpBackground, HelpButtonUpIcon, HelpButtonUpIconRed;
        public tk2dSprite HelpButtonDownBackground, HelpButtonDownIcon, HelpButtonDownIconRed;

        [Header("Bottom bar buttons")]
        public tk2dUIToggleButton Stamp1ToggleButton;
        /// <summary>
        /// Each toggle's off-state background and icon share one tint set in the StampN_OnToggle
        /// handlers: alpha 0.9 while no stamp is on, 0.65 while any is.
        /// </summary>
        public tk2dSprite Stamp1OffBackground;
        public tk2dSprite Stamp1OffIcon;
        public tk2dUIToggleButton Stamp2ToggleButton;
        public tk2dSprite Stamp2OffBackground;
        public tk2dSprite Stamp2OffIcon;
        public tk2dUIToggleButton Stamp3ToggleButton;
        public tk2dSprite Stamp3OffBackground;
        public tk2dSprite Stamp3OffIcon;
        public tk2dUIToggleButton Stamp4ToggleButton;
        public tk2dSprite Stamp4OffBackground;
        public tk2dSprite Stamp4OffIcon;
        public tk2dUIToggleButton Stamp5ToggleButton;
        public tk2dSprite Stamp5OffBackground;
        public tk2dSprite Stamp5OffIcon;        
        /// <summary>
        /// Activated only when MapController.RotateEnabled is true, and then laid out as the last
        /// button after the stamp toggles.
        /// </summary>
        public tk2dUIUpDownButton RotateRightButton;

        [Header("Finish game button")]
        public tk2dUIUpDownButton FinishButton;

        /// <summary>
        /// Each slot holds the most recent animator for that element so the next show or hide can
        /// stop it first instead of having two animators write the same offset.
        /// </summary>
        private Animators.Vector2ValueAnimator _topBarAnchorVector2ValueAnimator;
        private Animators.Vector2ValueAnimator _bottomBarAnchorVector2ValueAnimator;
        private Animators.Vector2ValueAnimator _finishButtonAnchorVector2ValueAnimator;
        private Animators.Vector3ValueAnimator _helpButtonVector3ValueAnimator;
        private SmartLocalization.LanguageManager _languageManager;
        /// <summary>
        /// Seconds left until the next help pulse. It counts down only while the window is shown
        /// and ready, so the first pulse comes about 2 seconds after the window becomes usable and
        /// later ones every 8 seconds.
        /// </summary>
        private float _helpButtonBlinkTime = 2;

        /// <summary>
        /// Raised through the matching protected On... methods near the end of the class.
        /// </summary>
        public event Action PauseButtonClicked;
        public event Action UndoButtonClicked;
        public event Action FinishButtonClicked;
        public event Action HelpButtonClicked;
        public event Action<tk2dUIToggleButton, Stamps> StampToggleClicked;
        public event Action RotateButtonClicked;

        protected override void Awake()
        {
            // Set before base.Awake so Instance is already available during the base class's Awake
            // work.
            Instance = this;

            base.Awake();
        }

        protected override void Start()
        {
            base.Start();

            // Requires MapController to exist when Start runs.
            this.MovesLabel.text = Singleton<MapController>.Instance.Moves.ToString();

            this._languageManager = SmartLocalization.LanguageManager.Instance;
            // Subscribing before the loop below lets its ChangeLanguage calls reach
            // OnLanguageChanged and fill ScreenInfo.
            this._languageManager.OnChangeLanguage += this.OnLanguageChanged;

            var systemLanguage = _languageManager.GetSystemLanguageEnglishName();
            foreach(var supportedLanguage in this._languageManager.GetSupportedLanguages())
            {
                // A match is a substring test on the English name. For each non-matching entry the
                // loop sets "en-US" and keeps going, so with no match the language ends as en-US.
                // With an empty supported list no ChangeLanguage call is made here at all.
                if (supportedLanguage.englishName.Contains(systemLanguage))
                {
                    this._languageManager.ChangeLanguage(supportedLanguage);
                    break;
                }
                else
                {
                    this._languageManager.ChangeLanguage("en-US");
                }
            }

            // Setup bottom bar buttons count
            this.SetBottomBar();
        }

        private void Update()
        {
            if (this.IsShown && this.IsReadyToUse)
            {
                // When the countdown runs out, the timer resets to 8 seconds and one pulse begins.
                // The pulse lasts about 2.4 seconds, so it ends before the next one starts.
                if (this._helpButtonBlinkTime <= 0)
                {
                    this._helpButtonBlinkTime = 8f;
                    // The base scales are captured once per pulse. Every frame the lambda adds f
                    // to these fixed values rather than to the current scale, so the pieces return
                    // to their starting size when f returns to 0.
                    var startUpScale = this.HelpButtonUpBackground.scale;
                    var startDownScale = this.HelpButtonDownBackground.scale;
                    // White, so only the alpha changes. For example, f = 0.1 gives alpha 0.5, and
                    // alpha reaches 1 at f = 0.2.
                    var redIconColor = Color.white;

                    // The animator drives f from 0 to 0.3 and back over 1.2 seconds each way. Each
                    // frame f is added to the starting scale of the background, so every piece
                    // pulses up to 0.3 beyond that base and returns to it. The red icons' alpha is
                    // f * 5, fading in and out again. The icons take the background's starting
                    // scale, not their own.
                    var anim = gameObject.AddComponent<Animators.FloatValueAnimator>();
                    anim.FloatValueChanged += (f) =>
                    {
                        redIconColor.a = f * 5f;
                        this.HelpButtonUpBackground.scale = new Vector3(startUpScale.x + f, startUpScale.y + f, startUpScale.z);
                        this.HelpButtonUpIcon.scale = new Vector3(startUpScale.x + f, startUpScale.y + f, startUpScale.z);
                        this.HelpButtonUpIconRed.scale = new Vector3(startUpScale.x + f, startUpScale.y + f, startUpScale.z);
                        this.HelpButtonUpIconRed.color = redIconColor;

                        this.HelpButtonDownBackground.scale = new Vector3(startDownScale.x + f, startDownScale.y + f, startDownScale.z);
                        this.HelpButtonDownIcon.scale = new Vector3(startDownScale.x + f, startDownScale.y + f, startDownScale.z);
                        this.HelpButtonDownIconRed.scale = new Vector3(startDownScale.x + f, startDownScale.y + f, startDownScale.z);
                        this.HelpButtonDownIconRed.color = redIconColor;
                    };
                    anim.AnimateValue(0f, 0.3f, 1.2f, GoEaseType.BackIn, 2, GoLoopType.PingPong);
                }

                // Decremented after the check using Time.deltaTime, so the countdown is in real
                // seconds of shown-and-ready time.
                this._helpButtonBlinkTime -= Time.deltaTime;
            }

            // Routing Escape through PauseButton_OnClick applies the same readiness check and
            // ClickLock as a tap on the pause button.
            if (this.IsShown && this.IsReadyToUse)
            {
                // No back button in this window (call the pause button)
                if (Input.GetKeyDown(KeyCode.Escape))
                    this.PauseButton_OnClick();
            }
        }

        private void OnLanguageChanged(SmartLocalization.LanguageManager languageManager)
        {
            // Formats the localized "GameBoard.MapText" string with the current level index.
            // maxChars is then set to the result's length so the text mesh has room for every
            // character of the new string.
            this.ScreenInfo.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("GameBoard.MapText"), Singleton<ScenesController>.Instance.CurrentLevelIndex);
            this.ScreenInfo.maxChars = this.ScreenInfo.text.Length;
        }

        public override void StartAllContentAnimations()
        {
            // Applies only when help is enabled and HelpCounterValue is zero or below. It slides
            // the help button's local y to 0 over 1.5 seconds, while HideHelpButton later sends it
            // back up to y 3.
            if (Singleton<MapController>.Instance.HelpEnabled && Singleton<MapController>.Instance.HelpCounterValue <= 0)
            {
                this.HelpButtonCollider.enabled = false;
                this._helpButtonVector3ValueAnimator = gameObject.AddComponent<Animators.Vector3ValueAnimator>();
                this._helpButtonVector3ValueAnimator.Vector3ValueChanged += (vector3) => this.HelpButton.transform.localPosition = vector3;
                this._helpButtonVector3ValueAnimator.Completed += () => this.HelpButtonCollider.enabled = true;
                this._helpButtonVector3ValueAnimator.AnimateValue(this.HelpButton.transform.localPosition,
                                                           new Vector3(this.HelpButton.transform.localPosition.x, 0f, this.HelpButton.transform.localPosition.z),
                                                           1.5f, GoEaseType.ElasticOut, 1);

            }
        }

        /// <summary>
        /// Called from HideAnimation; it has no work to do here.
        /// </summary>
        public override void StopAllContentAnimations()
        {

        }

        /// <summary>
        /// Any running finish-button slide is stopped first. The new slide then starts from the
        /// current offset, so reversing mid-way continues from where the button is instead of
        /// jumping.
        /// </summary>
        public void ShowFinishButton()
        {
            if (this._finishButtonAnchorVector2ValueAnimator && this._finishButtonAnchorVector2ValueAnimator.IsPlaying)
            {
                this._finishButtonAnchorVector2ValueAnimator.Stop();
            }

            this._finishButtonAnchorVector2ValueAnimator = gameObject.AddComponent<Animators.Vector2ValueAnimator>();
            this._finishButtonAnchorVector2ValueAnimator.Vector2ValueChanged += (vector2) => this.FinishButtonAnchor.AnchorOffsetPixels = vector2;
            this._finishButtonAnchorVector2ValueAnimator.Completed += () =>
            {

            };
            // Shown at y offset 120 px and hidden at -240 px, over 0.5 seconds either way.
            this._finishButtonAnchorVector2ValueAnimator.AnimateValue(this.FinishButtonAnchor.AnchorOffsetPixels,
                                                               new Vector2(this.FinishButtonAnchor.AnchorOffsetPixels.x, 120f),
                                                               0.5f, GoEaseType.SineOut, 1);
        }

        public void HideFinishButton()
        {
            if (this._finishButtonAnchorVector2ValueAnimator && this._finishButtonAnchorVector2ValueAnimator.IsPlaying)
            {
                this._finishButtonAnchorVector2ValueAnimator.Stop();
            }

            this._finishButtonAnchorVector2ValueAnimator = gameObject.AddComponent<Animators.Vector2ValueAnimator>();
            this._finishButtonAnchorVector2ValueAnimator.Vector2ValueChanged += (vector2) => this.FinishButtonAnchor.AnchorOffsetPixels = vector2;
            this._finishButtonAnchorVector2ValueAnimator.AnimateValue(this.FinishButtonAnchor.AnchorOffsetPixels,
                                                               new Vector2(this.FinishButtonAnchor.AnchorOffsetPixels.x, -240f),
                                                               0.5f, GoEaseType.SineOut);
        }

        /// <summary>
        /// Same stop-then-animate pattern as ShowFinishButton, but for the bottom bar anchor, with
        /// the same 120 px shown and -240 px hidden offsets.
        /// </summary>
        public void ShowBottomBar()
        {
            if (this._bottomBarAnchorVector2ValueAnimator && this._bottomBarAnchorVector2ValueAnimator.IsPlaying)
            {
                this._bottomBarAnchorVector2ValueAnimator.Stop();
            }

            this._bottomBarAnchorVector2ValueAnimator = gameObject.AddComponent<Animators.Vector2ValueAnimator>();
            this._bottomBarAnchorVector2ValueAnimator.Vector2ValueChanged += (vector2) => this.BottomBarAnchor.AnchorOffsetPixels = vector2;
            this._bottomBarAnchorVector2ValueAnimator.Completed += () => 
            {

            };
            this._bottomBarAnchorVector2ValueAnimator.AnimateValue(this.BottomBarAnchor.AnchorOffsetPixels,
                                                               new Vector2(this.BottomBarAnchor.AnchorOffsetPixels.x, 120f),
                                                               0.5f, GoEaseType.SineOut);
        }

        /// <summary>
        /// Mirrors ShowBottomBar, sending the bar to -240 px from wherever it currently is.
        /// </summary>
        public void HideBottomBar()
        {
            if (this._bottomBarAnchorVector2ValueAnimator && this._bottomBarAnchorVector2ValueAnimator.IsPlaying)
            {
                this._bottomBarAnchorVector2ValueAnimator.Stop();
            }

            this._bottomBarAnchorVector2ValueAnimator = gameObject.AddComponent<Animators.Vector2ValueAnimator>();
            this._bottomBarAnchorVector2ValueAnimator.Vector2ValueChanged += (vector2) => this.BottomBarAnchor.AnchorOffsetPixels = vector2;
            this._bottomBarAnchorVector2ValueAnimator.AnimateValue(this.BottomBarAnchor.AnchorOffsetPixels,
                                                               new Vector2(this.BottomBarAnchor.AnchorOffsetPixels.x, -240f),
                                                               0.5f, GoEaseType.SineOut);
        }

        public void AlignStampToGrid()
        {
            // Align stamp to the grid
            Singleton<StampsController>.Instance.StampPosition = Singleton<StampsController>.Instance.ConvertWorldToGridPosition(Singleton<StampsController>.Instance.StampDragItem.gameObject.transform.localPosition);
            // The grid coordinates are cast to int, which truncates toward zero, to pick the map
            // tile. The drag item then takes that tile's x and y and keeps its own z.
            var mt = Singleton<MapController>.Instance.GetMapTile((int)Singleton<StampsController>.Instance.StampPosition.x, (int)Singleton<StampsController>.Instance.StampPosition.y);
            Singleton<StampsController>.Instance.StampDragItem.gameObject.transform.localPosition = new Vector3(mt.transform.position.x, mt.transform.position.y, Singleton<StampsController>.Instance.StampDragItem.gameObject.transform.position.z);
        }

        /// <summary>
        /// Creates a fresh animator each time and overwrites the stored one, moving the help
        /// button's local y to 3 over one second.
        /// </summary>
        public void HideHelpButton()
        {
            this._helpButtonVector3ValueAnimator = gameObject.AddComponent<Animators.Vector3ValueAnimator>();
            this._helpButtonVector3ValueAnimator.Vector3ValueChanged += (vector3) => this.HelpButton.transform.localPosition = vector3;
            this._helpButtonVector3ValueAnimator.AnimateValue(this.HelpButton.transform.localPosition,
                                                       new Vector3(this.HelpButton.transform.localPosition.x, 3f, this.HelpButton.transform.localPosition.z),
                                                       1f, GoEaseType.ElasticOut, 1);
        }

        private void SetBottomBar()
        {
            // The list order fixes both the index into MapController.Stamps and the left-to-right
            // layout order. Stamps.Count must not exceed the five toggles listed here.
            List<tk2dUIBaseItemControl> buttons = new List<tk2dUIBaseItemControl>() { this.Stamp1ToggleButton, this.Stamp2ToggleButton, this.Stamp3ToggleButton, this.Stamp4ToggleButton, this.Stamp5ToggleButton };
            for(int i = 0; i < buttons.Count; i++)
                buttons[i].gameObject.SetActive(false);

            // Set buttons states
            for (int i = 0; i < Singleton<MapController>.Instance.Stamps.Count; i++)
            {
                // Only the first Stamps.Count toggles are reactivated. So toggle i is active
                // exactly when Stamps[i] exists, which the StampN_OnToggle handlers rely on when
                // they index Stamps.
                buttons[i].gameObject.SetActive(true);
                var toggleButton = buttons[i] as tk2dUIToggleButton;

                var childspritesOn = toggleButton.onStateGO.GetComponentsInChildren<tk2dSprite>();
                // The last tk2dSprite under each state object is the stamp icon. Its name comes
                // from the stamp's enum value plus one, so a stamp whose value is 2 shows "p3_up".
                childspritesOn[childspritesOn.Length - 1].SetSprite("p" + ((int)Singleton<MapController>.Instance.Stamps[i] + 1) + "_up");

                var childspritesOff = toggleButton.offStateGO.GetComponentsInChildren<tk2dSprite>();
                childspritesOff[childspritesOff.Length - 1].SetSprite("p" + ((int)Singleton<MapController>.Instance.Stamps[i] + 1) + "_up");
            }

            for(int i = 0; i < buttons.Count; i++)
            {
                // Removing an entry shifts the later ones down, so i is stepped back to re-check
                // the same index; only active stamp toggles stay in the list.
                if(!buttons[i].gameObject.activeSelf)
                {
                    buttons.RemoveAt(i);
                    i--;
                }
            }

            if (Singleton<MapController>.Instance.RotateEnabled)
            {
                this.RotateRightButton.gameObject.SetActive(true);
                buttons.Add(this.RotateRightButton);
            }
            else
            {
                this.RotateRightButton.gameObject.SetActive(false);
            }

            // The buttons are spread evenly and then centered on x = 0. For example, 3 stamps plus
            // rotate give 4 buttons and step 3.84, so x = 0, 3.84, 7.68, 11.52. Subtracting half
            // the last x (5.76) gives -5.76, -1.92, 1.92, 5.76. If the list is empty the step is
            // not finite, but neither loop runs.
            var step = 15.36f / buttons.Count;
            for(int i = 0; i < buttons.Count; i++)
                buttons[i].gameObject.transform.localPosition = new Vector3(step * i, buttons[i].gameObject.transform.localPosition.y, buttons[i].gameObject.transform.localPosition.z);
            // The last button is updated last, so every earlier iteration reads its original x and
            // all buttons shift by the same amount.
            for(int i = 0; i < buttons.Count; i++)
                buttons[i].gameObject.transform.localPosition = new Vector3(buttons[i].gameObject.transform.localPosition.x - (buttons[buttons.Count - 1].gameObject.transform.localPosition.x / 2), buttons[i].gameObject.transform.localPosition.y, buttons[i].gameObject.transform.localPosition.z); 
        }

        protected override void ShowAnimation()
        {
            this.gameObject.SetActive(true);
            // Snaps the window straight to its end position; the visible motion comes only from
            // the anchor animations.
            this.transform.localPosition = this.WindowPivotEndPosition;

            if (this._topBarAnchorVector2ValueAnimator && this._topBarAnchorVector2ValueAnimator.IsPlaying)
            {
                this._topBarAnchorVector2ValueAnimator.Stop();
            }

            this._topBarAnchorVector2ValueAnimator = gameObject.AddComponent<Animators.Vector2ValueAnimator>();
            this._topBarAnchorVector2ValueAnimator.Vector2ValueChanged += (vector2) => this.TopBarAnchor.AnchorOffsetPixels = vector2;
            this._topBarAnchorVector2ValueAnimator.Completed += () =>
            {
                this.IsShown = true;
                this.IsReadyToUse = true;

                this.StartAllContentAnimations();
                this.OnWindowShown();
            };
            // The target y is the negation of the current y, and HideAnimation does the same. Show
            // and hide therefore rely on alternating, and a slide stopped part-way makes its
            // partial offset the value the next one negates.
            this._topBarAnchorVector2ValueAnimator.AnimateValue(this.TopBarAnchor.AnchorOffsetPixels,
                                                               new Vector2(this.TopBarAnchor.AnchorOffsetPixels.x, -this.TopBarAnchor.AnchorOffsetPixels.y),
                                                               0.5f, GoEaseType.SineOut);

            // The caption is faded to alpha 0 over 0.5 seconds and then deactivated. Because this
            // class never reactivates it, later shows skip this block.
            if (this.ScreenInfo.gameObject.activeSelf)
            {
                var captionFadeAnimator = this.gameObject.AddComponent<Animators.FloatValueAnimator>();
                captionFadeAnimator.FloatValueChanged += (f) =>
                {
                    var c = this.ScreenInfo.color;
                    c.a = f;
                    this.ScreenInfo.color = c;
                };

                captionFadeAnimator.Completed += () =>
                {
                    this.ScreenInfo.gameObject.SetActive(false);
                };

                captionFadeAnimator.AnimateValue(this.ScreenInfo.color.a,
                                   0f, 0.5f, GoEaseType.SineInOut);
            }

            // Moves decides which bottom element appears: the stamp bar while moves remain,
            // otherwise the finish button.
            if(Singleton<MapController>.Instance.Moves > 0)
                this.ShowBottomBar();
            else
                this.ShowFinishButton();
        }

        protected override void HideAnimation()
        {
            // Cleared first so clicks, toggles, Escape and the help pulse are ignored during the
            // slide-out.
            this.IsReadyToUse = false;
            this.StopAllContentAnimations();

            if (this._topBarAnchorVector2ValueAnimator && this._topBarAnchorVector2ValueAnimator.IsPlaying)
            {
                this._topBarAnchorVector2ValueAnimator.Stop();
            }

            this._topBarAnchorVector2ValueAnimator = gameObject.AddComponent<Animators.Vector2ValueAnimator>();
            this._topBarAnchorVector2ValueAnimator.Vector2ValueChanged += (vector2) => this.TopBarAnchor.AnchorOffsetPixels = vector2;
            this._topBarAnchorVector2ValueAnimator.Completed += () =>
            {
                // Position reset, IsShown, deactivation and OnWindowHidden all wait for the top
                // bar slide to finish.
                this.transform.localPosition = this.WindowPivotStartPosition;
                this.IsShown = false;
                this.gameObject.SetActive(false);
                this.OnWindowHidden();
            };
            this._topBarAnchorVector2ValueAnimator.AnimateValue(this.TopBarAnchor.AnchorOffsetPixels,
                                                               new Vector2(this.TopBarAnchor.AnchorOffsetPixels.x, -this.TopBarAnchor.AnchorOffsetPixels.y),
                                                               0.5f, GoEaseType.SineOut);

            // Reads Moves again at hide time, so if moves ran out after the window was shown, this
            // hides the finish button rather than the bottom bar.
            if (Singleton<MapController>.Instance.Moves > 0)
                this.HideBottomBar();
            else
                this.HideFinishButton();
        }
        
        private void PauseButton_OnDown() { AudioController.Play("Click"); }

        private void PauseButton_OnUp() { AudioController.Play("Click", .4f, 0f, 0f); }

        /// <summary>
        /// A 0.5-second linear value animation serves only as a timer that clears ClickLock. Until
        /// it completes, any other pause, help, undo or finish click is dropped, since all of them
        /// check the same flag.
        /// </summary>
        private void PauseButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            if (!this.ClickLock)
            {
                this.ClickLock = true;
                var anim = this.gameObject.AddComponent<Animators.FloatValueAnimator>();
                anim.Completed += () =>
                {
                    this.ClickLock = false;
                };
                anim.AnimateValue(0f, 1f, .5f, GoEaseType.Linear);
                this.OnPauseButtonClicked();
            }
        }

        private void PauseButton_OnRelease() { }

        private void HelpButton_OnDown() { AudioController.Play("Click"); }

        private void HelpButton_OnUp() { AudioController.Play("Click", .4f, 0f, 0f); }

        /// <summary>
        /// Same lock pattern as PauseButton_OnClick. It also slides the help button away before
        /// raising HelpButtonClicked.
        /// </summary>
        private void HelpButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            if (!this.ClickLock)
            {
                this.ClickLock = true;
                var anim = this.gameObject.AddComponent<Animators.FloatValueAnimator>();
                anim.Completed += () =>
                {
                    this.ClickLock = false;
                };
                anim.AnimateValue(0f, 1f, .5f, GoEaseType.Linear);

                HideHelpButton();
                this.OnHelpButtonClicked();
            }
        }

        private void HelpButton_OnRelease() { }

        private void UnDoButton_OnDown() { AudioController.Play("Click"); }

        private void UnDoButton_OnUp() { AudioController.Play("Click", .4f, 0f, 0f); }

        /// <summary>
        /// Same readiness check and half-second ClickLock as the other top bar buttons, then raises
        /// UndoButtonClicked.
        /// </summary>
        private void UnDoButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            if (!this.ClickLock)
            {
                this.ClickLock = true;
                var anim = this.gameObject.AddComponent<Animators.FloatValueAnimator>();
                anim.Completed += () =>
                {
                    this.ClickLock = false;
                };
                anim.AnimateValue(0f, 1f, .5f, GoEaseType.Linear);
                this.OnUndoButtonClicked();
            }
        }

        private void UnDoButton_OnRelease() { }

        private void FinishButton_OnDown() { AudioController.Play("Click"); }

        private void FinishButton_OnUp() { AudioController.Play("Click", .4f, 0f, 0f); }

        /// <summary>
        /// Same readiness check and half-second ClickLock, then raises FinishButtonClicked.
        /// </summary>
        private void FinishButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            if (!this.ClickLock)
            {
                this.ClickLock = true;
                var anim = this.gameObject.AddComponent<Animators.FloatValueAnimator>();
                anim.Completed += () =>
                {
                    this.ClickLock = false;
                };
                anim.AnimateValue(0f, 1f, .5f, GoEaseType.Linear);
                this.OnFinishButtonClicked();
            }
        }

        private void FinishButton_OnRelease() { }

        private void Stamp1_OnToggle(tk2dUIToggleButton item)
        {
            // The toggle has already flipped its own state by the time this runs, so flipping it
            // back undoes a tap made while the window is not ready. No sound plays and no event is
            // raised.
            if (!this.IsReadyToUse)
            {
                item.IsOn = !item.IsOn;
                return;
            }

            // Turning one toggle on clears the other four, so at most one stamp is selected. The
            // chosen stamp is then placed and snapped to the grid, while turning the active toggle
            // off hides the stamp.
            if (item.IsOn)
            {
                this.Stamp2ToggleButton.IsOn = false;
                this.Stamp3ToggleButton.IsOn = false;
                this.Stamp4ToggleButton.IsOn = false;
                this.Stamp5ToggleButton.IsOn = false;

                Singleton<StampsController>.Instance.SetStamp(Singleton<MapController>.Instance.Stamps[0]);
                this.AlignStampToGrid();
            }
            else
            {
                Singleton<StampsController>.Instance.HideStamp();
            }

            AudioController.Play("Click", 1f, 0f, 0f);

            var c = Color.white;
            // Recomputed after the other toggles change, so the shared off-state tint reflects the
            // final selection.
            c.a = !Stamp1ToggleButton.IsOn && !Stamp2ToggleButton.IsOn && !Stamp3ToggleButton.IsOn && !Stamp4ToggleButton.IsOn && !Stamp5ToggleButton.IsOn ? 0.9f : 0.65f;
            this.Stamp1OffBackground.color = this.Stamp1OffIcon.color = 
                this.Stamp2OffBackground.color = this.Stamp2OffIcon.color =
                this.Stamp3OffBackground.color = this.Stamp3OffIcon.color =
                this.Stamp4OffBackground.color = this.Stamp4OffIcon.color =
                this.Stamp5OffBackground.color = this.Stamp5OffIcon.color = c;
            // Passes the toggle and the stamp at list index 0, the same stamp SetBottomBar drew on
            // this button.
            this.OnStampToggleClicked(item, Singleton<MapController>.Instance.Stamps[0]);
        }

        /// <summary>
        /// Same steps as Stamp1_OnToggle, using stamp index 1 and clearing the other four toggles.
        /// </summary>
        private void Stamp2_OnToggle(tk2dUIToggleButton item)
        {
            if (!this.IsReadyToUse)
            {
                item.IsOn = !item.IsOn;
                return;
            }

            if (item.IsOn)
            {
                this.Stamp1ToggleButton.IsOn = false;
                this.Stamp3ToggleButton.IsOn = false;
                this.Stamp4ToggleButton.IsOn = false;
                this.Stamp5ToggleButton.IsOn = false;

                Singleton<StampsController>.Instance.SetStamp(Singleton<MapController>.Instance.Stamps[1]);
                this.AlignStampToGrid();
            }
            else
            {
                Singleton<StampsController>.Instance.HideStamp();
            }

            AudioController.Play("Click");

            var c = Color.white;
            c.a = !Stamp1ToggleButton.IsOn && !Stamp2ToggleButton.IsOn && !Stamp3ToggleButton.IsOn && !Stamp4ToggleButton.IsOn && !Stamp5ToggleButton.IsOn ? 0.9f : 0.65f;
            this.Stamp1OffBackground.color = this.Stamp1OffIcon.color =
                this.Stamp2OffBackground.color = this.Stamp2OffIcon.color =
                this.Stamp3OffBackground.color = this.Stamp3OffIcon.color =
                this.Stamp4OffBackground.color = this.Stamp4OffIcon.color =
                this.Stamp5OffBackground.color = this.Stamp5OffIcon.color = c;
            this.OnStampToggleClicked(item, Singleton<MapController>.Instance.Stamps[1]);
        }

        /// <summary>
        /// Same steps as Stamp1_OnToggle, using stamp index 2.
        /// </summary>
        private void Stamp3_OnToggle(tk2dUIToggleButton item)
        {
            if (!this.IsReadyToUse)
            {
                item.IsOn = !item.IsOn;
                return;
            }

            if (item.IsOn)
            {
                this.Stamp1ToggleButton.IsOn = false;
                this.Stamp2ToggleButton.IsOn = false;
                this.Stamp4ToggleButton.IsOn = false;
                this.Stamp5ToggleButton.IsOn = false;

                Singleton<StampsController>.Instance.SetStamp(Singleton<MapController>.Instance.Stamps[2]);
                this.AlignStampToGrid();
            }
            else
            {
                Singleton<StampsController>.Instance.HideStamp();
            }

            AudioController.Play("Click");

            var c = Color.white;
            c.a = !Stamp1ToggleButton.IsOn && !Stamp2ToggleButton.IsOn && !Stamp3ToggleButton.IsOn && !Stamp4ToggleButton.IsOn && !Stamp5ToggleButton.IsOn ? 0.9f : 0.65f;
            this.Stamp1OffBackground.color = this.Stamp1OffIcon.color =
                this.Stamp2OffBackground.color = this.Stamp2OffIcon.color =
                this.Stamp3OffBackground.color = this.Stamp3OffIcon.color =
                this.Stamp4OffBackground.color = this.Stamp4OffIcon.color =
                this.Stamp5OffBackground.color = this.Stamp5OffIcon.color = c;
            this.OnStampToggleClicked(item, Singleton<MapController>.Instance.Stamps[2]);
        }

        /// <summary>
        /// Same steps as Stamp1_OnToggle, using stamp index 3.
        /// </summary>
        private void Stamp4_OnToggle(tk2dUIToggleButton item)
        {
            if (!this.IsReadyToUse)
            {
                item.IsOn = !item.IsOn;
                return;
            }

            if (item.IsOn)
            {
                this.Stamp1ToggleButton.IsOn = false;
                this.Stamp2ToggleButton.IsOn = false;
                this.Stamp3ToggleButton.IsOn = false;
                this.Stamp5ToggleButton.IsOn = false;

                Singleton<StampsController>.Instance.SetStamp(Singleton<MapController>.Instance.Stamps[3]);
                this.AlignStampToGrid();
            }
            else
            {
                Singleton<StampsController>.Instance.HideStamp();
            }

            AudioController.Play("Click");

            var c = Color.white;
            c.a = !Stamp1ToggleButton.IsOn && !Stamp2ToggleButton.IsOn && !Stamp3ToggleButton.IsOn && !Stamp4ToggleButton.IsOn && !Stamp5ToggleButton.IsOn ? 0.9f : 0.65f;
            this.Stamp1OffBackground.color = this.Stamp1OffIcon.color =
                this.Stamp2OffBackground.color = this.Stamp2OffIcon.color =
                this.Stamp3OffBackground.color = this.Stamp3OffIcon.color =
                this.Stamp4OffBackground.color = this.Stamp4OffIcon.color =
                this.Stamp5OffBackground.color = this.Stamp5OffIcon.color = c;
            this.OnStampToggleClicked(item, Singleton<MapController>.Instance.Stamps[3]);
        }

        /// <summary>
        /// Same steps as Stamp1_OnToggle, using stamp index 4.
        /// </summary>
        private void Stamp5_OnToggle(tk2dUIToggleButton item)
        {
            if (!this.IsReadyToUse)
            {
                item.IsOn = !item.IsOn;
                return;
            }

            if (item.IsOn)
            {
                this.Stamp1ToggleButton.IsOn = false;
                this.Stamp2ToggleButton.IsOn = false;
                this.Stamp3ToggleButton.IsOn = false;
                this.Stamp4ToggleButton.IsOn = false;

                Singleton<StampsController>.Instance.SetStamp(Singleton<MapController>.Instance.Stamps[4]);
                this.AlignStampToGrid();
            }
            else
            {
                Singleton<StampsController>.Instance.HideStamp();
            }

            AudioController.Play("Click");

            var c = Color.white;
            c.a = !Stamp1ToggleButton.IsOn && !Stamp2ToggleButton.IsOn && !Stamp3ToggleButton.IsOn && !Stamp4ToggleButton.IsOn && !Stamp5ToggleButton.IsOn ? 0.9f : 0.65f;
            this.Stamp1OffBackground.color = this.Stamp1OffIcon.color = 
                this.Stamp2OffBackground.color = this.Stamp2OffIcon.color = 
                this.Stamp3OffBackground.color = this.Stamp3OffIcon.color = 
                this.Stamp4OffBackground.color = this.Stamp4OffIcon.color = 
                this.Stamp5OffBackground.color = this.Stamp5OffIcon.color = c;
            this.OnStampToggleClicked(item, Singleton<MapController>.Instance.Stamps[4]);
        }

        private void RotateRightButton_OnDown() { AudioController.Play("Click"); }

        private void RotateRightButton_OnUp() { AudioController.Play("Click", .4f, 0f, 0f); }

        /// <summary>
        /// Does nothing unless a stamp is currently set. The rotate button has no ClickLock, so
        /// repeated taps each rotate.
        /// </summary>
        private void RotateRightButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            if (Singleton<StampsController>.Instance.CurrentStamp)
            {
                // After StampsController rotates, the sprite's z angle is set to the negated
                // CurrentStamp.Rotation, keeping its x and y angles. That same rotation is then
                // copied to the icon of whichever toggle is on.
                Singleton<StampsController>.Instance.RotateRightStamp();

                // Rotate mini stamp for runtime
                Singleton<StampsController>.Instance.StampSprite.transform.rotation =
                    Quaternion.Euler(Singleton<StampsController>.Instance.StampSprite.transform.rotation.eulerAngles.x,
                                    Singleton<StampsController>.Instance.StampSprite.transform.rotation.eulerAngles.y,
                                    -Singleton<StampsController>.Instance.CurrentStamp.Rotation);

                // The icon is the last tk2dSprite under each state object, as in SetBottomBar.
                // Both the on and off icons are turned so the button matches whichever state it
                // shows.
                if (this.Stamp1ToggleButton.IsOn)
                {
                    var childspritesOn = this.Stamp1ToggleButton.onStateGO.GetComponentsInChildren<tk2dSprite>();
                    childspritesOn[childspritesOn.Length - 1].transform.rotation = Singleton<StampsController>.Instance.StampSprite.transform.rotation;
                    var childspritesOff = this.Stamp1ToggleButton.offStateGO.GetComponentsInChildren<tk2dSprite>();
                    childspritesOff[childspritesOff.Length - 1].transform.rotation = Singleton<StampsController>.Instance.StampSprite.transform.rotation;
                }

                if (this.Stamp2ToggleButton.IsOn)
                {
                    var childspritesOn = this.Stamp2ToggleButton.onStateGO.GetComponentsInChildren<tk2dSprite>();
                    childspritesOn[childspritesOn.Length - 1].transform.rotation = Singleton<StampsController>.Instance.StampSprite.transform.rotation;
                    var childspritesOff = this.Stamp2ToggleButton.offStateGO.GetComponentsInChildren<tk2dSprite>();
                    childspritesOff[childspritesOff.Length - 1].transform.rotation = Singleton<StampsController>.Instance.StampSprite.transform.rotation;
                }

                if (this.Stamp3ToggleButton.IsOn)
                {
                    var childspritesOn = this.Stamp3ToggleButton.onStateGO.GetComponentsInChildren<tk2dSprite>();
                    childspritesOn[childspritesOn.Length - 1].transform.rotation = Singleton<StampsController>.Instance.StampSprite.transform.rotation;
                    var childspritesOff = this.Stamp3ToggleButton.offStateGO.GetComponentsInChildren<tk2dSprite>();
                    childspritesOff[childspritesOff.Length - 1].transform.rotation = Singleton<StampsController>.Instance.StampSprite.transform.rotation;
                }

                if (this.Stamp4ToggleButton.IsOn)
                {
                    var childspritesOn = this.Stamp4ToggleButton.onStateGO.GetComponentsInChildren<tk2dSprite>();
                    childspritesOn[childspritesOn.Length - 1].transform.rotation = Singleton<StampsController>.Instance.StampSprite.transform.rotation;
                    var childspritesOff = this.Stamp4ToggleButton.offStateGO.GetComponentsInChildren<tk2dSprite>();
                    childspritesOff[childspritesOff.Length - 1].transform.rotation = Singleton<StampsController>.Instance.StampSprite.transform.rotation;
                }

                if (this.Stamp5ToggleButton.IsOn)
                {
                    var childspritesOn = this.Stamp5ToggleButton.onStateGO.GetComponentsInChildren<tk2dSprite>();
                    childspritesOn[childspritesOn.Length - 1].transform.rotation = Singleton<StampsController>.Instance.StampSprite.transform.rotation;
                    var childspritesOff = this.Stamp5ToggleButton.offStateGO.GetComponentsInChildren<tk2dSprite>();
                    childspritesOff[childspritesOff.Length - 1].transform.rotation = Singleton<StampsController>.Instance.StampSprite.transform.rotation;
                }

                // Re-snaps the drag item to the grid after the rotation, then raises
                // RotateButtonClicked.
                this.AlignStampToGrid();
                this.OnRotateButtonClicked();
            }
        }

        private void RotateRightButton_OnRelease() { }

        /// <summary>
        /// Each On... method raises its event only when it has subscribers, because invoking a null
        /// delegate would throw. The methods are protected virtual, so a subclass can intercept
        /// each notification.
        /// </summary>
        protected virtual void OnPauseButtonClicked()
        {
            if (this.PauseButtonClicked != null)
                this.PauseButtonClicked();
        }

        protected virtual void OnUndoButtonClicked()
        {
            if (this.UndoButtonClicked != null)
                this.UndoButtonClicked();
        }

        protected virtual void OnFinishButtonClicked()
        {
            if (this.FinishButtonClicked != null)
                this.FinishButtonClicked();
        }

        protected virtual void OnHelpButtonClicked()
        {
            if (this.HelpButtonClicked != null)
                this.HelpButtonClicked();
        }

        /// <summary>
        /// Forwards both the toggle that changed and the stamp it stands for, whether the toggle
        /// went on or off.
        /// </summary>
        protected virtual void OnStampToggleClicked(tk2dUIToggleButton item, Stamps stamp)
        {
            if (this.StampToggleClicked != null)
                this.StampToggleClicked(item, stamp);
        }

        protected virtual void OnRotateButtonClicked()
        {
            if (this.RotateButtonClicked != null)
                RotateButtonClicked();
        }
    }
}
