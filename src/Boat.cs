/*
 * Carries the player along a waypoint path with a camera of its own. The waypoints are
 * TransformParent's children in hierarchy order, gathered once in Awake. StartBoatRide parents the
 * TPCC object to the boat and switches to followCamera. The camera glides toward
 * cameraOffsetTransform for 0.5 s before riding begins. Update then moves the boat, and LateUpdate
 * turns it toward the current waypoint's rotation. After the last waypoint, EndBoatRide unparents
 * the player and the camera glides back to the player camera, which is re-enabled once within 0.1
 * units.
 */
using System.Collections.Generic;
using UnityEngine;

public class Boat : MonoBehaviour
{
    [SerializeField]
    private Camera followCamera;
    [SerializeField]
    private Transform cameraOffsetTransform;
    private Transform currentCameraTransform;
    /// <summary>
    /// Waypoints in child order; goingTo indexes the next one and starts at 0.
    /// </summary>
    List<Transform> transformList = new List<Transform>();
    public Transform TransformParent;
    private int goingTo;

    public float BoatMoveSpeed;
    public float BoatRotateSpeed;
    public float CameraInterpolateSpeed;

    private TPCC playerController;
    private Transform playerTransform;
    private Rigidbody playerRB;

    private bool riding;
    private bool aboutToStartRiding;
    private bool endingRide;

    private void Awake()
    {
        playerController = FindObjectOfType<TPCC>();

        playerTransform = playerController.PlayerModelRootTransform;
        playerRB = playerController.GetComponent<Rigidbody>();

        for (int i = 0; i < TransformParent.childCount; i++)
        {
            transformList.Add(TransformParent.GetChild(i));
        }
    }

    public void StartBoatRide()
    {
        playerController.transform.SetParent(this.transform);
        playerController.PlayerCamera.gameObject.SetActive(false);
        followCamera.gameObject.SetActive(true);

        followCamera.transform.position = playerController.PlayerCamera.transform.position;
        aboutToStartRiding = true;
        currentCameraTransform = cameraOffsetTransform;
        // During this delay only the camera moves, because Update also runs CameraPosition while
        // aboutToStartRiding is set.
        Invoke("StartRiding", 0.5f);
    }

    private void StartRiding()
    {
        aboutToStartRiding = false;
        riding = true;
    }

    public void Update()
    {
        if (aboutToStartRiding || riding || endingRide)
        {
            CameraPosition();
        }

        if (!riding)
        {
            return;
        }
        UpdatePosition();
    }

    private void LateUpdate()
    {
        UpdateRotation();
    }

    private void CameraPosition()
    {
        // Steps at most CameraInterpolateSpeed × deltaTime, e.g. 4 × 0.02 = 0.08 units per frame.
        followCamera.transform.position = Vector3.MoveTowards(followCamera.transform.position, currentCameraTransform.position, CameraInterpolateSpeed * Time.deltaTime);
        followCamera.transform.LookAt(playerTransform);
        if (endingRide && Vector3.Distance(followCamera.transform.position, currentCameraTransform.position) < 0.1f)
        {
            followCamera.gameObject.SetActive(false);
            playerController.PlayerCamera.gameObject.SetActive(true);
            endingRide = false;
        }
    }

    private void UpdatePosition()
    {
        transform.position = Vector3.MoveTowards(transform.position, transformList[goingTo].position, BoatMoveSpeed * Time.deltaTime);
        // A waypoint counts as reached within 0.1 units. Passing the last one ends the ride, which
        // clears riding so UpdateRotation stops too.
        if (Vector3.Distance(transform.position, transformList[goingTo].position) < 0.1f)
        {
            goingTo++;
            if (goingTo >= transformList.Count)
            {
                EndBoatRide();
            }
        }
    }

    private void UpdateRotation()
    {
        if (!riding)
        {
            return;
        }
        transform.rotation = Quaternion.RotateTowards(transform.rotation, transformList[goingTo].rotation, BoatRotateSpeed * Time.deltaTime);
    }

    public void EndBoatRide()
    {
        playerController.transform.SetParent(null);
        riding = false;
        endingRide = true;
        // The target becomes the player's camera so CameraPosition can hand control back when it
        // arrives.
        currentCameraTransform = playerController.PlayerCamera.transform;
    }
}
