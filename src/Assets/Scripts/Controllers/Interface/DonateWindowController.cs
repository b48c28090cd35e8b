namespace Assets.Scripts.Controllers.Interface
{
    using System;
    using Assets.Scripts.Controllers.Common;
    using UnityEngine.Purchasing;

    /// <summary>
    /// The donate windows' shared logic: Accept buys the chosen one of the Purchaser's five
    /// products, and a completed purchase saves IsDonated.
    /// </summary>
    public class DonateWindowController : InterfaceWindowController
    {
        /// <summary>
        /// Set by the scene; when unset the scene's Purchaser is found at Start.
        /// </summary>
        public Purchaser Purchaser;

        /// <summary>
        /// Index of the chosen product, 0 to 4.
        /// </summary>
        public int SelectedDonation;

        public event Action AcceptButtonClicked;
        public event Action BackButtonClicked;

        protected override void Start()
        {
            base.Start();

            if (!this.Purchaser)
                this.Purchaser = FindObjectOfType<Purchaser>();

            this.Purchaser.PurchaseCompleted += this.Purchaser_PurchaseCompleted;
        }

        private void OnDestroy()
        {
            if (this.Purchaser)
                this.Purchaser.PurchaseCompleted -= this.Purchaser_PurchaseCompleted;
        }

        /// <summary>
        /// The tap on one of the five donation buttons.
        /// </summary>
        public void SelectDonation(int index)
        {
            if (!this.IsReadyToUse) return;

            this.SelectedDonation = index;
        }

        private void AcceptButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.Purchaser.BuyConsumable(this.SelectedDonation);
            this.OnAcceptButtonClicked();
        }

        private void BackButton_OnClick()
        {
            if (!this.IsReadyToUse) return;

            this.OnBackButtonClicked();
        }

        private void Purchaser_PurchaseCompleted(PurchaseEventArgs args)
        {
            PlayerPrefsController.Instance.Save("IsDonated", true);
        }

        protected virtual void OnAcceptButtonClicked()
        {
            if (this.AcceptButtonClicked != null)
                this.AcceptButtonClicked();
        }

        protected virtual void OnBackButtonClicked()
        {
            if (this.BackButtonClicked != null)
                this.BackButtonClicked();
        }
    }
}
