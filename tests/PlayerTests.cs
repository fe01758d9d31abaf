/*
 * Runs a simulated Unity scene through `Engine` steps and checks player behaviour: look and walk
 * gated by the control levels, a speed change from a volume, a boat ride, a scripted path walk, a
 * pitch hint, and grounding before a jump. Each test builds its scene with `Program` helpers,
 * drives `Input.Axes` and `Input.Held`, then asserts on transforms, velocities and control flags.
 */
using UnityEngine;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this reset runs before every test and keeps
    /// scene state from carrying over between tests.
    /// </summary>
    public PlayerTests()
    {
        Engine.Reset();
    }

    [Fact]
    public void PlayerWalksAlongTheYawAndTheControlLevelsGateTheLook()
    {
        TPCC player = Program.Player(new Vector3(0, 1, 0));
        // The child chain gives the yaw transform and the pitch transform that the look asserts
        // read.
        Transform yaw = player.transform.GetChild(0), pitch = yaw.GetChild(0).GetChild(0);
        Rigidbody body = player.GetComponent<Rigidbody>();
        Input.Axes["Mouse X"] = 45;
        Input.Axes["Mouse Y"] = -100;
        player.CameraControl = TPCC.CameraControlLevels.None;
        Engine.Step();
        // With `None`, a full step of mouse input leaves both yaw and pitch at 0.
        Assert.Equal((0, 0), (yaw.localEulerAngles.y, pitch.localEulerAngles.x));
        player.CameraControl = TPCC.CameraControlLevels.RotateOnly;
        Engine.Step();
        // One step with a `Mouse X` of 45 moves yaw from 0 to 90 here and from 90 to 180 under
        // `Full`, while `RotateOnly` still holds pitch at 0.
        Assert.Equal(90, yaw.localEulerAngles.y, 3);
        Assert.Equal(0, pitch.localEulerAngles.x, 3);
        player.CameraControl = TPCC.CameraControlLevels.Full;
        Engine.Step();
        Assert.Equal(180, yaw.localEulerAngles.y, 3);
        Assert.Equal(85, pitch.localEulerAngles.x, 3);

        Input.Axes.Clear();
        Input.Held.Add(KeyCode.W);
        Engine.Step();
        // Yaw is now 180, so holding W walks along -z at 2.5 and not along +z.
        Assert.Equal(-2.5f, body.velocity.z, 3);
        Assert.Equal(0, body.velocity.x, 3);
        player.MovementControl = false;
        // With movement control off, a velocity set by hand, including its y, is asserted to
        // survive the step unchanged.
        body.velocity = new Vector3(1, 2, 3);
        Engine.Step();
        Assert.Equal((1f, 2f, 3f), (body.velocity.x, body.velocity.y, body.velocity.z));
    }

    [Fact]
    public void ChangeSpeedFromAVolumeChangesTheWalk()
    {
        TPCC player = Program.Player(new Vector3(0, 1, 0));
        PlayerSpeed speed = new GameObject("Speed").AddComponent<PlayerSpeed>();
        // The player starts at z 0 and walks along +z into this box, which spans z 1.5 to 2.5.
        Program.Volume("Faster", new Vector3(0, 1, 2), new Vector3(2, 2, 1), () => speed.ChangeSpeed(5));
        Input.Held.Add(KeyCode.W);
        Engine.Run(1f);
        Assert.Equal(5, player.MoveSpeed);
        Assert.Equal(5, player.GetComponent<Rigidbody>().velocity.z, 3);
    }

    [Fact]
    public void BoatCarriesThePlayerThroughItsWaypointsAndHandsTheCameraBack()
    {
        TPCC player = Program.Player(new Vector3(0, 1, 0));
        Camera boatCamera = Program.FollowCamera("BoatCamera");
        Boat ride = Program.BoatRide(Vector3.zero, boatCamera, new Vector3(0, 0, 3), new Vector3(3, 0, 3));
        // The yaw of 90 given to this child is the yaw the boat is asserted to end with.
        ride.TransformParent.GetChild(1).eulerAngles = new Vector3(0, 90, 0);
        Program.Volume("Dock", new Vector3(0, 1, 0), new Vector3(1, 1, 1), ride.StartBoatRide);

        Engine.Run(.4f);
        Assert.Same(ride.transform, player.transform.parent);
        Assert.True(boatCamera.gameObject.activeSelf);
        Assert.False(player.PlayerCamera.gameObject.activeSelf);
        // At 0.4 s the player is already on board, but the boat has not yet moved.
        Assert.Equal(0, ride.transform.position.z);
        Engine.Run(.55f);
        Assert.Equal(0, ride.transform.position.x);
        Assert.True(ride.transform.position.z > 1);
        Engine.Run(2.5f);
        Assert.Null(player.transform.parent);
        Assert.Equal(90, ride.transform.eulerAngles.y, 1);
        Assert.True(Vector3.Distance(new Vector3(3, 1, 3), player.transform.position) < .1f);
        Assert.False(boatCamera.gameObject.activeSelf);
        Assert.True(player.PlayerCamera.gameObject.activeSelf);
    }

    [Fact]
    public void PathWalkIgnoresBackAtTheStartAndGivesControlBackAtTheEnd()
    {
        TPCC player = Program.Player(new Vector3(0, 1, 0));
        Rigidbody body = player.GetComponent<Rigidbody>();
        // A step of 1/16 lands within 0.01 of the first waypoint.
        player.MoveSpeed = 4.5f;
        PlayerFollowPath path = Program.FollowPath(Program.FollowCamera("PathCamera"), Vector3.zero, new Vector3(0, 1, 1), new Vector3(1, 1, 2));
        Program.Volume("Start", new Vector3(0, 1, 0), new Vector3(1, 1, 1), path.StartFollow);

        // One step before S is held lets the start volume take effect first.
        Engine.Step();
        Input.Held.Add(KeyCode.S);
        Engine.Run(.5f);
        Assert.False(player.MovementControl);
        Assert.Equal(TPCC.CameraControlLevels.None, player.CameraControl);
        Assert.True(path.FollowCamera.gameObject.activeSelf);
        // The string compare checks the position to two decimals, showing that holding S did not
        // move the player.
        Assert.Equal("(0.00, 1.00, 0.00)", player.transform.position.ToString());

        Input.Held.Clear();
        Input.Held.Add(KeyCode.W);
        Engine.Step();
        // A speed of 9 is twice the `MoveSpeed` of 4.5.
        Assert.Equal(9, body.velocity.magnitude, 3);
        Engine.Run(3f);
        Assert.Equal(1, player.transform.position.x, 1);
        Assert.True(player.MovementControl);
        Assert.Equal(TPCC.CameraControlLevels.Full, player.CameraControl);
        Assert.True(player.PlayerCamera.enabled);
        Assert.False(body.isKinematic);
        Assert.False(path.FollowCamera.gameObject.activeSelf);
    }

    [Fact]
    public void CameraHintPitchesUpTheShortWayWithinTheClampAndLetsGoOnExit()
    {
        TPCC player = Program.Player(new Vector3(0, 1, 0));
        Transform pitch = player.transform.GetChild(0).GetChild(0).GetChild(0);
        // An x of -10 reads back as 350 in `localEulerAngles`, so pitching up the short way passes
        // through 0.
        pitch.localRotation = Quaternion.Euler(-10, 0, 0);
        GameObject zone = Program.Make("Hint", null, new Vector3(0, 1, 0));
        Program.Box(zone, new Vector3(2, 2, 2), true);
        CameraHint hint = zone.AddComponent<CameraHint>();
        hint.HintType = CameraHint.HintTypes.PitchUp;
        hint.DesiredAngle = 30;
        hint.MaxPitchAngle = 20;
        hint.Speed = 1;
        Engine.Run(1f);
        Assert.Equal(TPCC.CameraControlLevels.RotateOnly, player.CameraControl);
        // The pitch stops at `MaxPitchAngle` 20 and does not reach `DesiredAngle` 30.
        Assert.Equal(20, pitch.localEulerAngles.x, 2);
        // Moving to z 10 puts the player outside the 2-unit box, and the next step restores
        // `Full`.
        player.transform.position = new Vector3(0, 1, 10);
        Engine.Step();
        Assert.Equal(TPCC.CameraControlLevels.Full, player.CameraControl);
    }

    [Fact]
    public void GroundedOnlyOnASolidColliderAndTheJumpFollowsIt()
    {
        TPCC player = Program.Player(new Vector3(0, 1, 0));
        GroundDetector feet = player.transform.GetChild(2).GetComponent<GroundDetector>();
        Rigidbody body = player.GetComponent<Rigidbody>();
        // A box made with `true` must not ground the player, so Space held here leaves y velocity
        // at 0.
        Program.Box(Program.Make("Water", null, new Vector3(0, -.5f, 0)), new Vector3(10, 1, 10), true);
        Input.Held.Add(KeyCode.Space);
        Engine.Run(.1f);
        Assert.False(feet.IsGrounded());
        Assert.Equal(0, body.velocity.y);
        Program.Box(Program.Make("Ground", null, new Vector3(0, -.5f, 0)), new Vector3(10, 1, 10), false);
        Engine.Step();
        Assert.True(feet.IsGrounded());
        // Grounding takes one step and the jump takes the next.
        Engine.Step();
        Assert.True(body.velocity.y > 0);
    }
}
