// Stand-in for the 2D Toolkit sprite: keeps its color, scale, sprite name, flip, sorting order and box collider.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
    private Color _color = new Color(1f, 1f, 1f, 1f);
    private Vector3 _scale = new Vector3(1f, 1f, 1f);
    private BoxCollider _boxCollider;

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public bool FlipX { get; set; }

    public int SortingOrder { get; set; }

    /// <summary>The name last given to SetSprite (null until then).</summary>
    public string CurrentSpriteName { get; private set; }

    /// <summary>The BoxCollider on the same object; one is added on first access if missing.</summary>
    public BoxCollider boxCollider
    {
        get
        {
            if (_boxCollider == null)
            {
                _boxCollider = GetComponent<BoxCollider>();
                if (_boxCollider == null)
                    _boxCollider = gameObject.AddComponent<BoxCollider>();
            }
            return _boxCollider;
        }
    }

    public void SetSprite(string name)
    {
        CurrentSpriteName = name;
    }
}
