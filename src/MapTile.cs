using Assets.Scripts.Animators;
using UnityEngine;

/// <summary>
/// One board tile: its phase, stamp layer, height and lock, and the sprites that show the phase.
/// </summary>
public class MapTile : MonoBehaviour
{
    public Phases Phase;
    public int Layer;
    public int Height;
    public bool IsLock;
    public Tree Tree;
    public tk2dSpriteCollectionData TileAtlas;
    public Vector2 Scale;

    private FloatValueAnimator _fadeFloatValueAnimator;

    /// <summary>
    /// The tile's own sprite, made on first use, since MapGenerator adds a bare MapTile.
    /// </summary>
    public tk2dSprite TileSprite
    {
        get { return this.GetOrAddComponent<tk2dSprite>(); }
    }

    /// <summary>
    /// Sets the phase, wrapping round the eight phases, and shows it on the tile and its tree,
    /// faded in over time when animated.
    /// </summary>
    public void ChangePhase(Phases phase, bool animate, float time)
    {
        Phase = (Phases)(((int)phase % 8 + 8) % 8);
        TileSprite.SetSprite("tile" + ((int)Phase + 1));
        if (Tree)
        {
            Tree.TreeSprite.SetSprite("tree" + ((int)Phase + 1));
        }

        if (!_fadeFloatValueAnimator)
        {
            _fadeFloatValueAnimator = gameObject.AddComponent<FloatValueAnimator>();
            _fadeFloatValueAnimator.FloatValueChanged += SetAlpha;
        }

        if (animate)
        {
            _fadeFloatValueAnimator.AnimateValue(0f, 1f, time, GoEaseType.SineInOut);
        }
        else
        {
            _fadeFloatValueAnimator.Stop();
            SetAlpha(1f);
        }
    }

    private void SetAlpha(float alpha)
    {
        var color = TileSprite.color;
        color.a = alpha;
        TileSprite.color = color;
        if (Tree)
        {
            color = Tree.TreeSprite.color;
            color.a = alpha;
            Tree.TreeSprite.color = color;
        }
    }
}
