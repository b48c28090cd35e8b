/*
 * Turns resume, restart and main menu clicks into ResumeButtonClicked, RestartButtonClicked and
 * MainMenuButtonClicked, leaving the actual resume or restart to subscribers. A click is ignored
 * unless IsReadyToUse is true, which the base sets only after the show slide finishes and clears
 * when hiding starts.
 */
namespace Assets.Scripts.Controllers.Interface
{
    using System;

    public class PauseWindowController : InterfaceWindowController
    {
        public static PauseWindowController Instance { get; private set; }

        public event Action ResumeButtonClicked;
        public event Action RestartButtonClicked;
        public event Action MainMenuButtonClicked;

        protected override void Awake()
        {
            Instance = this;

            base.Awake();
        }

        private void ResumeButton_OnClick()
        {
            // A resume tap during the slide-in raises nothing and has to be repeated.
            if (!this.IsReadyToUse) return;

            this.OnResumeButtonClicked();
        }

        private void RestartButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnRestartButtonClicked();
        }

        private void MainMenuButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnMainMenuButtonClicked();
        }

        protected virtual void OnResumeButtonClicked()
        {
            // Only raises the event; no subscriber means no effect.
            if (this.ResumeButtonClicked != null)
                this.ResumeButtonClicked();
        }

        protected virtual void OnRestartButtonClicked()
        {
            if (this.RestartButtonClicked != null)
                this.RestartButtonClicked();
        }

        protected virtual void OnMainMenuButtonClicked()
        {
            if (this.MainMenuButtonClicked != null)
                this.MainMenuButtonClicked();
        }
    }
}
