/*
 * Builds a camera resting at (0, 0, -10) with a CameraShaker and a collidable player tagged Player
 * at x 20, then checks the follow, the exit arrow and three shake triggers by stepping frames.
 * Shake measures how far the camera sits from its rest point. MaxShake steps frames for a span of
 * time and keeps the largest reading, so each shake check compares peaks over a window instead of
 * one frame's value.
 */
using EZCameraShake;
using UnityEngine;
using Xunit;

// The camera's follow, the exit arrow and the camera shakes.
public class CameraTests : World
{
    /// <summary>
    /// xUnit makes a new instance for each fact, so every fact gets its own camera and player.
    /// </summary>
    readonly GameObject camera, player;

    public CameraTests()
    {
        // Shake measures from exactly this point, so moving the camera here changes every shake
        // reading.
        camera = LevelScene.Obj("Camera", new Vector3(0, 0, -10));
        LevelScene.Add<CameraShaker>(camera);
        // At x 20 the player is beyond the 10-unit Distance and outside the trigger zone at the
        // origin, so no shake starts until a fact moves the player in.
        player = LevelScene.Obj("Player", new Vector3(20, 0));
        player.tag = "Player";
        LevelScene.Add<BoxCollider>(player);
        LevelScene.Activate();
    }

    /// <summary>
    /// Zero means no shake; an offset of (0.3, 0.4, 0) reads as 0.5.
    /// </summary>
    float Shake() => (camera.transform.position - new Vector3(0, 0, -10)).magnitude;

    /// <summary>
    /// The loop runs seconds / 0.02 frames, one frame per 0.02 seconds, so 0.5 gives 25 frames;
    /// keeping the largest reading keeps a check from depending on the shake's phase on any one
    /// frame.
    /// </summary>
    float MaxShake(float seconds)
    {
        float max = 0;
        for (int i = 0; i < seconds / 0.02f; i++)
        {
            Engine.Frame();
            max = System.Math.Max(max, Shake());
        }
        return max;
    }

    [Fact]
    public void TheCameraFollowsThePlayerOrItsTargetWithOffsetsAndKeepsItsDepth()
    {
        // Offsets 1 and 2 added to the player's (20, 0) give (21, 2), while z stays at the
        // camera's -10 and does not take the player's 0.
        FollowPlayer follow = LevelScene.Add<FollowPlayer>(camera, f => { f.xOffset = 1; f.yOffset = 2; });
        Engine.Frame();
        Assert.Equal(new Vector3(21, 2, -10), camera.transform.position);
        Transform other = LevelScene.Obj("Other", new Vector3(-4, 6)).transform;
        // After the swap the camera follows the new transform: (-4, 6) plus (1, 2) gives (-3, 8).
        follow.playerTransform = other;
        Engine.Frame();
        Assert.Equal(new Vector3(-3, 8, -10), camera.transform.position);
    }

    [Fact]
    public void TheArrowTurnsTowardTheExitOnceThereIsOne()
    {
        GameObject arrow = LevelScene.Obj("Arrow", new Vector3(2, 2));
        LevelScene.Add<PointToExit>(arrow);
        LevelScene.Activate();
        Frames(2);
        // With no object tagged Exit, the arrow keeps its starting rotation.
        Assert.Equal(Quaternion.identity, arrow.transform.rotation);
        GameObject exit = LevelScene.Obj("Exit", new Vector3(2, 7));
        exit.tag = "Exit";
        LevelScene.Activate();
        Frames(2);
        // The exit at (2, 7) is straight above the arrow at (2, 2), so the arrow's right axis must
        // become (0, 1), to four decimal places.
        Assert.Equal(0f, arrow.transform.right.x, 4);
        Assert.Equal(1f, arrow.transform.right.y, 4);
    }

    [Fact]
    public void LeftShiftShakesTheCameraUntilTheFadeOutEnds()
    {
        LevelScene.Add<ShakeOnKeyPress>(camera, s => s.FadeOutTime = 1f);
        Assert.Equal(0f, MaxShake(0.5f));
        Input.PressKey(KeyCode.LeftShift);
        Engine.Frame();
        Assert.True(Shake() > 0);
        // Within 0.2 seconds of the press, the peak passes 0.2 units.
        Assert.True(MaxShake(0.2f) > 0.2f);
        // The 0.8 seconds here, the 0.2 above and the press frame add up to just over the 1-second
        // FadeOutTime, after which no shake remains.
        Engine.Run(0.8f);
        Assert.Equal(0f, MaxShake(0.5f));
    }

    [Fact]
    public void TheShakeByDistanceIsFullAtTheObjectAndNoneFromDistanceOn()
    {
        LevelScene.Add<ShakeByDistance>(LevelScene.Obj("Quake"), s => { s.Player = player; s.Distance = 10; });
        LevelScene.Activate();
        // With the player 20 units away, beyond Distance 10, the camera never moves.
        Assert.Equal(0f, MaxShake(1f));
        player.transform.position = new Vector3(5, 0);
        float half = MaxShake(2f);
        player.transform.position = Vector3.zero;
        float full = MaxShake(2f);
        // The two ranges do not meet, so the peak with the player 5 units away, half of Distance,
        // must be smaller than the peak with the player at the object.
        Assert.InRange(half, 0.1f, 1.42f);
        Assert.InRange(full, 1.45f, 2.83f);
    }

    [Fact]
    public void TheTriggerShakeWaitsForAPlayerFadesInAndFadesOutAfterTheyLeave()
    {
        GameObject zone = LevelScene.Obj("Zone", new Vector3(0, 0));
        LevelScene.Add<BoxCollider>(zone, c => { c.isTrigger = true; c.size = new Vector3(4, 4, 4); });
        LevelScene.Add<ShakeOnTrigger>(zone);
        LevelScene.Activate();
        // The player starts outside the 4-unit trigger box at the origin, so there is no shake
        // yet.
        Assert.Equal(0f, MaxShake(1f));
        player.transform.position = Vector3.zero;
        Engine.Frame();
        // On the first frame inside the zone the shake is still small, because it fades in.
        Assert.True(Shake() < 0.1f);
        Assert.True(MaxShake(1.5f) > 1f);
        player.transform.position = new Vector3(20, 0);
        // 3.1 seconds after the player leaves, the fade-out must be over.
        Engine.Run(3.1f);
        Assert.Equal(0f, MaxShake(0.5f));
        // Entering the zone again starts a new shake, so the trigger fires more than once.
        player.transform.position = Vector3.zero;
        Assert.True(MaxShake(1.5f) > 1f);
    }
}
