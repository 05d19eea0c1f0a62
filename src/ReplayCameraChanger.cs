/*
 * When any collider enters this trigger, it sends the field-of-view settings to the ReplayManager
 * singleton, then switches the replay camera to Index.
 */
using UnityEngine;

public class ReplayCameraChanger : MonoBehaviour
{
    public int Index;
    public bool DontChangeLookAt;
    public float MinFov = 6.50f;
    public float MaxFov = 90;
    public float FovCoeff = 600;
    public float CameraTargetHeightOffset = 2.7f;

    void OnTriggerEnter()
    {
        DRAVATROSingleManager<ReplayManager>.Instance.SeteFovParams(MinFov, MaxFov, FovCoeff, CameraTargetHeightOffset, DontChangeLookAt);
        DRAVATROSingleManager<ReplayManager>.Instance.SetCameraIndex(Index, false);
    }
}
