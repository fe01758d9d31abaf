/*
 * A trigger volume that limits the TPCC camera while something is inside. Entering sets
 * RotateOnly. Staying either keeps RotateOnly (NoPitch) or eases the pitch pivot toward
 * DesiredAngle (PitchUp). Exiting restores Full control.
 */
using UnityEngine;

public class CameraHint : MonoBehaviour
{
    private TPCC playerController;
    private Transform playerRoot, yawPivot, movePivot, pitchPivot;
    private Camera cam;
    public float Speed = .1f;
    public float MaxPitchAngle = 85f;
    public float MinPitchAngle = -85f;
    public HintTypes HintType;
    public float DesiredAngle;

    public enum HintTypes
    {
        NoPitch,
        PitchUp
    }

    void Awake()
    {
        playerRoot = GameObject.FindGameObjectWithTag("Player").transform;
        playerController = playerRoot.GetComponent<TPCC>();

        // Expects the player root's first child, its first child and that one's first child to be
        // the yaw, move and pitch pivots.
        yawPivot = playerRoot.GetChild(0);
        movePivot = yawPivot.GetChild(0);
        pitchPivot = movePivot.GetChild(0);

        cam = Camera.main;
    }

    void OnTriggerEnter (Collider other)
    {
        playerController.CameraControl = TPCC.CameraControlLevels.RotateOnly;
    }

    void OnTriggerStay(Collider other)
    {
        switch (HintType)
        {
            case HintTypes.NoPitch:
                playerController.CameraControl = TPCC.CameraControlLevels.RotateOnly;
                break;
            case HintTypes.PitchUp:
                PitchUp();
                break;
        }
    }

    void OnTriggerExit(Collider other)
    {
        playerController.CameraControl = TPCC.CameraControlLevels.Full;
    }

    void PitchUp()
    {
        playerController.CameraControl = TPCC.CameraControlLevels.RotateOnly;
        // The difference is wrapped into -180..180 so the pivot turns the short way, e.g. desired
        // 20 with current 350 gives -330, wrapped to 30.
        float angle = DesiredAngle - pitchPivot.localEulerAngles.x;

        if(angle > 180)
        {
            angle = angle - 360;
        }
        if(angle < -180)
        {
            angle = angle + 360;
        }

        float newAngle = DesiredAngle;

        // The step is 180 × deltaTime × Speed degrees, e.g. 0.36° at 0.02 s and Speed 0.1; a
        // smaller gap snaps straight to DesiredAngle.
        if(angle > 180 * Time.deltaTime * Speed)
        {
            newAngle = pitchPivot.localEulerAngles.x + (180 * Time.deltaTime) * Speed;
        }

        if(angle < -180 * Time.deltaTime * Speed)
        {
            newAngle = pitchPivot.localEulerAngles.x - (180 * Time.deltaTime) * Speed;
        }

        // localEulerAngles.x reads 0..360, so e.g. 355 becomes -5 before clamping to the pitch
        // limits.
        if(newAngle > 180)
        {
            newAngle = newAngle - 360;
        }

        if(newAngle < -180)
        {
            newAngle = newAngle + 360;
        }

        newAngle = Mathf.Clamp(newAngle, MinPitchAngle, MaxPitchAngle);

        pitchPivot.localRotation = Quaternion.Euler(newAngle, 0f, 0f);
    }
}
