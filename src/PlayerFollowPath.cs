/*
 * Moves the player along a fixed path of waypoints, the children of FollowPathParent in order,
 * with a camera of its own. StartFollow turns off TPCC movement and camera control, doubles the
 * move speed and starts FollowCamera at the player camera's position. While following, Update
 * eases the camera toward cameraOffsetTransform and sets velocity from the W/D (forward) or S/A
 * (back) keys. LateUpdate faces the model at the target waypoint and turns the camera rig. Passing
 * the last waypoint calls EndFollow, which freezes the body and waits for the camera to glide back
 * before restoring control.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerFollowPath : MonoBehaviour
{
    public Transform FollowPathParent;
    public Camera FollowCamera;
    public float CameraInterpolateSpeed;
    public float CameraRotationSpeed;
    private List<Transform> pathTransforms = new List<Transform>();
    private int currentGoTo;
    private Transform goingToTransform;
    private Transform playerTransform;
    private Rigidbody playerRB;
    private TPCC playerController;
    private bool following;
    private float speed;
    [SerializeField]
    private Transform cameraRotateTransform;
    [SerializeField]
    private Transform cameraOffsetTransform;
    private float desiredRotation;

    private void Awake()
    {
        playerController = FindObjectOfType<TPCC>();

        playerTransform = playerController.PlayerModelRootTransform;
        playerRB = playerController.GetComponent<Rigidbody>();

        for (int i = 0; i < FollowPathParent.childCount; i++)
        {
            pathTransforms.Add(FollowPathParent.GetChild(i));
        }

        // Starts from the rig's current yaw so the camera does not turn until RotateCamera sets a
        // new angle.
        desiredRotation = cameraRotateTransform.localEulerAngles.y;
        // Sets the application-wide frame rate target.
        Application.targetFrameRate = 144;
    }

    public void StartFollow()
    {
        speed = playerController.MoveSpeed;
        // Path speed is double the player's, e.g. 5 becomes 10 units per second.
        speed *= 2;
        playerController.MovementControl = false;
        playerController.CameraControl = TPCC.CameraControlLevels.None;
        following = true;
        FollowCamera.gameObject.SetActive(true);
        FollowCamera.transform.position = playerController.PlayerCamera.transform.position;
        playerController.PlayerCamera.enabled =  false;
        goingToTransform = pathTransforms[0];
    }

    public void EndFollow()
    {
        following = false;
        playerRB.velocity = Vector3.zero;
        playerRB.angularVelocity = Vector3.zero;
        // Kinematic keeps the body still while WaitEndFollow moves the camera back; it is released
        // only when that finishes.
        playerController.GetComponent<Rigidbody>().isKinematic = true;
        playerController.transform.position += new Vector3(0, .1f, 0);
        playerController.PlayerModelRootTransform.eulerAngles = new Vector3(0, 180, 0);
        playerController.PlayerModelRootTransform.localEulerAngles = new Vector3(0, 180, 0);
        playerController.transform.eulerAngles = new Vector3(0, 180, 0);
        playerController.PlayerModelRootTransform.eulerAngles = new Vector3(0, 180, 0);
        StartCoroutine(WaitEndFollow());
    }

    IEnumerator WaitEndFollow()
    {
        while (Vector3.Distance(FollowCamera.transform.position, playerController.PlayerCamera.transform.position) > .1f)
        {
            FollowCamera.transform.position = Vector3.MoveTowards(FollowCamera.transform.position, playerController.PlayerCamera.transform.position, CameraInterpolateSpeed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        FollowCamera.gameObject.SetActive(false);
        playerController.PlayerCamera.enabled = true;
        playerController.MovementControl = true;
        playerController.CameraControl = TPCC.CameraControlLevels.Full;
        playerController.GetComponent<Rigidbody>().isKinematic = false;
    }

    private void Update()
    {
        if (!following)
        {
            return;
        }

        CameraPosition();
        PlayerMove();
    }

    private void LateUpdate()
    {
        if (!following)
        {
            return;
        }

        // The model stops turning within 0.1 units, so it keeps its facing once it reaches the
        // waypoint.
        if (Vector3.Distance(playerTransform.position, goingToTransform.position) > .1f)
        {
            playerController.PlayerModelRootTransform.LookAt(goingToTransform);
        }
        CameraFollow();
    }

    private void CameraPosition()
    {
        FollowCamera.transform.position = Vector3.MoveTowards(FollowCamera.transform.position, cameraOffsetTransform.position, CameraInterpolateSpeed * Time.deltaTime);
    }

    public void RotateCamera(float angle)
    {
        desiredRotation = angle;
    }

    public void MoveCamera(float deltaY)
    {
        // Shifts the offset in world space, so the camera eases toward the new height over the
        // following frames.
        cameraOffsetTransform.position = new Vector3(cameraOffsetTransform.position.x,cameraOffsetTransform.position.y + deltaY,cameraOffsetTransform.position.z);
    }

    private void CameraFollow()
    {
        FollowCamera.transform.LookAt(playerController.PlayerModelRootTransform);

        // Skips turning when the yaws are nearly equal across the 0/360 seam, e.g. 359 and 1 give
        // |360 − 358| = 2.
        if(Mathf.Abs(360 - Mathf.Abs(cameraRotateTransform.localEulerAngles.y - desiredRotation)) > 2)
        {
            Vector3 newAngle = cameraRotateTransform.localEulerAngles;
            newAngle.y = desiredRotation;
            cameraRotateTransform.localEulerAngles = Vector3.MoveTowards(cameraRotateTransform.localEulerAngles, newAngle, CameraRotationSpeed * Time.deltaTime);
        }
    }

    private void PlayerMove()
    {
        Vector3 inputDirection = Vector3.zero;
        int startGoTo = currentGoTo;

        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.D))
        {
            goingToTransform = pathTransforms[currentGoTo];
            inputDirection = -(playerTransform.position - goingToTransform.position).normalized;

            if(Vector3.Distance(playerTransform.position,pathTransforms[currentGoTo].position) < .01f)
            {
                currentGoTo++;
            }
        }

        if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.A))
        {
            // At the first waypoint there is nothing behind, so it returns before velocity is set
            // and the body keeps last frame's velocity.
            if(currentGoTo == 0)
            {
                return;
            }

            // Backward keys are checked after forward ones, so with both held the previous
            // waypoint wins.
            goingToTransform = pathTransforms[currentGoTo - 1];
            inputDirection = -(playerTransform.position - goingToTransform.position).normalized;

            if (Vector3.Distance(playerTransform.position, pathTransforms[currentGoTo - 1].position) < .01f)
            {
                currentGoTo--;
            }
        }

        // With no key held the direction is zero, so horizontal velocity stops while the vertical
        // component is kept.
        inputDirection = speed * inputDirection.normalized;
        playerRB.velocity = new Vector3(inputDirection.x, playerRB.velocity.y, inputDirection.z);
        playerRB.angularVelocity = Vector3.zero;

        // If the index did not change but the player is within 0.05 of the target, the index steps
        // past it: forward when the target is the current waypoint, back otherwise.
        if (currentGoTo == startGoTo && Vector3.Distance(playerTransform.position, goingToTransform.position) < .05f)
        {
            if(goingToTransform == pathTransforms[currentGoTo])
            {
                currentGoTo++;
            }
            else
            {
                currentGoTo--;
            }
        }

        // currentGoTo equal to Count means the last waypoint was passed.
        if(currentGoTo >= pathTransforms.Count)
        {
            EndFollow();
        }
    }
}
