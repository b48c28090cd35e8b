/*
 * Raises BackButtonClicked for a back click, but only while IsReadyToUse is true, which is after
 * the show slide has ended and before a hide begins.
 */
namespace Assets.Scripts.Controllers.Interface
{
    using System;

    public class CreditsWindowController : InterfaceWindowController
    {
        public static CreditsWindowController Instance { get; private set; }

        public event Action BackButtonClicked;

        protected override void Awake()
        {
            Instance = this;

            base.Awake();
        }

        private void BackButton_OnClick()
        {
            // Clicks during either slide are dropped, not queued.
            if (!this.IsReadyToUse) return;

            this.OnBackButtonClicked();
        }

        protected virtual void OnBackButtonClicked()
        {
            if (this.BackButtonClicked != null)
                this.BackButtonClicked();
        }
    }
}
