/*
 * Builds one playable level in code through small factory helpers, then steers it with a fixed
 * script of held keys and mouse axes. The helpers create game objects, set public script fields
 * directly and fill private serialized ones through Engine.Set. Trigger volumes write their name
 * to lastEvent before running their own action, and Play's stop conditions read it to tell when a
 * stage is reached. Play steps the engine until its condition holds, the game quits or 120 seconds
 * have passed, and prints the level's state once per whole second.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Does the engine's part: builds one level from the game's scripts, wired as a designer wires it
// in the editor, and plays it with held keys, as a player would, until the game quits.
public static class Program
{
    /// <summary>
    /// Name of the volume entered most recently, null until the first one fires; Heard compares
    /// against it, and it is never cleared between stages.
    /// </summary>
    private static string lastEvent;

    public static void Main()
    {
        TPCC player = Player(new Vector3(0, 1, 0));
        // The ground's 1-high box is centred at y -0.5, so its top is at y 0, where the 2-high
        // player box centred at y 1 rests.
        Box(Make("Ground", null, new Vector3(0, -.5f, 0)), new Vector3(200, 1, 200), false);

        GameObject screen = Make("Screen", null, Vector3.zero);
        RawImage image = screen.AddComponent<RawImage>();
        FadeToBlack fade = screen.AddComponent<FadeToBlack>();
        fade.Speed = 1;
        TextMeshProUGUI title = Make("Title", screen.transform, Vector3.zero).AddComponent<TextMeshProUGUI>();
        title.text = "A Walk by Night";
        Engine.Set(fade, "text", title);

        Light[] lamps = { Lamp("FlickeringLamp", LightBehavior.LightTypes.Flickering), Lamp("SwitchedLamp", LightBehavior.LightTypes.Idle) };
        GameObject sign = Make("Sign", null, new Vector3(3, 3, 5));
        sign.AddComponent<Rigidbody>().mass = 10;
        SwingingSign swing = sign.AddComponent<SwingingSign>();
        swing.TimeBetweenSwing = 2;
        swing.ForceAmount = 1;
        GameObject moon = Make("Moon", null, new Vector3(0, 50, 100));
        moon.AddComponent<Renderer>().material = new Material { name = "PaleMoon" };
        MoonColor moonColor = moon.AddComponent<MoonColor>();
        moonColor.newMat = new Material { name = "RedMoon" };

        PlayerSpeed speed = new GameObject("PlayerSpeed").AddComponent<PlayerSpeed>();
        // Walking forward with W moves the player along +z from z 0, so the volumes at z 3, 4 and
        // 7 are met in that order, and the boat's start at z 12 after them.
        Volume("PlayerSpeed.ChangeSpeed(3.5)", new Vector3(0, 1, 3), new Vector3(4, 4, 1), () => speed.ChangeSpeed(3.5f));
        Volume("LightBehavior.SetType(Blinking)", new Vector3(0, 1, 4), new Vector3(4, 4, 1), () => lamps[1].GetComponent<LightBehavior>().SetType(LightBehavior.LightTypes.Blinking));
        GameObject hintZone = Make("CameraHint", null, new Vector3(0, 1, 7));
        Box(hintZone, new Vector3(4, 4, 4), true);
        CameraHint hint = hintZone.AddComponent<CameraHint>();
        hint.HintType = CameraHint.HintTypes.PitchUp;
        hint.DesiredAngle = 20;
        hint.Speed = 1;

        Camera boatCamera = FollowCamera("BoatCamera");
        Boat ride = BoatRide(new Vector3(0, 0, 12), boatCamera, new Vector3(0, 0, 18), new Vector3(6, 0, 22), new Vector3(6, 0, 28));
        ride.TransformParent.GetChild(1).eulerAngles = new Vector3(0, 90, 0);
        Volume("Boat.StartBoatRide", new Vector3(0, 1, 12), new Vector3(4, 4, 1), ride.StartBoatRide);

        PlayerFollowPath path = FollowPath(FollowCamera("PathCamera"), new Vector3(9, 1, 32), new Vector3(6, 1, 32), new Vector3(9, 1, 35), new Vector3(12, 1, 32), new Vector3(12, 1, 29));
        Volume("PlayerFollowPath.StartFollow", new Vector3(6, 1, 30), new Vector3(4, 4, 1), path.StartFollow);
        // These two 1 by 1 volumes sit halfway along the path's first and second legs, at (7.5,
        // 33.5) and (10.5, 33.5) in x and z.
        Volume("PlayerFollowPath.RotateCamera(90)", new Vector3(7.5f, 1, 33.5f), new Vector3(1, 4, 1), () => path.RotateCamera(90));
        Volume("PlayerFollowPath.MoveCamera(2)", new Vector3(10.5f, 1, 33.5f), new Vector3(1, 4, 1), () => path.MoveCamera(2));

        Launch launch = new GameObject("LaunchPad").AddComponent<Launch>();
        Volume("Launch.LaunchPlayer, MoonColor.SetColor, FadeToBlack.EndGame(1)", new Vector3(12, 1, 25), new Vector3(4, 20, 1), () =>
        {
            launch.LaunchPlayer();
            moonColor.SetColor();
            fade.EndGame(1);
        });

        // Order matters: the status line names the first camera that is enabled and active in the
        // hierarchy, so the player's camera wins when several are.
        Camera[] cameras = { player.PlayerCamera, boatCamera, path.FollowCamera };
        void Play(Func<bool> until, params KeyCode[] keys)
        {
            Input.Held.Clear();
            Input.Held.UnionWith(keys);
            // Time.time is not reset here, so the 120-second cap counts from the start of the run
            // across all stages, not per call.
            while (!until() && !Engine.HasQuit && Time.time < 120)
            {
                Engine.Step();
                // True when this step crossed a whole second, for example from 0.99 to 1.01, so
                // one line is printed per second of game time.
                if ((int)Time.time != (int)(Time.time - Time.deltaTime))
                {
                    Camera active = cameras.FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy);
                    Console.WriteLine($"{Time.time,6:0.00}s  player {player.transform.position}  camera {active?.gameObject.name}  {player.CameraControl}  " +
                        $"text {(title.gameObject.activeSelf ? title.text : "-")}  alpha {image.color.a:0.00}  lamps {lamps[0].enabled}/{lamps[1].enabled}  " +
                        $"sign {sign.GetComponent<Rigidbody>().velocity.magnitude:0.00}  moon {moon.GetComponent<Renderer>().material.name}");
                }
            }
        }
        // Holds as soon as lastEvent already equals the name, so waiting twice on the same event
        // would return at once.
        Func<bool> Heard(string name) => () => lastEvent == name;
        // Each call compares the captured count and then decrements it, so Frames(30) is false for
        // 30 checks and Play takes 30 steps before it holds.
        Func<bool> Frames(int count) => () => count-- <= 0;

        // A look around under the title, which comes back to where it started.
        Input.Axes["Mouse X"] = Input.Axes["Mouse Y"] = 1;
        // With LookSpeed 2, thirty frames at +1 turn the yaw pivot by 60 degrees and the pitch by
        // -60, and the next thirty at -1 undo both, inside the 85-degree clamp.
        Play(Frames(30));
        Input.Axes["Mouse X"] = Input.Axes["Mouse Y"] = -1;
        Play(Frames(30));
        Input.Axes.Clear();
        Play(Heard("Boat.StartBoatRide"), KeyCode.W);
        Play(() => !boatCamera.gameObject.activeSelf);
        Play(Heard("PlayerFollowPath.StartFollow"), KeyCode.W);
        Play(Frames(40), KeyCode.S);
        Play(() => !path.FollowCamera.gameObject.activeSelf, KeyCode.W);
        Play(() => title.gameObject.activeSelf, KeyCode.W, KeyCode.Space);
        Play(() => false);
        Console.WriteLine(Engine.HasQuit ? $"{Time.time,6:0.00}s  \"{title.text}\": the game quit" : "the level did not play through");
    }

    /// <summary>
    /// SetParent keeps the world pose, so setting position afterwards places the object at the
    /// given world point even under a moved or turned parent.
    /// </summary>
    public static GameObject Make(string name, Transform parent, Vector3 position)
    {
        var made = new GameObject(name);
        made.transform.SetParent(parent);
        made.transform.position = position;
        return made;
    }

    public static Collider Box(GameObject owner, Vector3 size, bool isTrigger)
    {
        Collider box = owner.AddComponent<Collider>();
        box.size = size;
        box.isTrigger = isTrigger;
        return box;
    }

    // The player's root, its pivot chain with the camera, its model and its feet.
    public static TPCC Player(Vector3 position)
    {
        GameObject root = Make("Player", null, position);
        root.tag = "Player";
        root.AddComponent<Rigidbody>();
        Box(root, new Vector3(1, 2, 1), false);
        // The innermost call runs first, so YawPivot becomes the root's first child, MovePivot its
        // child and PitchPivot 1.5 above; TPCC.Awake finds them by GetChild(0), so Model and Feet
        // must be added after.
        Transform pitch = Make("PitchPivot", Make("MovePivot", Make("YawPivot", root.transform, position).transform, position).transform, position + new Vector3(0, 1.5f, 0)).transform;
        GameObject playerCamera = Make("PlayerCamera", pitch, position + new Vector3(0, 1.5f, -5));
        playerCamera.tag = "MainCamera";
        TPCC controller = root.AddComponent<TPCC>();
        controller.MoveSpeed = 2.5f;
        controller.PlayerCamera = playerCamera.AddComponent<Camera>();
        controller.PlayerModelRootTransform = Make("Model", root.transform, position).transform;
        GameObject feet = Make("Feet", root.transform, position - new Vector3(0, 1, 0));
        Box(feet, new Vector3(.6f, .4f, .6f), true);
        // groundDetector is a private serialized field on TPCC, so it is set by reflection.
        Engine.Set(controller, "groundDetector", feet.AddComponent<GroundDetector>());
        return controller;
    }

    // A trigger that fires its enter actions once, and says so.
    public static GameObject Volume(string name, Vector3 position, Vector3 size, UnityAction onEnter)
    {
        GameObject volume = Make(name, null, position);
        Box(volume, size, true);
        TriggerVolume trigger = volume.AddComponent<TriggerVolume>();
        trigger.OnlyOnce = true;
        // Added before onEnter, so lastEvent and the log line are set before the volume's own
        // action runs, as listeners are called in the order they were added.
        trigger.EnterEvent.AddListener(() =>
        {
            lastEvent = name;
            Console.WriteLine($"{Time.time,6:0.00}s  event {name}");
        });
        trigger.EnterEvent.AddListener(onEnter);
        return volume;
    }

    public static Camera FollowCamera(string name)
    {
        Camera follow = Make(name, null, Vector3.zero).AddComponent<Camera>();
        follow.gameObject.SetActive(false);
        return follow;
    }

    // The boat's camera eases to a point above and behind it.
    public static Boat BoatRide(Vector3 position, Camera followCamera, params Vector3[] route)
    {
        Boat ride = Make("Boat", null, position).AddComponent<Boat>();
        ride.TransformParent = Waypoints("BoatRoute", route);
        ride.BoatMoveSpeed = 5;
        ride.BoatRotateSpeed = 180;
        ride.CameraInterpolateSpeed = 10;
        Engine.Set(ride, "followCamera", followCamera);
        // A child of the boat, 4 up and 8 behind its start, so this point moves with the boat.
        Engine.Set(ride, "cameraOffsetTransform", Make("BoatCameraOffset", ride.transform, position + new Vector3(0, 4, -8)).transform);
        return ride;
    }

    // The path's camera eases to a point that turns around the given pivot.
    public static PlayerFollowPath FollowPath(Camera followCamera, Vector3 cameraPivot, params Vector3[] points)
    {
        PlayerFollowPath path = new GameObject("Path").AddComponent<PlayerFollowPath>();
        path.FollowPathParent = Waypoints("PathPoints", points);
        path.FollowCamera = followCamera;
        path.CameraInterpolateSpeed = 10;
        path.CameraRotationSpeed = 45;
        Transform pivot = Make("PathCameraPivot", null, cameraPivot).transform;
        Engine.Set(path, "cameraRotateTransform", pivot);
        // A child of the pivot, 5 up and 8 back from it, so turning the pivot swings the camera's
        // target around the given pivot point.
        Engine.Set(path, "cameraOffsetTransform", Make("PathCameraOffset", pivot, cameraPivot + new Vector3(0, 5, -8)).transform);
        return path;
    }

    public static Transform Waypoints(string name, params Vector3[] points)
    {
        Transform parent = Make(name, null, Vector3.zero).transform;
        foreach (Vector3 point in points)
        {
            Make(name + "Point", parent, point);
        }
        return parent;
    }

    public static Light Lamp(string name, LightBehavior.LightTypes type)
    {
        GameObject lamp = Make(name, null, new Vector3(-3, 3, 6));
        lamp.AddComponent<LightBehavior>().LightType = type;
        return lamp.AddComponent<Light>();
    }
}
