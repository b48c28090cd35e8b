/*
 * Gives the shared donate logic a static Instance, set in Awake to this object, so the last one
 * awakened wins.
 */
namespace Assets.Scripts.Controllers.Interface
{
    public class MenuDonateWindowController : DonateWindowController
    {
        public static MenuDonateWindowController Instance { get; private set; }

        protected override void Awake()
        {
            Instance = this;

            base.Awake();
        }
    }
}
