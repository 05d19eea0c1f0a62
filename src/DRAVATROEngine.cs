/*
 * Plays back recorded vehicle runs with ghost cars and a camera that follows them from a fixed set
 * of points. It also tracks one vehicle's progress along a closed loop of road points, raising
 * checkpoint, virage and wrong-way events, and it tests and stores achievement thresholds. For a
 * replay, Init must succeed before StartPlaying; LateUpdate then moves the camera each frame.
 * RoadCheckPointManager needs SetTarget and SetVirageInfo (and SetBackwardDirection if reversed)
 * before Run, which starts a repeating Tick. Sound levels, player settings and saved achievement
 * progress are shared through the DRAVATROSingleManager and DRAVATROSingletone instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class ReplayManager : DRAVATROSingleManager<ReplayManager>
{
    /// <summary>
    /// mMinFov and mMaxFov bound the field of view that UpdateCamera derives from mFovCoeff divided
    /// by the camera-to-car distance; for example 600 / 40 gives 15 degrees.
    /// </summary>
    private float mMinFov = 6.5f;
    private float mMaxFov = 90f;
    private float mFovCoeff = 600f;
    private float mCameraTargetHeightOffset = 2.7f;
    /// <summary>
    /// Frame modulus for choosing a new look-at distortion; UpdateCamera replaces it with a random
    /// integer from 25 to 99 each time it fires.
    /// </summary>
    private int mDistortFrameCount = 30;
    /// <summary>
    /// Indexed by mCameraIndex; Init reverses this array in place when mIsReverseDirection is set.
    /// </summary>
    public Transform[] CameraPoints;
    private Camera mCamera;
    /// <summary>
    /// The two original lists are index-aligned, because Init only proceeds when every vehicle has
    /// a CarController.
    /// </summary>
    private List<GameObject> mOriginalVehiclesList;
    private List<CarController> mOriginalVehicleControllersList;
    /// <summary>
    /// Replay lists hold only the cars that had recorded data, so a replay index need not match the
    /// original index; element 0 is the car the camera tracks.
    /// </summary>
    private List<GameObject> mReplayVehiclesList;
    private List<GhostVehicleController> mReplayVehicleControllersList;
    private bool mInitiated;
    private int mCameraIndex;
    private bool mDontChangeLookAt;
    private bool mUpdateCamera;
    private bool mIsReverseDirection;
    private CarController mReplayVehicleCarController;
    /// <summary>
    /// Random offset added to the look-at target; CurrentDistortion eases toward TargetDistortion
    /// using mSmoothDampDistortionVelocity.
    /// </summary>
    private Vector3 TargetDistortion;
    private Vector3 CurrentDistortion;
    private Vector3 mSmoothDampDistortionVelocity;
    /// <summary>
    /// Tracked car's position at the previous UpdateCamera call; its change scales the distortion.
    /// </summary>
    private Vector3 mLastTargetPosition;
    /// <summary>
    /// mTimer and mRandom pace the car-pass sounds in UpdateCamera.
    /// </summary>
    private float mTimer;
    private int mRandom;

    /// <summary>
    /// Collects a CarController from each original vehicle and builds the replay cars only if every
    /// vehicle has one. Otherwise it returns false, and the camera and camera index are left as
    /// they were. The result is true only when at least one replay car was created.
    /// </summary>
    public bool Init(List<GameObject> originalVehiclesList, Camera camera)
    {
        this.mInitiated = false;
        this.mOriginalVehiclesList = originalVehiclesList;
        this.mOriginalVehicleControllersList = new List<CarController>();
        int index = 0;
        while (index < this.mOriginalVehiclesList.Count)
        {
            CarController controller = this.mOriginalVehiclesList[index].GetComponent<CarController>();
            if (controller != null)
            {
                this.mOriginalVehicleControllersList.Add(controller);
            }
            index++;
        }
        // Guarantees that index i in mOriginalVehicleControllersList belongs to vehicle i, which
        // CreateVehicles relies on.
        if (this.mOriginalVehiclesList.Count == this.mOriginalVehicleControllersList.Count)
        {
            this.mInitiated = this.CreateVehicles();
            if (this.mIsReverseDirection)
            {
                // Reverses the point order; with points A, B, C, D, the array becomes D, C, B, A.
                // The copy on the next line is fully overwritten by the loop.
                Transform[] items = new Transform[this.CameraPoints.Length];
                this.CameraPoints.CopyTo(items, 0);
                int index2 = 0;
                while (index2 < items.Length)
                {
                    items[index2] = this.CameraPoints[(this.CameraPoints.Length - index2) - 1];
                    index2++;
                }
                items.CopyTo(this.CameraPoints, 0);
            }
            // Replay vehicle 0 is the one the camera follows, when CreateVehicles added a car.
            this.mReplayVehicleCarController = this.mInitiated ? this.mReplayVehiclesList[0].GetComponent<CarController>() : null;
            this.mCamera = camera;
            this.mCameraIndex = 0;
        }
        return this.mInitiated;
    }

    public void SetCamera(Camera camera)
    {
        this.mCamera = camera;
    }

    /// <summary>
    /// Restores each morphing object to its stored local pose and seeks every ghost to its first
    /// sample. It then hands the start of all ghosts to DelayedInvoke with startDelay. With loop
    /// set, replay car 0 finishing resets the camera, stops all ghosts and calls this method again.
    /// </summary>
    public void StartPlaying(float startDelay, Dictionary<GameObject, KeyValuePair<Vector3, Quaternion>> resetedMorphingObjects = null, bool loop = false)
    {
        if (this.mInitiated)
        {
            if (loop)
            {
                // Declared before assignment so the delegate can unsubscribe itself; each pass
                // then removes its own handler before the recursive call adds a fresh one, keeping
                // one subscription at a time.
                Action onFinished = null;
                onFinished = delegate {
                    this.SetCameraIndex(0, true);
                    this.mReplayVehicleControllersList[0].OnFinishedEvent -= onFinished;
                    foreach (GhostVehicleController controller in this.mReplayVehicleControllersList)
                    {
                        controller.StopPlay();
                    }
                    this.StartPlaying(startDelay, resetedMorphingObjects, loop);
                };
                this.mReplayVehicleControllersList[0].OnFinishedEvent += onFinished;
            }
            // Turns on the per-frame camera work in LateUpdate.
            this.mUpdateCamera = true;
            if (resetedMorphingObjects != null)
            {
                foreach (KeyValuePair<GameObject, KeyValuePair<Vector3, Quaternion>> pair in resetedMorphingObjects)
                {
                    pair.Key.transform.localPosition = pair.Value.Key;
                    pair.Key.transform.localRotation = pair.Value.Value;
                }
            }
            foreach (GhostVehicleController current in this.mReplayVehicleControllersList)
            {
                current.SeekIndex(0);
                // Runs once per ghost with the same value.
                DRAVATROSingleManager<SoundController>.Instance.SetMusicLevel(DRAVATROSingletone<PlayerData>.Instance.MusicLevel);
            }
            // The effect level set here is only a starting value; UpdateCamera rescales it every
            // frame by distance and speed.
            new DelayedInvoke(this, startDelay, delegate {
                DRAVATROSingleManager<SoundController>.Instance.SetSoundEffectLevel(DRAVATROSingletone<PlayerData>.Instance.SoundLevel);
                foreach (GhostVehicleController controller in this.mReplayVehicleControllersList)
                {
                    controller.StartPlay(true, null);
                }
            });
        }
    }

    /// <summary>
    /// Fades a white panel in and back out only when the index actually changes and fade is
    /// requested. Before a successful Init, the index is forced to 0. The index must be valid for
    /// CameraPoints, since UpdateCamera reads it directly.
    /// </summary>
    public void SetCameraIndex(int index, bool fade = false)
    {
        if (this.mInitiated)
        {
            if ((index != this.mCameraIndex) && fade)
            {
                DRAVATROSingleManager<UIManager>.Instance.FadeWhitePanel(0f, 1f, 0.1f, 0f, delegate {
                    DRAVATROSingleManager<UIManager>.Instance.FadeWhitePanel(1f, 0f, 0.1f, 0.1f, null);
                });
            }
            this.mCameraIndex = index;
        }
        else
        {
            this.mCameraIndex = 0;
        }
    }

    /// <summary>
    /// With dontChangeLookAt true, UpdateCamera copies each camera point's rotation instead of
    /// aiming at the car.
    /// </summary>
    public void SeteFovParams(float min, float max, float coeff, float heightOffset, bool dontChangeLookAt)
    {
        this.mMinFov = min;
        this.mMaxFov = max;
        this.mFovCoeff = coeff;
        this.mCameraTargetHeightOffset = heightOffset;
        this.mDontChangeLookAt = dontChangeLookAt;
    }

    /// <summary>
    /// Builds one replay car per original vehicle: the first is named ReplayVehicle and the rest
    /// ReplayOpponentVehicle. A car is kept only if it has a GhostVehicleController and its
    /// original has a non-empty recording. Kept cars start at the first recorded pose and play at
    /// 0.87 speed. Returns whether any car was kept.
    /// </summary>
    private bool CreateVehicles()
    {
        bool anyVehicleCreated = false;
        this.mReplayVehiclesList = new List<GameObject>();
        this.mReplayVehicleControllersList = new List<GhostVehicleController>();
        int index = 0;
        while (index < this.mOriginalVehiclesList.Count)
        {
            string carNodeName = "ReplayVehicle";
            if (index != 0)
            {
                carNodeName = "ReplayOpponentVehicle";
            }
            GameObject replayCar = DRAVATROSingleManager<CarUtils>.Instance.CreateReplayCar(this.mOriginalVehiclesList[index], carNodeName);
            GhostVehicleController ghostController = replayCar.GetComponent<GhostVehicleController>();
            if ((replayCar != null) && (ghostController != null))
            {
                // Recordings come from the original vehicle at the same index, which the count
                // check in Init makes valid.
                Recording.RecordData currentRecordData = this.mOriginalVehicleControllersList[index].CurrentRecordData;
                if ((currentRecordData != null) && (currentRecordData.RecordList.Count > 0))
                {
                    replayCar.transform.position = currentRecordData.RecordList[0].mPosition;
                    replayCar.transform.rotation = currentRecordData.RecordList[0].mRotation;
                    ghostController.SetVehicleEnable(true);
                    ghostController.SetRecordData(currentRecordData);
                    ghostController.SetPlaySpeed(0.87f);
                    this.mReplayVehiclesList.Add(replayCar);
                    this.mReplayVehicleControllersList.Add(ghostController);
                    anyVehicleCreated = true;
                }
            }
            index++;
        }
        return anyVehicleCreated;
    }

    /// <summary>
    /// Runs after the frame's Update calls, so the camera sees the ghosts' positions for this
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
        if (this.mUpdateCamera)
        {
            this.UpdateCamera();
        }
    }

    /// <summary>
    /// Places the camera at the current point and aims it at the tracked car plus a height offset
    /// and a drifting distortion. Field of view, clip planes and effect volume are then set from
    /// the distance.
    /// </summary>
    private void UpdateCamera()
    {
        this.mCamera.transform.position = this.CameraPoints[this.mCameraIndex].position;
        // mDistortFrameCount changes each time this fires, so the next trigger is the next frame
        // count divisible by the new value, not that many frames later.
        if (Time.frameCount%this.mDistortFrameCount == 0)
        {
            // Twice the squared distance the car moved since the last call, so a faster car gets a
            // larger wobble; a still car gets none.
            var amount = (this.mReplayVehiclesList[0].transform.position - this.mLastTargetPosition).sqrMagnitude*2;
            this.mDistortFrameCount = UnityEngine.Random.Range(25, 100);
            // The integer overload gives x and z whole numbers from -5 to 4; y is a float in the
            // range -0.4 to 0.4.
            this.TargetDistortion = new Vector3(UnityEngine.Random.Range(-5, 5), UnityEngine.Random.Range(-0.4f, 0.4f), UnityEngine.Random.Range(-5, 5));
            this.TargetDistortion = amount*this.TargetDistortion;
        }
        // The smoothing time is drawn anew every frame, so the easing speed varies.
        this.CurrentDistortion = Vector3.SmoothDamp(this.CurrentDistortion, this.TargetDistortion, ref this.mSmoothDampDistortionVelocity, UnityEngine.Random.Range(0.4f, 0.8f));
        if (!this.mDontChangeLookAt)
        {
            this.mCamera.transform.LookAt((this.mReplayVehiclesList[0].transform.position + new Vector3(0f, this.mCameraTargetHeightOffset, 0f)) + this.CurrentDistortion);
        }
        else
        {
            this.mCamera.transform.rotation = this.CameraPoints[this.mCameraIndex].rotation;
        }
        float magnitude = (this.mReplayVehiclesList[0].transform.position - this.mCamera.transform.position).magnitude;
        // Zoom grows with distance: 600 / 200 = 3 is clamped up to 6.5, and 600 / 5 = 120 is
        // clamped down to 90. A zero distance gives infinity, which clamps to mMaxFov.
        float fieldOfView = this.mFovCoeff / magnitude;
        fieldOfView = Mathf.Clamp(fieldOfView, this.mMinFov, this.mMaxFov);
        this.mCamera.fieldOfView = fieldOfView;
        // Keeps the near plane proportional to distance; at 40 units it is 2.5.
        this.mCamera.nearClipPlane = magnitude / 16f;
        this.mCamera.farClipPlane = 3000f;
        this.mLastTargetPosition = this.mReplayVehiclesList[0].transform.position;
        if (this.mReplayVehicleCarController != null)
        {
            if (this.mReplayVehicleCarController.GetSpeed() > 3f)
            {
                // Full effect volume within 50 units, falling off beyond; at 100 units the level
                // is 0.5.
                float effectsLevel = 50f / magnitude;
                effectsLevel = Mathf.Clamp(effectsLevel, 0f, 1f);
                DRAVATROSingleManager<SoundController>.Instance.SetSoundEffectLevel(DRAVATROSingletone<PlayerData>.Instance.SoundLevel * effectsLevel);
                this.mTimer += Time.deltaTime;
                // Once 0.5 s have built up, each frame draws 0 to 4. Only 1 or 2 try a pass sound,
                // each trying the two sounds in opposite order. The timer resets only if a sound
                // played, so failed draws retry on the next frame.
                if (this.mTimer > 0.5f)
                {
                    this.mRandom = UnityEngine.Random.Range(0, 5);
                    if (this.mRandom == 1)
                    {
                        if (DRAVATROSingleManager<SoundController>.Instance.PlayCarPassSound())
                        {
                            this.mTimer = 0f;
                        }
                        else if (DRAVATROSingleManager<SoundController>.Instance.PlayCarPassSound2())
                        {
                            this.mTimer = 0f;
                        }
                    }
                    else if (this.mRandom == 2)
                    {
                        if (DRAVATROSingleManager<SoundController>.Instance.PlayCarPassSound2())
                        {
                            this.mTimer = 0f;
                        }
                        else if (DRAVATROSingleManager<SoundController>.Instance.PlayCarPassSound())
                        {
                            this.mTimer = 0f;
                        }
                    }
                }
            }
            else
            {
                // At speed 3 or below, effects are muted while the tracked car has a
                // CarController.
                DRAVATROSingleManager<SoundController>.Instance.SetSoundEffectLevel(0f);
            }
        }
    }
}
/// <summary>
/// Follows a vehicle along the closed polyline "RoadPoints" in steps of one point. The current
/// segment runs from mPrevPointIndex to mNextPointIndex, and the neighbouring points give the
/// corner angles at its two ends. Indices wrap around, so the path is treated as a loop.
/// </summary>
public class RoadCheckPointManager : DRAVATROSingleManager<RoadCheckPointManager>
{
    /// <summary>
    /// Seconds between Tick calls.
    /// </summary>
    private float mTickTime = 0.3f;
    private Vector3[] mRoadPoints;
    private int mNextPointIndex;
    private int mNextNextPointIndex;
    private int mPassedCheckPointCount;
    private int mPrevPointIndex;
    private int mPrevPrevPointIndex;
    private bool mPointsCalculated;
    private bool mBackwardDirection;
    private IVehicleControlInterface mVehicle;
    private GameObject mVehicleObj;
    private bool mTargetIsOnReverseDirection;
    private SBKREdge mStartToDriveReverseEdge;
    private float mReversDistance;
    private float mReversDistanceStart;
    /// <summary>
    /// Each indices array lists point indices where OnVirageEvent fires, in order, alongside a
    /// types array of the same positions. Run picks the forward or backward pair into
    /// mVirageIndices and mVirageTypes, and mVirageIndiceIndex is the next entry expected.
    /// </summary>
    private int[] mForwardVirageIndices;
    private int[] mForwardVirageTypes;
    private int[] mBackwardVirageIndices;
    private int[] mBackwardVirageTypes;
    private int[] mVirageIndices;
    private int[] mVirageTypes;
    private int mVirageIndiceIndex;
    /// <summary>
    /// Counts of forward and backward steps; their difference is the net progress that gates
    /// checkpoint events.
    /// </summary>
    private int mForwardPass = 0;
    private int mBackwardPass = 0;

    public event Action<bool> OnReverseDirectionEvent;

    public event Action<int> OnVirageEvent;

    public event Action<int> OnRoadCheckPointEvent;

    public int GetPassedRoadCheckPointCount()
    {
        return this.mPassedCheckPointCount;
    }

    /// <summary>
    /// The arrays are kept by reference. In backward mode, Run mirrors the backward indices in
    /// place, so the caller's array changes too.
    /// </summary>
    public void SetVirageInfo(int[] forwardVirageIndices, int[] forwardVirageTypes, int[] backwardVirageIndices, int[] backwardVirageTypes)
    {
        this.mForwardVirageIndices = forwardVirageIndices;
        this.mForwardVirageTypes = forwardVirageTypes;
        this.mBackwardVirageIndices = backwardVirageIndices;
        this.mBackwardVirageTypes = backwardVirageTypes;
    }

    public void SetTarget(IVehicleControlInterface vehicle, GameObject vehicleObj)
    {
        this.mVehicle = vehicle;
        this.mVehicleObj = vehicleObj;
    }

    public void SetBackwardDirection(bool backwardDirection)
    {
        this.mBackwardDirection = backwardDirection;
    }

    /// <summary>
    /// Loads the road points, reversing them and mirroring the virage indices for backward travel.
    /// It starts the vehicle on the closing segment from the last point to point 0, or halfway
    /// round in the multiplayer case. It then starts the Tick coroutine. The path needs at least
    /// two points; SetTarget must come first.
    /// </summary>
    public void Run()
    {
        this.mRoadPoints = iTweenPath.GetPath("RoadPoints");
        if (this.mRoadPoints == null)
        {
            UnityEngine.Debug.Log("Cannot find roadpoints path");
        }
        else
        {
            if (this.mBackwardDirection)
            {
                Vector3[] path = iTweenPath.GetPath("RoadPoints");
                for (int i = 0; i < this.mRoadPoints.Length; i++)
                {
                    // Index i takes point Length-1-i; with 5 points, slot 0 gets point 4.
                    this.mRoadPoints[i] = path[(path.Length - 1) - i];
                }
                this.mVirageIndices = this.mBackwardVirageIndices;
                this.mVirageTypes = this.mBackwardVirageTypes;
                for (int j = 0; j < this.mBackwardVirageIndices.Length; j++)
                {
                    // Maps an index to its mirrored position; with 10 points, index 3 becomes 6.
                    this.mVirageIndices[j] = (path.Length - 1) - this.mBackwardVirageIndices[j];
                }
            }
            else
            {
                this.mVirageIndices = this.mForwardVirageIndices;
                this.mVirageTypes = this.mForwardVirageTypes;
            }
            this.mPassedCheckPointCount = 0;
            this.mNextNextPointIndex = 1;
            this.mNextPointIndex = this.mNextNextPointIndex - 1;
            this.mPrevPointIndex = this.mRoadPoints.Length - 1;
            this.mPrevPrevPointIndex = this.mPrevPointIndex - 1;
            this.mVirageIndiceIndex = 0;
            if (Config.Game.Multiplayer.MultiplayerEnabled && ((DRAVATROSingleManager<GameManager>.Instance.RaceMode == GameLoader.ERaceMode.Multiplayer) && ((DRAVATROSingleManager<MultiplayerManager>.Instance.LevelIndex == 3) && DRAVATROSingleManager<GameLoader>.Instance.iAmSecondVehicleOnStart)))
            {
                // Starts half a loop ahead. With 20 points: next-next is 11, next is 10, previous
                // is 9 and the one before is 8.
                this.mNextNextPointIndex = 1 + (this.mRoadPoints.Length / 2);
                this.mNextPointIndex = this.mNextNextPointIndex - 1;
                this.mPrevPointIndex = this.mNextPointIndex - 1;
                this.mPrevPrevPointIndex = this.mPrevPointIndex - 1;
                for (int k = 0; k < this.mVirageIndices.Length; k++)
                {
                    // Picks the first virage entry at or past the start point, skipping entries 0
                    // and 1.
                    if ((this.mVirageIndices[k] >= this.mNextPointIndex) && (k > 1))
                    {
                        this.mVirageIndiceIndex = k;
                        break;
                    }
                }
            }
            base.StartCoroutine(this.TickCoroutine());
        }
    }

    public Vector3 GetPositionOnPath(Vector3 refPos)
    {
        // Midpoint of the current segment raised 2.5 units; for example, (0,0,0) and (10,0,0) give
        // (5,2.5,0).
        return (((this.mRoadPoints[this.mPrevPointIndex] + this.mRoadPoints[this.mNextPointIndex]) / 2f) + new Vector3(0f, 2.5f, 0f));
    }

    public Quaternion GetRotationOnPath()
    {
        Vector3 vector = this.mRoadPoints[this.mNextPointIndex] - this.mRoadPoints[this.mPrevPointIndex];
        // Faces along the current segment from previous to next point.
        return Quaternion.LookRotation(vector);
    }

    private void Awake()
    {
        // Created here so it exists before Run starts calling Tick.
        this.mStartToDriveReverseEdge = new SBKREdge();
    }

    /// <summary>
    /// Moves the segment at most one point per call. The vehicle counts as past the next point once
    /// the angle between the segment and the vector to that point exceeds half the corner angle
    /// there. That threshold plane is the corner's bisector: 90 degrees on a straight road, or 45
    /// at a right-angle turn. The previous point is tested the same way for backing up. A fast
    /// vehicle can fall several points behind and catch up one per tick.
    /// </summary>
    private void Tick()
    {
        Vector3 toPrevPoint = this.mRoadPoints[this.mPrevPointIndex] - this.mVehicleObj.transform.position;
        Vector3 toNextPoint = this.mRoadPoints[this.mNextPointIndex] - this.mVehicleObj.transform.position;
        Vector3 segment = this.mRoadPoints[this.mNextPointIndex] - this.mRoadPoints[this.mPrevPointIndex];
        Vector3 nextSegment = this.mRoadPoints[this.mNextNextPointIndex] - this.mRoadPoints[this.mNextPointIndex];
        Vector3 prevSegment = this.mRoadPoints[this.mPrevPrevPointIndex] - this.mRoadPoints[this.mPrevPointIndex];
        float nextCornerHalfAngle = Vector3.Angle(nextSegment, -segment) * 0.5f;
        float prevCornerHalfAngle = Vector3.Angle(prevSegment, segment) * 0.5f;
        float nextPointAngle = Vector3.Angle(toNextPoint, segment);
        float prevPointAngle = Vector3.Angle(toPrevPoint, -segment);
        bool stepped = false;
        if (nextPointAngle > nextCornerHalfAngle)
        {
            stepped = true;
            this.mForwardPass++;
            this.mNextPointIndex++;
            this.mPrevPointIndex++;
            this.mNextPointIndex %= this.mRoadPoints.Length;
            this.mPrevPointIndex %= this.mRoadPoints.Length;
            this.mNextNextPointIndex++;
            this.mPrevPrevPointIndex++;
            this.mNextNextPointIndex %= this.mRoadPoints.Length;
            this.mPrevPrevPointIndex %= this.mRoadPoints.Length;
            // The expected virage entry is consumed only when a listener is attached. It wraps to
            // the start after the last entry, ready for the next lap.
            if (this.mVirageIndices != null)
            {
                if (((this.mVirageIndiceIndex < this.mVirageIndices.Length) && (this.mNextPointIndex == this.mVirageIndices[this.mVirageIndiceIndex])) && (this.OnVirageEvent != null))
                {
                    this.OnVirageEvent(this.mVirageTypes[this.mVirageIndiceIndex]);
                    this.mVirageIndiceIndex++;
                    this.mVirageIndiceIndex %= this.mVirageIndices.Length;
                }
            }
            else
            {
                UnityEngine.Debug.Log("mVirageIndiceIndex out of bounds");
            }
        }
        else if (prevPointAngle > prevCornerHalfAngle)
        {
            stepped = true;
            this.mBackwardPass++;
            this.mNextPointIndex--;
            this.mPrevPointIndex--;
            if (this.mNextPointIndex < 0)
            {
                this.mNextPointIndex = this.mRoadPoints.Length - 1;
            }
            if (this.mPrevPointIndex < 0)
            {
                this.mPrevPointIndex = this.mRoadPoints.Length - 1;
            }
            this.mNextNextPointIndex--;
            this.mPrevPrevPointIndex--;
            if (this.mNextNextPointIndex < 0)
            {
                this.mNextNextPointIndex = this.mRoadPoints.Length - 1;
            }
            if (this.mPrevPrevPointIndex < 0)
            {
                this.mPrevPrevPointIndex = this.mRoadPoints.Length - 1;
            }
        }
        // Fires only when net forward steps reach one past the passed count; for example, 5
        // forward and 1 back with count 3 gives 4. The listener gets the zero-based count. Backing
        // up and driving forward again does not re-fire, because the count only moves ahead.
        if (stepped && ((this.mForwardPass - this.mBackwardPass) == (this.mPassedCheckPointCount + 1)))
        {
            if (this.OnRoadCheckPointEvent != null)
            {
                this.OnRoadCheckPointEvent(this.mPassedCheckPointCount);
            }
            this.mPassedCheckPointCount++;
        }
        Vector3 velocity = this.mVehicleObj.rigidbody.velocity;
        // Negative when the vehicle moves against the path direction of the current segment.
        float speedAlongSegment = Vector3.Dot(segment, velocity);
        if (this.mStartToDriveReverseEdge.IsRised(speedAlongSegment < 0f))
        {
            // Odometer reading saved when mStartToDriveReverseEdge reports true for the reversing
            // flag.
            this.mReversDistanceStart = this.mVehicle.GetDistanceMeters();
        }
        if (speedAlongSegment < 0f)
        {
            this.mReversDistance = this.mVehicle.GetDistanceMeters() - this.mReversDistanceStart;
        }
        else
        {
            this.mReversDistance = 0f;
            if (this.mTargetIsOnReverseDirection)
            {
                this.mTargetIsOnReverseDirection = false;
                if (this.OnReverseDirectionEvent != null)
                {
                    this.OnReverseDirectionEvent(false);
                }
            }
        }
        // After more than 50 units of GetDistanceMeters driven against the path, raises the
        // wrong-way event once; moving with the path, or with zero component along it, clears it
        // and raises false.
        if ((this.mReversDistance > 50f) && !this.mTargetIsOnReverseDirection)
        {
            this.mTargetIsOnReverseDirection = true;
            if (this.OnReverseDirectionEvent != null)
            {
                this.OnReverseDirectionEvent(true);
            }
        }
    }

    private IEnumerator TickCoroutine()
    {
        // Runs until the object's coroutines are stopped; no exit condition is given.
        while (true)
        {
            this.Tick();
            yield return new WaitForSeconds(this.mTickTime);
        }
    }

}
/// <summary>
/// One achievement, with a type that selects which measure is compared against AchieveThreshold and
/// a saved percentage where zero means still locked.
/// </summary>
public class DRAVATROAchievement
{
    private string mPlayerDataKey;
    public eACHIEVEMENTTYPE AchievementType;
    public eACHIEVEMENTINDEX AchievementIndex;
    public string ID;
    public float AchieveThreshold;
    private float mPercentage;

    public DRAVATROAchievement(string aID, eACHIEVEMENTINDEX aAchievementIndex, eACHIEVEMENTTYPE aAchievementType, float aAchieveThreshold)
    {
        this.ID = aID;
        this.mPercentage = 0f;
        this.AchievementType = aAchievementType;
        this.AchieveThreshold = aAchieveThreshold;
        this.AchievementIndex = aAchievementIndex;
        // Player data key is the ID without its first 14 characters; a shorter ID makes
        // String.Remove throw ArgumentOutOfRangeException.
        this.mPlayerDataKey = aID.Remove(0, 14);
    }

    /// <summary>
    /// Acts only while the cached percentage is zero. It reports to play services only for a
    /// positive percentage, then saves and caches the value. Passing 0 stores 0 and returns true,
    /// leaving the achievement still unlockable.
    /// </summary>
    public bool Unlock(float aPercentage)
    {
        if (this.CheckForUnlock())
        {
            if (aPercentage > 0f)
            {
                DRAVATROSingleManager<DRAVATROPlayServices>.Instance.UnlockAchievment(this.ID);
            }
            DRAVATROSingletone<PlayerData>.Instance.SetAchievementPercentage(this.mPlayerDataKey, aPercentage);
            this.mPercentage = aPercentage;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Loads the saved percentage so CheckForUnlock reflects earlier sessions.
    /// </summary>
    public void Init()
    {
        this.mPercentage = DRAVATROSingletone<PlayerData>.Instance.GetAchievementPercentage(this.mPlayerDataKey);
    }

    public bool CheckForUnlock()
    {
        return (this.mPercentage == 0f);
    }

    /// <summary>
    /// Pure threshold test with strict greater-than comparisons; metres count only in single-player
    /// races. Unlisted types return false.
    /// </summary>
    public bool CheckAchievement(float instantDrift, float instantSpeed, float meters, float numOfCheckPointPassedWithoutCollision)
    {
        if (this.AchievementType == eACHIEVEMENTTYPE.eDRIFT)
        {
            if (instantDrift > this.AchieveThreshold)
            {
                return true;
            }
        }
        else if (this.AchievementType == eACHIEVEMENTTYPE.eSPEED)
        {
            if (instantSpeed > this.AchieveThreshold)
            {
                return true;
            }
        }
        else if (this.AchievementType == eACHIEVEMENTTYPE.eMETERS)
        {
            if ((DRAVATROSingleManager<GameManager>.Instance.RaceMode == GameLoader.ERaceMode.SinglePlayer) && (meters > this.AchieveThreshold))
            {
                return true;
            }
        }
        else if (this.AchievementType == eACHIEVEMENTTYPE.eDONT_CRASH)
        {
            if (numOfCheckPointPassedWithoutCollision > this.AchieveThreshold)
            {
                return true;
            }
        }
        else if (this.AchievementType == eACHIEVEMENTTYPE.eDONT_CRAHS_WITH_DRIFT)
        {
            // The threshold packs two values. The remainder below 1000 is the checkpoint count,
            // and the thousands part is the drift limit; 2012 gives count 12 and drift 2000, and
            // any fraction is dropped.
            var drift = this.AchieveThreshold;
            var counted = (int)this.AchieveThreshold % 1000;
            drift = (int)(drift / 1000) * 1000;
            if (numOfCheckPointPassedWithoutCollision > counted && instantDrift>drift)
            {
                return true;
            }
        }
        return false;
    }
}
