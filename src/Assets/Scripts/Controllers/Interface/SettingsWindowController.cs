/*
 * Backs the settings window: Awake publishes it as the static Instance, Start sets the music and
 * sound toggles from the saved mute flags and applies them as category volumes, and each later
 * toggle is saved and applied through SetMuted. The credits and back buttons only raise events for
 * other code to handle. Clicks and toggles are ignored while IsReadyToUse is false.
 */
namespace Assets.Scripts.Controllers.Interface
{
    using System;
    using Assets.Scripts.Controllers.Common;

    public class SettingsWindowController : InterfaceWindowController
    {
        public static SettingsWindowController Instance { get; private set; }

        public tk2dUIToggleButton MusicToggleButton, SoundToggleButton;

        public event Action CreditsButtonClicked;
        public event Action BackButtonClicked;

        protected override void Awake()
        {
            Instance = this;

            base.Awake();
        }

        protected override void Start()
        {
            base.Start();

            // A toggle is on while its sound plays.
            this.MusicToggleButton.IsOn = !PlayerPrefsController.Instance.GetBool("IsMusicMuted", false);
            this.SoundToggleButton.IsOn = !PlayerPrefsController.Instance.GetBool("IsSoundMuted", false);
            // Volume is all or nothing, 1 when the toggle is on and 0 when it is off; an unset key
            // reads as false, so a first run starts with both toggles on and both categories at
            // full volume.
            AudioController.SetCategoryVolume("Music", this.MusicToggleButton.IsOn ? 1f : 0f);
            AudioController.SetCategoryVolume("SFX", this.SoundToggleButton.IsOn ? 1f : 0f);
        }

        private void CreditsButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnCreditsButtonClicked();
        }

        private void BackButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnBackButtonClicked();
        }

        private void MusicToggle_OnToggle(tk2dUIToggleButton item)
        {
            this.SetMuted(item, "IsMusicMuted", "Music");
        }

        private void SoundToggle_OnToggle(tk2dUIToggleButton item)
        {
            this.SetMuted(item, "IsSoundMuted", "SFX");
        }

        private void SetMuted(tk2dUIToggleButton item, string key, string category)
        {
            // A toggle arriving while the window is not ready is undone, and nothing else happens.
            if (!this.IsReadyToUse)
            {
                item.IsOn = !item.IsOn;
                return;
            }

            // The saved flag is the opposite of the toggle, so switching music off stores
            // IsMusicMuted as true.
            PlayerPrefsController.Instance.Save(key, !item.IsOn);
            AudioController.SetCategoryVolume(category, item.IsOn ? 1f : 0f);
        }

        protected virtual void OnCreditsButtonClicked()
        {
            if (this.CreditsButtonClicked != null)
                this.CreditsButtonClicked();
        }

        protected virtual void OnBackButtonClicked()
        {
            if (this.BackButtonClicked != null)
                this.BackButtonClicked();
        }
    }
}
