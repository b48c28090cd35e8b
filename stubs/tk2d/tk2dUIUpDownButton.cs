// Stand-in for the 2D Toolkit up/down button: taps are sent by the host as messages.
public class tk2dUIUpDownButton : tk2dUIBaseItemControl
{
}
