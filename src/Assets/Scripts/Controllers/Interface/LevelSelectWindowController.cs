/*
 * Turns back and story clicks into BackButtonClicked and StoryButtonClicked, and a chosen level
 * into SelectLevelClicked carrying that level's number. Each path is dropped unless IsReadyToUse
 * is true, so nothing is raised while the window slides.
 */
namespace Assets.Scripts.Controllers.Interface
{
    using System;

    public class LevelSelectWindowController : InterfaceWindowController
    {
        public static LevelSelectWindowController Instance { get; private set; }

        public event Action BackButtonClicked;
        public event Action StoryButtonClicked;
        public event Action<int> SelectLevelClicked;

        protected override void Awake()
        {
            Instance = this;

            base.Awake();
        }

        private void BackButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnBackButtonClicked();
        }

        private void StoryButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnStoryButtonClicked();
        }

        /// <summary>
        /// The tap on a level's button, with the number of that level.
        /// </summary>
        public void SelectLevel(int level)
        {
            // The number is passed on unchecked, so any range rule is up to the subscribers, and a
            // tap during a slide is lost rather than delayed.
            if (!this.IsReadyToUse) return;

            this.OnSelectLevelClicked(level);
        }

        protected virtual void OnBackButtonClicked()
        {
            if (this.BackButtonClicked != null)
                this.BackButtonClicked();
        }

        protected virtual void OnStoryButtonClicked()
        {
            if (this.StoryButtonClicked != null)
                this.StoryButtonClicked();
        }

        /// <summary>
        /// Subscribers get the same int that SelectLevel received.
        /// </summary>
        protected virtual void OnSelectLevelClicked(int level)
        {
            if (this.SelectLevelClicked != null)
                this.SelectLevelClicked(level);
        }
    }
}
