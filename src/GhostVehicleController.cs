using System;
using UnityEngine;

public class GhostVehicleController : MonoBehaviour
{
    public event Action OnFinishedEvent;

    public void SetVehicleEnable(bool enable)
    {
    }

    public void SetRecordData(Recording.RecordData recordData)
    {
    }

    public void SetPlaySpeed(float speed)
    {
    }

    public void SeekIndex(int index)
    {
    }

    public void StartPlay(bool play, Action onFinished)
    {
    }

    public void StopPlay()
    {
    }
}
