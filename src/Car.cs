/*
 * Follows the car in Other along y, changing speed toward Other's speed with a = Δv² / (2·(gap −
 * MinDist)), and takes Other's speed outright once the gap falls to MinDist plus Other.Length.
 */
using UnityEngine;

public class Car : MonoBehaviour
{
    public Car Other;
    private float _distance;
    private float _speedDiff;

    public float Speed;
    private float _acceleration;
    public float CurrentSpeed;

    public float Length = 1f;
    public float MinDist = 1f;

    // Use this for initialization
    private void Start()
    {
        CurrentSpeed = Speed;
    }

    // Update is called once per frame
    private void Update()
    {
        if (Other)
        {
            var distance = Mathf.Abs(transform.localPosition.y - Other.transform.localPosition.y);
            // The gap is compared with the previous frame's gap: a shrinking gap gives -1, which
            // slows the car, and a growing gap gives +1.
            var direction = distance < _distance ? -1 : 1;
            _distance = distance;

            _speedDiff = Mathf.Abs(CurrentSpeed - Other.CurrentSpeed);

            if (_distance <= MinDist + Other.Length)
            {
                CurrentSpeed = Other.CurrentSpeed;
                _acceleration = 0;
                // With _distance at 0, the next frame sees the gap as growing.
                _distance = 0;
            }
            else
            {
                // E.g. speeds 5 and 3, gap 5, MinDist 1: 2² / (2·4) = 0.5 per second².
                _acceleration = (_speedDiff*_speedDiff)/(2*(_distance - MinDist));
            }

            _acceleration *= direction;
        }

        CurrentSpeed += _acceleration*Time.deltaTime;

        transform.localPosition += new Vector3(0, CurrentSpeed * Time.deltaTime, 0);
    }

    public void SetOther(Car car)
    {
        // Detaching clears the stored state, so the car keeps a constant speed with no leftover
        // acceleration.
        if (!car)
        {
            _distance = 0;
            _speedDiff = 0;
            _acceleration = 0;
        }

        Other = car;
    }

    public void Reset()
    {
        CurrentSpeed = Speed;
        SetOther(null);
    }
}
