/*
 * Turns the window's rate and back clicks into RateButtonClicked and BackButtonClicked, leaving
 * what rating means to the subscribers. A click is dropped unless IsReadyToUse is true, which
 * holds only between the end of the show slide and the start of a hide.
 */
namespace Assets.Scripts.Controllers.Interface
{
    using System;

    public class HelpUsRateWindowController : InterfaceWindowController
    {
        public static HelpUsRateWindowController Instance { get; private set; }

        public event Action RateButtonClicked;
        public event Action BackButtonClicked;

        protected override void Awake()
        {
            Instance = this;

            base.Awake();
        }

        private void RateButton_OnClick()
        {
            // Taps during a slide raise nothing.
            if (!this.IsReadyToUse) return;

            this.OnRateButtonClicked();
        }

        private void BackButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnBackButtonClicked();
        }

        protected virtual void OnRateButtonClicked()
        {
            if (this.RateButtonClicked != null)
                this.RateButtonClicked();
        }

        protected virtual void OnBackButtonClicked()
        {
            if (this.BackButtonClicked != null)
                this.BackButtonClicked();
        }
    }
}
