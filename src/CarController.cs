using UnityEngine;

public class CarController : MonoBehaviour, IVehicleControlInterface
{
    public Recording.RecordData CurrentRecordData { get { return null; } }

    public float GetSpeed()
    {
        return 0f;
    }

    public float GetDistanceMeters()
    {
        return 0f;
    }
}
