/*
 * Builds small scenes with Program's helpers, steps the engine and checks what the game scripts
 * did to triggers, launches, fades, lights, materials and bodies, ending with the whole example
 * level. The constructor resets the engine's static state before each test, which keeps tests
 * independent only because they run one at a time.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in keeps its state in statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LevelTests
{
    public LevelTests()
    {
        Engine.Reset();
    }

    [Fact]
    public void TriggerVolumeWithOnlyOnceFiresEnterAndExitOnce()
    {
        int enters = 0, stays = 0, exits = 0;
        TriggerVolume volume = Program.Volume("Zone", Vector3.zero, new Vector3(2, 2, 2), () => enters++).GetComponent<TriggerVolume>();
        volume.UpdateEvent.AddListener(() => stays++);
        volume.ExitEvent.AddListener(() => exits++);
        TPCC player = Program.Player(new Vector3(0, 0, 5));
        foreach (float z in new[] { 0f, 5f, 0f, 5f })
        {
            player.transform.position = new Vector3(0, 0, z);
            // Each Run(.1f) is six 1/60-second steps; the player goes in and out of the zone
            // twice, yet one enter and one exit are expected.
            Engine.Run(.1f);
        }
        Assert.Equal((1, 1), (enters, exits));
        Assert.True(stays > 5);
    }

    [Fact]
    public void LaunchAddsForwardAndUpTimesAHundred()
    {
        TPCC player = Program.Player(new Vector3(0, 1, 0));
        // Yaw 90 turns forward to +x, so the expected velocity is 100 along x and 100 up, with
        // nothing on z.
        player.transform.eulerAngles = new Vector3(0, 90, 0);
        Launch launch = new GameObject("Pad").AddComponent<Launch>();
        Program.Volume("Pad", new Vector3(0, 1, 0), new Vector3(1, 1, 1), launch.LaunchPlayer);
        // One step is enough: the new scripts wake, and the pad volume already overlaps the
        // player, so its enter fires in this step's physics.
        Engine.Step();
        Assert.Equal("(100.00, 100.00, 0.00)", player.GetComponent<Rigidbody>().velocity.ToString());
    }

    [Fact]
    public void FadeShowsTheTitleThenClearsAndEndGameQuitsAfterTheEnd()
    {
        GameObject screen = Program.Make("Screen", null, Vector3.zero);
        RawImage image = screen.AddComponent<RawImage>();
        FadeToBlack fade = screen.AddComponent<FadeToBlack>();
        fade.Speed = 2;
        TextMeshProUGUI title = Program.Make("Title", screen.transform, Vector3.zero).AddComponent<TextMeshProUGUI>();
        Engine.Set(fade, "text", title);
        Engine.Run(2.4f);
        Assert.True(title.gameObject.activeSelf);
        Assert.Equal(1, image.color.a);
        Engine.Run(1f);
        Assert.False(title.gameObject.activeSelf);
        Assert.Equal(0, image.color.a);

        fade.EndGame(1);
        Engine.Run(1.1f);
        Assert.Equal("The End", title.text);
        Assert.True(title.gameObject.activeSelf);
        Assert.Equal(1, image.color.a);
        // Together with the 1.1 s before, this checks that the quit falls between 3.9 and 4.2
        // seconds after EndGame(1).
        Engine.Run(2.8f);
        Assert.False(Engine.HasQuit);
        Engine.Run(.3f);
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void LightsBlinkAndSwitchingToIdleStopsTheFlicker()
    {
        Light blinking = Program.Lamp("Blinking", LightBehavior.LightTypes.Blinking);
        Light flickering = Program.Lamp("Flickering", LightBehavior.LightTypes.Flickering);
        Engine.Run(.1f);
        // The blinking lamp is checked at 0.1, 0.3, 0.5, 0.7 and 0.9 s and is expected off, on,
        // off, on, off.
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal(i % 2 == 1, blinking.enabled);
            Engine.Run(.2f);
        }
        flickering.GetComponent<LightBehavior>().SetType(LightBehavior.LightTypes.Idle);
        bool state = flickering.enabled;
        // Sixty steps is one second at the default 1/60 step, long enough to catch a flicker if
        // one remained.
        for (int i = 0; i < 60; i++)
        {
            Engine.Step();
            Assert.Equal(state, flickering.enabled);
        }
    }

    [Fact]
    public void MoonColorSetsTheNewMaterial()
    {
        GameObject moon = Program.Make("Moon", null, Vector3.zero);
        Renderer renderer = moon.AddComponent<Renderer>();
        MoonColor moonColor = moon.AddComponent<MoonColor>();
        moonColor.newMat = new Material();
        Program.Volume("Zone", new Vector3(0, 1, 0), new Vector3(1, 1, 1), moonColor.SetColor);
        Program.Player(new Vector3(0, 1, 0));
        Engine.Step();
        Assert.Same(moonColor.newMat, renderer.material);
    }

    [Fact]
    public void SignSwingsAlongItsForwardAgainWithinHalfToTwiceTheTime()
    {
        GameObject sign = Program.Make("Sign", null, Vector3.zero);
        sign.transform.eulerAngles = new Vector3(0, 90, 0);
        Rigidbody body = sign.AddComponent<Rigidbody>();
        body.mass = 2;
        SwingingSign swing = sign.AddComponent<SwingingSign>();
        swing.ForceAmount = 4;
        swing.TimeBetweenSwing = 1;
        Engine.Step();
        // Yaw 90 points forward along +x, so an impulse of 4 on mass 2 gives 2; it is still 2 at
        // about 0.47 s, and a second swing must add another 2 by about 2.07 s.
        Assert.Equal(2, body.velocity.x, 3);
        Engine.Run(.45f);
        Assert.Equal(2, body.velocity.x, 3);
        Engine.Run(1.6f);
        Assert.True(body.velocity.x > 3.99f);
    }

    [Fact]
    public void ExamplePlaysTheLevelThroughToTheEnd()
    {
        // Runs the full example on the state the constructor just reset, so its 120-second cap
        // starts from zero.
        Program.Main();
        Assert.True(Engine.HasQuit);
        Assert.Equal("The End", Object.FindObjectOfType<TextMeshProUGUI>().text);
    }
}
