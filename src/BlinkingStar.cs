/*
 * Makes a tk2d sprite twinkle by driving its alpha and z rotation from two looping
 * FloatValueAnimator components added to the same GameObject. Play starts or restarts both
 * animators, and the Stop methods halt either or both. The change callbacks read Sprite, which
 * Start fills in.
 */
using UnityEngine;

public class BlinkingStar : UnityEngine.MonoBehaviour
{
    [UnityEngine.HideInInspector]
    public tk2dSprite Sprite;

    private Assets.Scripts.Animators.FloatValueAnimator _pulseFloatValueAnimator;
    private Assets.Scripts.Animators.FloatValueAnimator _rotateFloatValueAnimator;

    void Start()
    {
        Sprite = GetComponent<tk2dSprite>();
    }

    public void Play()
    {
        // Stops any running animators first; the two animators are added on the first call and
        // restarted on later ones.
        Stop();

        // Unity's overloaded bool test treats a destroyed component as missing, so a destroyed
        // animator is added again.
        if (!_pulseFloatValueAnimator)
        {
            _pulseFloatValueAnimator = gameObject.AddComponent<Assets.Scripts.Animators.FloatValueAnimator>();
            _pulseFloatValueAnimator.FloatValueChanged += delegate(float f)
                                                           {
                                                           	// Color is a struct, so the copy is edited and
                                                           	// written back; only alpha changes.
                                                           	Color color = Sprite.color;
                                                           	color.a = f;
                                                           	Sprite.color = color;
                                                           };
        }
        // Each call draws new random values, so the alpha ping-pongs between a floor of 0.2 to 0.5
        // and full opacity, and each star gets its own range and timing.
        _pulseFloatValueAnimator.AnimateValue(UnityEngine.Random.Range(0.2f, 0.5f), 1.0f,
                                              UnityEngine.Random.Range(0.5f, 1.0f), GoEaseType.SineInOut, -1,
                                              GoLoopType.PingPong);

        if (!_rotateFloatValueAnimator)
        {
            _rotateFloatValueAnimator = gameObject.AddComponent<Assets.Scripts.Animators.FloatValueAnimator>();
            _rotateFloatValueAnimator.FloatValueChanged += delegate(float f)
                                                           {
                                                           	// Only z is replaced and x and y are kept, so the
                                                           	// sprite swings between about -180..-130 and
                                                           	// 130..180 degrees.
                                                           	Sprite.gameObject.transform.localEulerAngles = new Vector3(Sprite.gameObject.transform.localEulerAngles.x, Sprite.gameObject.transform.localEulerAngles.y, f);
                                                           };
        }
        _rotateFloatValueAnimator.AnimateValue(UnityEngine.Random.Range(-180.0f, -130.0f),
                                               UnityEngine.Random.Range(130.0f, 180.0f),
                                               UnityEngine.Random.Range(2.0f, 4.0f), GoEaseType.SineInOut, -1,
                                               GoLoopType.PingPong);
    }

    public void Stop()
    {
        StopPulse();
        StopRotate();
    }

    public void StopPulse()
    {
        // Does nothing before Play or while the animator is idle.
        if (_pulseFloatValueAnimator && _pulseFloatValueAnimator.IsPlaying)
        {
            _pulseFloatValueAnimator.Stop();
        }
    }

    public void StopRotate()
    {
        if (_rotateFloatValueAnimator && _rotateFloatValueAnimator.IsPlaying)
        {
            _rotateFloatValueAnimator.Stop();
        }
    }
}
