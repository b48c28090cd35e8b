// Stand-in for the 2D Toolkit toggle button: IsOn shows the on or off state object and sends nothing.
using UnityEngine;

public class tk2dUIToggleButton : tk2dUIBaseItemControl
{
    public GameObject onStateGO;
    public GameObject offStateGO;

    private bool _isOn;

    public bool IsOn
    {
        get { return _isOn; }
        set
        {
            _isOn = value;
            if (onStateGO != null)
                onStateGO.SetActive(_isOn);
            if (offStateGO != null)
                offStateGO.SetActive(!_isOn);
        }
    }
}
