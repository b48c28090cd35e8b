/*
 * Turns the window's donate and back clicks into DonateButtonClicked and BackButtonClicked, and
 * buys nothing itself. Each click is ignored unless IsReadyToUse is true, so taps while the window
 * slides in or out raise no event.
 */
namespace Assets.Scripts.Controllers.Interface
{
    using System;

    public class HelpUsDonateWindowController : InterfaceWindowController
    {
        public static HelpUsDonateWindowController Instance { get; private set; }

        public event Action DonateButtonClicked;
        public event Action BackButtonClicked;

        protected override void Awake()
        {
            Instance = this;

            base.Awake();
        }

        private void DonateButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnDonateButtonClicked();
        }

        private void BackButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnBackButtonClicked();
        }

        /// <summary>
        /// Only raises the event; with no subscriber the click has no effect.
        /// </summary>
        protected virtual void OnDonateButtonClicked()
        {
            if (this.DonateButtonClicked != null)
                this.DonateButtonClicked();
        }

        protected virtual void OnBackButtonClicked()
        {
            if (this.BackButtonClicked != null)
                this.BackButtonClicked();
        }
    }
}
