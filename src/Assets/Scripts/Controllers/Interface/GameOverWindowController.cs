/*
 * Shows the level's progress as a whole percentage and turns three button clicks into
 * RestartButtonClicked, PlayButtonClicked and MainMenuButtonClicked. The label is written when the
 * window starts showing, so PercentageValue has to be set before ShowWindow is called, and later
 * changes stay unseen until the next show. Clicks count only while IsReadyToUse is true.
 */
namespace Assets.Scripts.Controllers.Interface
{
    using System;
    using UnityEngine;

    public class GameOverWindowController : InterfaceWindowController
    {
        public static GameOverWindowController Instance { get; private set; }

        /// <summary>
        /// The level's progress from 0 to 1, set before the window opens.
        /// </summary>
        public float PercentageValue;
        public tk2dTextMesh PercentageLabel;

        public event Action RestartButtonClicked;
        public event Action PlayButtonClicked;
        public event Action MainMenuButtonClicked;

        protected override void Awake()
        {
            Instance = this;

            base.Awake();
        }

        protected override void OnWindowShowing()
        {
            // Rounds to the nearest whole percent with no clamping, e.g. 0.456 gives "46%" and 1.2
            // gives "120%". This runs before the base raises WindowShowing, so listeners already
            // see the new text.
            this.PercentageLabel.text = Mathf.RoundToInt(this.PercentageValue * 100) + "%";

            base.OnWindowShowing();
        }

        private void RestartButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnRestartButtonClicked();
        }

        private void PlayButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnPlayButtonClicked();
        }

        private void MainMenuButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnMainMenuButtonClicked();
        }

        protected virtual void OnRestartButtonClicked()
        {
            if (this.RestartButtonClicked != null)
                this.RestartButtonClicked();
        }

        protected virtual void OnPlayButtonClicked()
        {
            if (this.PlayButtonClicked != null)
                this.PlayButtonClicked();
        }

        protected virtual void OnMainMenuButtonClicked()
        {
            if (this.MainMenuButtonClicked != null)
                this.MainMenuButtonClicked();
        }
    }
}
