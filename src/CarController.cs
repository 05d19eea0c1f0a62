using UnityEngine;

/// <summary>
/// The car's record of its drive: each frame, after the car has moved, it adds the car's pose to
/// CurrentRecordData (when RecordEnabled), and measures the speed (metres per second) and the
/// distance driven from the movement. The caller moves the car, or sets its Rigidbody velocity.
/// </summary>
public class CarController : MonoBehaviour, IVehicleControlInterface
{
    public bool RecordEnabled = true;
    public float SteerAngle;

    private Recording.RecordData mRecordData = new Recording.RecordData();
    private Vector3 mLastPosition;
    private float mSpeed;
    private float mDistanceMeters;

    public Recording.RecordData CurrentRecordData { get { return mRecordData; } }

    public float GetSpeed()
    {
        return mSpeed;
    }

    public float GetDistanceMeters()
    {
        return mDistanceMeters;
    }

    void Start()
    {
        mLastPosition = transform.position;
    }

    void LateUpdate()
    {
        float moved = (transform.position - mLastPosition).magnitude;
        mLastPosition = transform.position;
        mSpeed = Time.deltaTime > 0f ? moved / Time.deltaTime : 0f;
        mDistanceMeters += moved;
        if (RecordEnabled)
        {
            mRecordData.RecordList.Add(new Recording.RecordElement(transform.position, transform.rotation, SteerAngle, Time.time));
        }
    }
}
