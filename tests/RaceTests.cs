/*
 * Exercises race play through scene helpers. The first group of tests covers replay of recorded
 * cars with camera points and camera zones. Next come checkpoint and corner events along a closed
 * iTween path, then achievement checks and reporting. The last tests cover a speedometer needle, a
 * centered slider and a runtime mesh-baking demo. Record moves rigidbody cars for a time and then
 * hides them, while Replay creates the camera and its points, storing the camera in mCamera. Road
 * builds the loop and routes its three events into mEvents, and Drive steers mCar through points
 * at 20 m/s and returns that log. mEvents and mCar are per-instance, so they are shared only by
 * the calls within one test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class RaceTests : WorldTest
{
    /// <summary>
    /// The log is never cleared inside a test, so each Drive returns every event raised so far, not
    /// just those of its own leg.
    /// </summary>
    List<string> mEvents = new List<string>();
    Camera mCamera;
    CarController mCar;

    // Cars driven at these velocities for the time, then hidden, as the race leaves them for the replay.
    static List<GameObject> Record(float seconds, params Vector3[] velocities)
    {
        List<GameObject> cars = new List<GameObject>();
        foreach (Vector3 v in velocities)
        {
            // Make activates the car before the Rigidbody is added, so the velocity is set on an
            // already active object.
            GameObject car = Make<CarController>("Car").gameObject;
            car.AddComponent<Rigidbody>().velocity = v;
            cars.Add(car);
        }
        // Every car moves for the same span; a velocity of 10 m/s along x over 2 s leaves 20 m of
        // recorded travel.
        Engine.Run(seconds);
        foreach (GameObject car in cars) car.SetActive(false);
        return cars;
    }

    ReplayManager Replay(params Vector3[] points)
    {
        mCamera = new GameObject("Camera").AddComponent<Camera>();
        // Each point becomes its own Transform, and the array is assigned inside the setup so it
        // is in place before ReplayManager activates.
        return Make<ReplayManager>("Replay", r => r.CameraPoints = Array.ConvertAll(points, p =>
        {
            Transform t = new GameObject("Point").transform;
            t.position = p;
            return t;
        }));
    }

    [Fact]
    public void ReplayPlaysTheCarsAfterTheDelayAndTheCameraFollowsTheFirst()
    {
        // The first car moves along x at 10 m/s and the second along z at 5 m/s, each for 2 s.
        List<GameObject> cars = Record(2f, new Vector3(10f, 0f, 0f), new Vector3(0f, 0f, 5f));
        // An idle car with recording off is placed between the two recorded cars; Init still
        // succeeds with it in the list.
        cars.Insert(1, Make<CarController>("Idle", c => c.RecordEnabled = false).gameObject);
        ReplayManager replay = Replay(new Vector3(10f, 0f, 30f));
        Assert.True(replay.Init(cars, mCamera));
        // A 1 s delay: after the first second the replica sits at x 0.2, and after one more second
        // it has advanced about 8.7 m at the 10 m/s recording. The z-moving car's replica covers
        // half of that along z.
        replay.StartPlaying(1f);
        Engine.Run(1f);
        Transform ghost = GameObject.Find("ReplayVehicle").transform;
        Transform opponent = GameObject.Find("ReplayOpponentVehicle").transform;
        Assert.Equal(0.2f, ghost.position.x, 0.01f);
        Engine.Run(1f);
        Assert.Equal(0.2f + 8.7f, ghost.position.x, 0.3f);
        Assert.Equal(0.1f + 4.35f, opponent.position.z, 0.2f);

        // With a single camera point the camera stays put and aims at the replica raised 2.7 m.
        // The field of view is 600 over the distance and the near plane is the distance over 16.
        // At 30 m, for example, that gives 20 degrees and 1.875.
        Assert.True(mCamera.transform.position == new Vector3(10f, 0f, 30f));
        Vector3 toCar = ghost.position + new Vector3(0f, 2.7f, 0f) - mCamera.transform.position;
        Assert.InRange(Vector3.Angle(mCamera.transform.forward, toCar), 0f, 2f);
        float distance = (ghost.position - mCamera.transform.position).magnitude;
        Assert.Equal(600f / distance, mCamera.fieldOfView, 0.01f);
        Assert.Equal(distance / 16f, mCamera.nearClipPlane, 0.01f);
        Assert.Equal(3000f, mCamera.farClipPlane);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ReplayInitNeedsACarControllerOnEveryCar()
    {
        List<GameObject> cars = Record(0.1f, Vector3.zero);
        // The bare "Prop" object has no CarController, so Init returns false for the whole list.
        cars.Add(new GameObject("Prop"));
        Assert.False(Replay(Vector3.zero).Init(cars, mCamera));
    }

    [Fact]
    public void LoopedReplayRestartsWithAWhiteFlashAndResetsMovedObjects()
    {
        // The white panel starts fully transparent; UIManager holds it as the flash widget that
        // the replay fades in and out.
        UIWidget white = Make<UIWidget>("White", w => w.alpha = 0f);
        Make<UIManager>("UI", u => u.WhitePanel = white);
        List<GameObject> cars = Record(1f, new Vector3(10f, 0f, 0f));
        ReplayManager replay = Replay(new Vector3(0f, 0f, 20f), new Vector3(10f, 0f, 20f));
        replay.Init(cars, mCamera);
        Transform barrier = new GameObject("Barrier").transform;
        var saved = new Dictionary<GameObject, KeyValuePair<Vector3, Quaternion>>();
        // The saved map pairs each moved object with the local position and rotation it is put
        // back to whenever the replay starts.
        saved[barrier.gameObject] = new KeyValuePair<Vector3, Quaternion>(Vector3.zero, Quaternion.identity);
        barrier.localPosition = new Vector3(5f, 0f, 0f);
        // A 0.5 s delay with looping on; the barrier is put back to its saved pose at once, so it
        // is moved again to check the next restart.
        replay.StartPlaying(0.5f, saved, true);
        Assert.True(barrier.localPosition == Vector3.zero);
        barrier.localPosition = new Vector3(5f, 0f, 0f);

        // Choosing index 0, the point the replay already starts on, brings no flash: the panel is
        // still clear 0.1 s later.
        replay.SetCameraIndex(0, true);
        Engine.Run(0.1f);
        Assert.Equal(0f, white.alpha);
        // Switching to index 1 raises the panel to full by 0.12 s with the camera already at point
        // 1, and the panel is clear again after another 0.3 s.
        replay.SetCameraIndex(1, true);
        Engine.Run(0.12f);
        Assert.Equal(1f, white.alpha, 0.01f);
        Assert.True(mCamera.transform.position == new Vector3(10f, 0f, 20f));
        Engine.Run(0.3f);
        Assert.Equal(0f, white.alpha);

        Transform ghost = GameObject.Find("ReplayVehicle").transform;
        // At about 1.42 s in, the replica is near the end of its 1 s recording, between x 7 and
        // 10.
        Engine.Run(0.9f);
        Assert.InRange(ghost.position.x, 7f, 10f);
        // By about 1.72 s the loop has restarted. The replica is back at x 0.2, the barrier is
        // reset again, the camera is back on point 0 and a new flash is under way.
        Engine.Run(0.3f);
        Assert.Equal(0.2f, ghost.position.x, 0.01f);
        Assert.True(barrier.localPosition == Vector3.zero);
        Assert.True(mCamera.transform.position == new Vector3(0f, 0f, 20f));
        Assert.True(white.alpha > 0f);
        Engine.Run(1f);
        Assert.InRange(ghost.position.x, 2f, 7f);
    }

    [Fact]
    public void CameraZoneSwitchesThePointAndFovWhenTheGhostEntersIt()
    {
        List<GameObject> cars = Record(2f, new Vector3(10f, 0f, 0f));
        // Point 1 is turned 90 degrees about y below, so a camera that keeps that rotation faces
        // +x.
        ReplayManager replay = Replay(new Vector3(0f, 0f, 30f), new Vector3(15f, 0f, 10f));
        replay.CameraPoints[1].rotation = Quaternion.Euler(0f, 90f, 0f);
        Make<ReplayCameraChanger>("Zone", z =>
        {
            // DontChangeLookAt keeps the point's own rotation instead of aiming at the car, and
            // MaxFov is the field of view used inside the zone.
            z.Index = 1;
            z.MaxFov = 30f;
            z.DontChangeLookAt = true;
            z.transform.position = new Vector3(12f, 0f, 0f);
            Collider box = z.gameObject.AddComponent<Collider>();
            box.isTrigger = true;
            // A 4 m trigger box centred on x 12 spans x 10 to 14. The replica, moving at 10 m/s,
            // is outside it at 0.5 s and has entered it by 1.5 s.
            box.size = new Vector3(4f, 4f, 4f);
        });
        replay.Init(cars, mCamera);
        replay.StartPlaying(0f);
        Engine.Run(0.5f);
        Assert.True(mCamera.transform.position == new Vector3(0f, 0f, 30f));
        Engine.Run(1f);
        Assert.True(mCamera.transform.position == new Vector3(15f, 0f, 10f));
        Assert.True(mCamera.transform.forward == Vector3.right);
        Assert.Equal(30f, mCamera.fieldOfView);
    }

    // A 80 x 40 m loop with a point every 20 m; corners at 4, 6, 10 and 0; the car starts between 11 and 0.
    RoadCheckPointManager Road(bool backward)
    {
        Make<iTweenPath>("Path", p =>
        {
            p.pathName = "RoadPoints";
            // Nodes 0 to 4 run along z 0 and node 5 is at (80, 0, 20). Nodes 6 to 10 run back
            // along z 40, and node 11 is at (0, 0, 20), for 12 nodes in all.
            for (int x = 0; x <= 80; x += 20) p.nodes.Add(new Vector3(x, 0f, 0f));
            p.nodes.Add(new Vector3(80f, 0f, 20f));
            for (int x = 80; x >= 0; x -= 20) p.nodes.Add(new Vector3(x, 0f, 40f));
            p.nodes.Add(new Vector3(0f, 0f, 20f));
        });
        mCar = Make<CarController>("Car", c => c.transform.position = new Vector3(0f, 0f, 10f));
        mCar.gameObject.AddComponent<Rigidbody>();
        RoadCheckPointManager road = Make<RoadCheckPointManager>("Road");
        // Forward corners 4, 6, 10 and 0 raise types 1 to 4, and backward corners 10, 6, 4 and 0
        // raise types 5 to 8. This is why the event strings run from v1 to v8.
        road.SetVirageInfo(new[] { 4, 6, 10, 0 }, new[] { 1, 2, 3, 4 }, new[] { 10, 6, 4, 0 }, new[] { 5, 6, 7, 8 });
        road.SetTarget(mCar, mCar.gameObject);
        road.SetBackwardDirection(backward);
        // The event arguments are formatted into the log, so a checkpoint shows as "cp" plus its
        // number, a corner as "v" plus its type and a reversal as "rev" plus True or False.
        road.OnRoadCheckPointEvent += i => mEvents.Add("cp" + i);
        road.OnVirageEvent += t => mEvents.Add("v" + t);
        road.OnReverseDirectionEvent += r => mEvents.Add("rev" + r);
        road.Run();
        return road;
    }

    // Drives at 20 m/s through the points; the car keeps its last velocity.
    string Drive(params Vector3[] points)
    {
        foreach (Vector3 p in points)
        {
            // Each leg sets a 20 m/s velocity toward the point and runs for distance over 20 s. A
            // 40 m leg, for example, runs 2 s.
            Vector3 d = p - mCar.transform.position;
            mCar.rigidbody.velocity = d.normalized * 20f;
            Engine.Run(d.magnitude / 20f);
        }
        // The extra 0.4 s lets the car coast 8 m further along its last direction, so pending
        // events can fire.
        Engine.Run(0.4f);
        return string.Join(" ", mEvents);
    }

    [Fact]
    public void ALapRaisesEachCheckPointAndTheCornersInOrder()
    {
        RoadCheckPointManager road = Road(false);
        // Each corner event is raised right after the checkpoint two before its corner node. For
        // example, v1 for corner 4 follows cp2, and v4 for corner 0 follows cp10 on the way back
        // to the start.
        Assert.Equal("cp0 cp1 cp2 v1 cp3 cp4 v2 cp5 cp6 cp7 cp8 v3 cp9 cp10 v4 cp11",
            Drive(new Vector3(0f, 0f, 0f), new Vector3(80f, 0f, 0f), new Vector3(80f, 0f, 40f), new Vector3(0f, 0f, 40f), new Vector3(0f, 0f, 10f)));
        Assert.Equal(12, road.GetPassedRoadCheckPointCount());
    }

    [Fact]
    public void BackAndForthCountsAPointOnceAndDrivingTheWrongWayIsReportedOnce()
    {
        Road(false);
        // Coasting after the last leg leaves the car at x 2, heading back toward the start.
        Drive(new Vector3(0f, 0f, 0f), new Vector3(30f, 0f, 0f), new Vector3(10f, 0f, 0f));
        // Driving forward again past nodes already counted raises nothing new; only node 60,
        // passed for the first time, adds cp3.
        Assert.Equal("cp0 cp1 cp2 v1 cp3", Drive(new Vector3(70f, 0f, 0f)));
        // Heading back toward x 2 raises a single reversal event, not one per step.
        Assert.Equal("cp0 cp1 cp2 v1 cp3 revTrue", Drive(new Vector3(2f, 0f, 0f)));
        // Turning to face forward again reports the end of the reversal once.
        Assert.Equal("cp0 cp1 cp2 v1 cp3 revTrue revFalse", Drive(new Vector3(10f, 0f, 0f)));
    }

    [Fact]
    public void BackwardDirectionDrivesThePathReversedWithTheBackwardCorners()
    {
        Road(true);
        // With the backward direction the checkpoints are numbered from 0 again along the reversed
        // path, and the corners raise the backward types 5 to 7.
        Assert.Equal("v5 cp0 cp1 cp2 cp3 v6 cp4 cp5 v7 cp6",
            Drive(new Vector3(0f, 0f, 40f), new Vector3(80f, 0f, 40f), new Vector3(80f, 0f, 10f)));
    }

    [Fact]
    public void WithoutARoadPointsPathTheCheckPointsLogAndDoNothing()
    {
        // The only path has a different name, so the road finds no "RoadPoints" path.
        Make<iTweenPath>("Path", p => p.pathName = "Other");
        RoadCheckPointManager road = Make<RoadCheckPointManager>("Road");
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // Console output is captured so the message can be checked; the finally block puts the
        // real writer back even if Run throws.
        Console.SetOut(log);
        try { road.Run(); }
        finally { Console.SetOut(console); }
        Assert.Contains("Cannot find roadpoints path", log.ToString());
        // After the missing-path message, running the engine for a second raises no exceptions.
        Engine.Run(1f);
        Assert.Empty(Engine.Exceptions);
    }

    static DRAVATROAchievement Achievement(eACHIEVEMENTTYPE type, float threshold, string id = "achievement_id_test")
    {
        return new DRAVATROAchievement(id, eACHIEVEMENTINDEX.eACHIEVEMENT0, type, threshold);
    }

    [Fact]
    public void AchievementUnlocksOnceReportsAboveZeroAndIsSaved()
    {
        DRAVATROAchievement drift = Achievement(eACHIEVEMENTTYPE.eDRIFT, 100f, "achievement_id_drift");
        drift.Init();
        // Unlocking at 100 reports 100.0 for the id and saves 100 under the key "_drift".
        Assert.True(drift.Unlock(100f));
        Assert.Equal(100.0, Social.ReportedProgress["achievement_id_drift"]);
        Assert.Equal(100f, PlayerData.Instance.GetAchievementPercentage("_drift"));
        // The second unlock returns false; a new instance with the same id also reads the saved
        // value after Init and reports nothing left to unlock.
        Assert.False(drift.Unlock(100f));
        DRAVATROAchievement again = Achievement(eACHIEVEMENTTYPE.eDRIFT, 100f, "achievement_id_drift");
        again.Init();
        Assert.False(again.CheckForUnlock());

        DRAVATROAchievement zero = Achievement(eACHIEVEMENTTYPE.eSPEED, 50f, "achievement_id_speed");
        // An unlock at 0 returns true but reports no progress. CheckForUnlock stays true
        // afterwards, so the achievement can still be unlocked.
        Assert.True(zero.Unlock(0f));
        Assert.False(Social.ReportedProgress.ContainsKey("achievement_id_speed"));
        Assert.True(zero.CheckForUnlock());
        Engine.Step();
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AchievementThresholdsByType()
    {
        // Each type compares one argument and needs it strictly above the threshold. Drift reads
        // the first argument, speed the second, meters the third and no-crash the fourth. A value
        // equal to the threshold fails, whatever the other arguments hold.
        Assert.True(Achievement(eACHIEVEMENTTYPE.eDRIFT, 100f).CheckAchievement(101f, 0f, 0f, 0f));
        Assert.False(Achievement(eACHIEVEMENTTYPE.eDRIFT, 100f).CheckAchievement(100f, 999f, 999f, 999f));
        Assert.True(Achievement(eACHIEVEMENTTYPE.eSPEED, 50f).CheckAchievement(0f, 51f, 0f, 0f));
        Assert.False(Achievement(eACHIEVEMENTTYPE.eSPEED, 50f).CheckAchievement(999f, 50f, 999f, 999f));
        Assert.True(Achievement(eACHIEVEMENTTYPE.eDONT_CRASH, 10f).CheckAchievement(0f, 0f, 0f, 11f));
        Assert.False(Achievement(eACHIEVEMENTTYPE.eDONT_CRASH, 10f).CheckAchievement(999f, 999f, 999f, 10f));
        // For the combined type with threshold 12015, the three cases below show: first 12001 with
        // fourth 16 passes; first 12000 with 99 fails, and first 99999 with 15 fails.
        DRAVATROAchievement packed = Achievement(eACHIEVEMENTTYPE.eDONT_CRAHS_WITH_DRIFT, 12015f);
        Assert.True(packed.CheckAchievement(12001f, 0f, 0f, 16f));
        Assert.False(packed.CheckAchievement(12000f, 0f, 0f, 99f));
        Assert.False(packed.CheckAchievement(99999f, 0f, 0f, 15f));
        DRAVATROAchievement meters = Achievement(eACHIEVEMENTTYPE.eMETERS, 1000f);
        Assert.True(meters.CheckAchievement(0f, 0f, 1001f, 0f));
        Assert.False(meters.CheckAchievement(999f, 999f, 1000f, 999f));
        // In multiplayer mode the meters check fails even for 5000 m against a 1000 m threshold.
        GameManager.Instance.RaceMode = GameLoader.ERaceMode.Multiplayer;
        Assert.False(meters.CheckAchievement(0f, 0f, 5000f, 0f));
    }

    [Fact]
    public void SpeedometerNeedleTurnsWithTheSpeedWithinItsRange()
    {
        UIWidget needle = Make<UIWidget>("Needle");
        Speedometer meter = Make<Speedometer>("Meter", s => s.gross = needle);
        // The pairs give speed and needle angle: 0 gives 135 degrees, 52.5 gives 0 and 105 gives
        // -135. Speeds of 200 and -10 stay at the end angles.
        foreach (float[] speedAngle in new[] { new[] { 0f, 135f }, new[] { 52.5f, 0f }, new[] { 105f, -135f }, new[] { 200f, -135f }, new[] { -10f, 135f } })
        {
            meter.Speed = speedAngle[0];
            // Rotated up-vectors are compared rather than the rotations themselves, so two
            // rotations that turn the needle the same way count as equal.
            Assert.True(needle.transform.localRotation * Vector3.up == Quaternion.Euler(0f, 0f, speedAngle[1]) * Vector3.up);
        }
    }

    [Fact]
    public void CenteredSliderEasesToTheTouchFollowsAGrabbedKnobAndReturnsToCenter()
    {
        UIWidget background = Make<UIWidget>("Background");
        UICenteredSlider slider = Make<UICenteredSlider>("Slider", s => { s.backgroundWidget = background; s.value = 0.5f; });
        // With time scale 0, a frame step leaves the value at 0.5.
        Time.timeScale = 0f;
        Engine.Step();
        Assert.Equal(0.5f, slider.value);
        Time.timeScale = 1f;
        UIEventListener touch = UIEventListener.Get(slider.gameObject);
        UICamera.lastTouchPosition = new Vector2(40f, 0f);
        // A touch at x 40 makes the value ease toward 0.9. It is partway there after one frame and
        // settles within 1 s.
        touch.OnPress(true);
        Engine.Step();
        Assert.InRange(slider.value, 0.51f, 0.89f);
        Engine.Run(1f);
        Assert.Equal(0.9f, slider.value, 0.001f);

        // The first drag grabs the knob; after the touch moves to x -20 the value follows to 0.3.
        touch.OnDrag(Vector2.zero);
        UICamera.lastTouchPosition = new Vector2(-20f, 0f);
        touch.OnDrag(Vector2.zero);
        Engine.Run(0.5f);
        Assert.Equal(0.3f, slider.value, 0.001f);

        // On release the value eases back toward 0.5, partway after one frame and settled within 3
        // s.
        touch.OnPress(false);
        Engine.Step();
        Assert.InRange(slider.value, 0.301f, 0.499f);
        Engine.Run(3f);
        Assert.Equal(0.5f, slider.value, 0.001f);
    }

    [Fact]
    public void BakeButtonCombinesTheTargetsObjectsWithTheNewAtlasMaterial()
    {
        GameObject target = new GameObject("Target");
        MB3_TextureBaker textures = target.AddComponent<MB3_TextureBaker>();
        MB3_MeshBaker mesh = target.AddComponent<MB3_MeshBaker>();
        textures.objsToMesh.AddRange(new[] { new GameObject("Wall"), new GameObject("Roof") });
        Make<BakeTexturesAtRuntime>("Demo", d => d.target = target);
        // The button is pressed twice, with a frame step after each press.
        for (int press = 0; press < 2; press++)
        {
            Engine.Press("Combine textures & build combined mesh");
            Engine.Step();
        }
        // The mesh baker ends up combining the same objects the texture baker lists and shares its
        // bake results. Its material uses the Diffuse shader, and a GUI label reports the bake
        // time.
        Assert.Equal(textures.objsToMesh, mesh.combinedObjects);
        Assert.Same(textures.textureBakeResults, mesh.textureBakeResults);
        Assert.Equal("Diffuse", mesh.combinedMaterial.shader.name);
        Assert.Contains("Time to bake textures: 0", Engine.GuiLabels);
    }
}
