/*
 * Flies a bird sprite forward along its local up axis while it turns at a random rate that is
 * re-drawn every five seconds. Restart reactivates a pooled bird with a new flight level, size,
 * depth, heading and animation frame.
 */
using UnityEngine;

public class Bird : MonoBehaviour
{
    [Range(0.25f, 1f)] public float FlightLevel = 0.75f;
    public float Speed;
    public tk2dSprite Sprite;
    public tk2dSpriteAnimator Animator;
    private Vector3 _initScale;
    public float MaximumCurveRadius;
    public float _radius;
    private float _time;

    private void Awake()
    {
        _initScale = Sprite.scale;
        _radius = Random.Range(-MaximumCurveRadius, MaximumCurveRadius);
    }

    private void Update()
    {
        // Speed is scaled by FlightLevel along the rotated y axis, e.g. Speed 4 at level 0.5 gives
        // 2 units per second.
        transform.Translate(new Vector3(0, FlightLevel*Speed, 0) * Time.deltaTime);
        transform.localEulerAngles += new Vector3(0, 0, _radius * Time.deltaTime);

        // _time starts at 0, so the first Update already replaces the rate drawn in Awake.
        if (_time <= 0)
        {
            _time = 5f;
            _radius = Random.Range(-MaximumCurveRadius, MaximumCurveRadius);
        }

        _time -= Time.deltaTime;
    }

    public void Restart(float flightLevel, Vector3 startPosition)
    {
        gameObject.SetActive(true);
        FlightLevel = flightLevel;
        Sprite.scale = new Vector3(_initScale.x * FlightLevel, _initScale.y * FlightLevel, 1);
        transform.localPosition = new Vector3(startPosition.x, startPosition.y, -FlightLevel);
        transform.localEulerAngles = new Vector3(0, 0, Random.Range(0, 360));
        Animator.PlayFromFrame(Random.Range(0, 8));
    }
}
