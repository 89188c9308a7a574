/*
 * Builds a level, checks the player spawns within 0.1 of a listed start position, then waits for
 * generation and checks that room colliders cover a grid of points and the start, with exactly one
 * exit.
 */
using System;
using UnityEngine;
using Xunit;

public class StartTests : World
{
    [Fact]
    public void LevelGeneratesARoomAtEveryPointWithThePlayerAtTheStartAndOneExit()
    {
        LevelScene level = LevelScene.Build();
        Engine.Frame();
        Vector3 start = level.player.transform.position;
        Assert.Contains(LevelScene.StartPositions, p => Math.Abs(p.x - start.x) < 0.1f && Math.Abs(p.y - start.y) < 0.1f);

        // Fails if generation does not finish within the 20f limit.
        Assert.True(Engine.RunUntil(() => level.generation.finishedGen, 20f));
        Engine.Frame();
        // Samples 16 points: x and y each take 5, 15, 25 and 35.
        for (int x = 5; x < 40; x += 10)
            for (int y = 5; y < 40; y += 10)
                Assert.NotNull(Physics2D.OverlapCircle(new Vector2(x, y), 1, LevelScene.Mask(LevelScene.RoomLayer)));
        Assert.NotNull(Physics2D.OverlapCircle(start, 1, LevelScene.Mask(LevelScene.RoomLayer)));
        Assert.Single(GameObject.FindGameObjectsWithTag("Exit"));
    }
}
