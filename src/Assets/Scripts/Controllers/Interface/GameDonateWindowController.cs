/*
 * Adds to the shared donate logic only a static Instance, pointing at the object that last ran
 * Awake.
 */
namespace Assets.Scripts.Controllers.Interface
{
    public class GameDonateWindowController : DonateWindowController
    {
        public static GameDonateWindowController Instance { get; private set; }

        protected override void Awake()
        {
            Instance = this;

            base.Awake();
        }
    }
}
