/*
 * Turns five main menu button clicks into matching events (play, settings, donate, rate us, level
 * select) and does no navigation itself. Each private handler checks IsReadyToUse first, so a
 * click counts only after the show slide has ended and before a hide begins. The protected virtual
 * On... methods raise the event and let a subclass change or extend that step.
 */
namespace Assets.Scripts.Controllers.Interface
{
    using System;

    public class MainMenuWindowController : InterfaceWindowController
    {
        /// <summary>
        /// Set in Awake to this object, so with several menus it holds whichever woke last.
        /// </summary>
        public static MainMenuWindowController Instance { get; private set; }

        public event Action PlayButtonClicked;
        public event Action SettingsButtonClicked;
        public event Action DonateButtonClicked;
        public event Action RateUsButtonClicked;
        public event Action LevelSelectButtonClicked;

        protected override void Awake()
        {
            Instance = this;

            base.Awake();
        }

        private void PlayButton_OnClick()
        {
            // Taps while the menu slides in or out are dropped, not queued.
            if (!this.IsReadyToUse) return;

            this.OnPlayButtonClicked();
        }

        private void SettingsButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnSettingsButtonClicked();
        }

        private void DonateButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnDonateButtonClicked();
        }

        private void RateUsButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnRateUsButtonClicked();
        }

        private void LevelSelectButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnLevelSelectButtonClicked();
        }

        /// <summary>
        /// With no subscriber the click is silently lost.
        /// </summary>
        protected virtual void OnPlayButtonClicked()
        {
            if (this.PlayButtonClicked != null)
                this.PlayButtonClicked();
        }

        protected virtual void OnSettingsButtonClicked()
        {
            if (this.SettingsButtonClicked != null)
                this.SettingsButtonClicked();
        }

        /// <summary>
        /// Only raises the event, and anything done about donating is left to subscribers.
        /// </summary>
        protected virtual void OnDonateButtonClicked()
        {
            if (this.DonateButtonClicked != null)
                this.DonateButtonClicked();
        }

        protected virtual void OnRateUsButtonClicked()
        {
            if (this.RateUsButtonClicked != null)
                this.RateUsButtonClicked();
        }

        protected virtual void OnLevelSelectButtonClicked()
        {
            if (this.LevelSelectButtonClicked != null)
                this.LevelSelectButtonClicked();
        }
    }
}
