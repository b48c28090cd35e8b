/*
 * Turns the window's two button clicks into ShareButtonClicked and NextButtonClicked, and runs the
 * BlinkingStar components under it only while the window is fully shown. Clicks are dropped until
 * the show slide has ended, and again from the start of a hide.
 */
namespace Assets.Scripts.Controllers.Interface
{
    using System;

    public class CongratsWindowController : InterfaceWindowController
    {
        /// <summary>
        /// Set in Awake, so with more than one such window it holds whichever woke last.
        /// </summary>
        public static CongratsWindowController Instance { get; private set; }

        public event Action ShareButtonClicked;
        public event Action NextButtonClicked;

        protected override void Awake()
        {
            Instance = this;

            base.Awake();
        }

        public override void StartAllContentAnimations()
        {
            // The base class calls this when the show slide completes, and each BlinkingStar found
            // in the children is started then.
            foreach (var star in this.GetComponentsInChildren<BlinkingStar>())
                star.Play();
        }

        public override void StopAllContentAnimations()
        {
            foreach (var star in this.GetComponentsInChildren<BlinkingStar>())
                star.Stop();
        }

        private void ShareButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnShareButtonClicked();
        }

        private void NextButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnNextButtonClicked();
        }

        protected virtual void OnShareButtonClicked()
        {
            if (this.ShareButtonClicked != null)
                this.ShareButtonClicked();
        }

        protected virtual void OnNextButtonClicked()
        {
            if (this.NextButtonClicked != null)
                this.NextButtonClicked();
        }
    }
}
