/*
 * Backs the story window: Awake publishes it as the static Instance, and clicks on its next and
 * close buttons become the NextButtonClicked and CloseButtonClicked events, which are ignored
 * while IsReadyToUse is false.
 */
namespace Assets.Scripts.Controllers.Interface
{
    using System;

    public class StoryWindowController : InterfaceWindowController
    {
        public static StoryWindowController Instance { get; private set; }

        public event Action NextButtonClicked;
        public event Action CloseButtonClicked;

        protected override void Awake()
        {
            Instance = this;

            base.Awake();
        }

        private void NextButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnNextButtonClicked();
        }

        private void CloseButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnCloseButtonClicked();
        }

        /// <summary>
        /// A subclass can override this to act on the click itself or to keep the event from being
        /// raised.
        /// </summary>
        protected virtual void OnNextButtonClicked()
        {
            if (this.NextButtonClicked != null)
                this.NextButtonClicked();
        }

        protected virtual void OnCloseButtonClicked()
        {
            if (this.CloseButtonClicked != null)
                this.CloseButtonClicked();
        }
    }
}
