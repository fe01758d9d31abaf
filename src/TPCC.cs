using UnityEngine;

/// <summary>
/// Third-person controller on the player's root, beside its Rigidbody. The root's first child is
/// the yaw pivot, its first child the move pivot, and its first child the pitch pivot.
/// </summary>
public class TPCC : MonoBehaviour
{
    public enum CameraControlLevels
    {
        None,
        RotateOnly,
        Full
    }

    public CameraControlLevels CameraControl = CameraControlLevels.Full;
    public bool MovementControl = true;
    public float MoveSpeed;
    public Transform PlayerModelRootTransform;
    public Camera PlayerCamera;
    [SerializeField]
    private GroundDetector groundDetector;
    private Transform yawPivot, movePivot, pitchPivot;
    private Rigidbody body;

    // Degrees per unit of mouse movement.
    private const float LookSpeed = 2f;
    // The same limit as CameraHint's default clamp.
    private const float MaxPitch = 85f;
    private const float JumpSpeed = 5f;

    private void Awake()
    {
        body = GetComponent<Rigidbody>();
        yawPivot = transform.GetChild(0);
        movePivot = yawPivot.GetChild(0);
        pitchPivot = movePivot.GetChild(0);
    }

    public void SetMoveSpeed(float speed)
    {
        MoveSpeed = speed;
    }

    private void Update()
    {
        Look();
        if (!MovementControl)
        {
            return;
        }

        Vector3 direction = Vector3.zero;
        if (Input.GetKey(KeyCode.W))
        {
            direction += movePivot.forward;
        }
        if (Input.GetKey(KeyCode.S))
        {
            direction -= movePivot.forward;
        }
        if (Input.GetKey(KeyCode.D))
        {
            direction += movePivot.right;
        }
        if (Input.GetKey(KeyCode.A))
        {
            direction -= movePivot.right;
        }
        direction.y = 0;

        // The same form as PlayerFollowPath's walk: vertical velocity is kept.
        direction = MoveSpeed * direction.normalized;
        body.velocity = new Vector3(direction.x, body.velocity.y, direction.z);
        if (direction.magnitude > 0)
        {
            PlayerModelRootTransform.LookAt(PlayerModelRootTransform.position + direction);
        }

        if (Input.GetKey(KeyCode.Space) && groundDetector.IsGrounded())
        {
            body.velocity = new Vector3(body.velocity.x, JumpSpeed, body.velocity.z);
        }
    }

    private void Look()
    {
        if (CameraControl == CameraControlLevels.None)
        {
            return;
        }
        yawPivot.localRotation = Quaternion.Euler(0f, yawPivot.localEulerAngles.y + Input.GetAxis("Mouse X") * LookSpeed, 0f);

        if (CameraControl != CameraControlLevels.Full)
        {
            return;
        }
        // localEulerAngles reports 0..360, so the pitch is made signed before clamping.
        float pitch = pitchPivot.localEulerAngles.x;
        if (pitch > 180)
        {
            pitch = pitch - 360;
        }
        pitchPivot.localRotation = Quaternion.Euler(Mathf.Clamp(pitch - Input.GetAxis("Mouse Y") * LookSpeed, -MaxPitch, MaxPitch), 0f, 0f);
    }
}
