/*
 * SetRecordData must come before SeekIndex or any playing frame, because both read mRecordData's
 * RecordList. SeekIndex moves the object to one pose and sets the playback clock to that pose's
 * recorded time. StartPlay then lets Update advance the clock each frame. The only state that
 * carries between frames is mIndex and mPlayTime, which Update moves forward.
 */
using System;
using UnityEngine;

/// <summary>
/// Plays a recorded drive back: from the sought index, the object moves along the recorded poses
/// by their times, at the play speed; at the last pose it stops and calls StartPlay's callback,
/// then OnFinishedEvent.
/// </summary>
public class GhostVehicleController : MonoBehaviour
{
    public event Action OnFinishedEvent;

    private Recording.RecordData mRecordData;
    private float mPlaySpeed = 1f;
    private int mIndex;
    private float mPlayTime;
    private bool mPlaying;
    private Action mOnFinished;

    public void SetVehicleEnable(bool enable)
    {
        gameObject.SetActive(enable);
    }

    public void SetRecordData(Recording.RecordData recordData)
    {
        mRecordData = recordData;
    }

    public void SetPlaySpeed(float speed)
    {
        mPlaySpeed = speed;
    }

    public void SeekIndex(int index)
    {
        mIndex = index;
        // The clock restarts at the pose's own recorded time, so Update measures in the
        // recording's timebase and not from zero.
        mPlayTime = mRecordData.RecordList[index].mTime;
        SetPose(mRecordData.RecordList[index].mPosition, mRecordData.RecordList[index].mRotation);
    }

    public void StartPlay(bool play, Action onFinished)
    {
        mPlaying = play;
        mOnFinished = onFinished;
    }

    public void StopPlay()
    {
        mPlaying = false;
    }

    void Update()
    {
        if (!mPlaying)
        {
            return;
        }
        mPlayTime += Time.deltaTime * mPlaySpeed;
        var list = mRecordData.RecordList;
        // Skips every pose whose time has passed, so a long frame or a high speed can jump several
        // poses; with poses at 0, 0.1, 0.2 and 0.3 and mPlayTime 0.25, mIndex ends at 2.
        while (mIndex + 1 < list.Count && list[mIndex + 1].mTime <= mPlayTime)
        {
            mIndex++;
        }
        // Playing is turned off before either callback runs, so a callback that calls
        // StartPlay(true, ...) again keeps playing.
        if (mIndex + 1 >= list.Count)
        {
            SetPose(list[mIndex].mPosition, list[mIndex].mRotation);
            mPlaying = false;
            if (mOnFinished != null)
            {
                mOnFinished();
            }
            if (OnFinishedEvent != null)
            {
                OnFinishedEvent();
            }
            return;
        }
        Recording.RecordElement from = list[mIndex];
        Recording.RecordElement to = list[mIndex + 1];
        // Fraction of the way to the next pose; in the example above, (0.25 - 0.2) / (0.3 - 0.2)
        // gives 0.5.
        float t = (mPlayTime - from.mTime) / (to.mTime - from.mTime);
        // Only position is interpolated; rotation holds the earlier pose's value until the index
        // advances.
        SetPose(Vector3.Lerp(from.mPosition, to.mPosition, t), from.mRotation);
    }

    private void SetPose(Vector3 position, Quaternion rotation)
    {
        transform.position = position;
        transform.rotation = rotation;
    }
}
