/*
 * Tests for the level's player: running and jumping, wall jumps, ladders, landing and footsteps,
 * the mana blast on explodable tiles, holding and dropping talismans, and buying from a shop
 * table. The constructor builds a new level for each test, and tests lay tile floors and walls
 * with Ground before moving the player onto them. Physics is asserted through the player's
 * Rigidbody2D velocity; the expected values imply one gravity step of 9.81 * 0.02 per physics
 * frame.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

// The single-player level's player: movement, the mana blast, the inventory and the shop.
public class PlayerTests : World
{
    /// <summary>
    /// A new level for every test, since xUnit creates the class once per test.
    /// </summary>
    readonly LevelScene level;
    readonly Animator animator;

    public PlayerTests()
    {
        level = LevelScene.Build(false);
        animator = level.player.GetComponent<Animator>();
    }

    /// <summary>
    /// Freezing Y keeps the player on its current line, so running and walking tests do not depend
    /// on landing.
    /// </summary>
    void Stand() => level.body.constraints = RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;

    [Fact]
    public void HorizontalInputRunsAndJumpLeavesTheGround()
    {
        Ground(Vector3.zero, LevelScene.GroundLayer, -20, 20, -1);
        Stand();
        Input.Hold("Horizontal", 1);
        Engine.Run(0.5f);
        // Half a second of holding right must reach a run speed just under 3 and face right
        // without flipping.
        Assert.InRange(level.body.velocity.x, 2.9f, 3f);
        Assert.True(level.player.transform.position.x > 1f);
        Assert.True(level.player.GetComponent<SpriteRenderer>().flipX == false);
        Input.Hold("Horizontal", -1);
        Engine.Run(0.5f);
        Assert.InRange(level.body.velocity.x, -3f, -2.9f);
        Assert.True(level.player.GetComponent<SpriteRenderer>().flipX);
        Input.Release("Horizontal");

        // Y is unfrozen for the jump; two frames leave the jump velocity of 6 minus one gravity
        // step.
        level.body.constraints = RigidbodyConstraints2D.FreezeRotation;
        Input.Press("Jump");
        Frames(2);
        Assert.Equal(6f - 9.81f * 0.02f, level.body.velocity.y, 3);
        Assert.True(Played(level.audio, "Jump"));
        Assert.True(animator.GetBool("IsJumping"));
    }

    [Fact]
    public void OnAWallJumpClimbsPushesOffOrLeapsByTheInput()
    {
        // Two tile rows form the floor, and the loop adds columns at x = 1 and x = -2 from y = -3
        // to 9 as walls on each side.
        Ground(Vector3.zero, LevelScene.GroundLayer, 1, 1, -5);
        Tilemap wall = Ground(Vector3.zero, LevelScene.GroundLayer, 1, 1, -4);
        for (int y = -3; y < 10; y++)
        {
            wall.SetTile(new Vector3Int(1, y, 0), LevelScene.Tile);
            wall.SetTile(new Vector3Int(-2, y, 0), LevelScene.Tile);
        }
        // A wall on the player's right (side 1), then on its left: pushing off and leaping go away from it.
        Vector2 off = level.controller.wallJumpOff, leap = level.controller.wallLeap;
        // For each side the test tries three inputs: toward the wall to climb, none to push off,
        // and away from the wall to leap; push-off and leap x are mirrored by -side.
        foreach (int side in new[] { 1, -1 })
        foreach (var (input, expected) in new (float, Vector2)[] { (side, level.controller.wallJumpClimb), (0, new Vector2(-side * off.x, off.y)), (-side, new Vector2(-side * leap.x, leap.y)) })
        {
            // Velocity is reset so each case starts touching the wall from rest.
            level.player.transform.position = new Vector3(0.5f * side, 0);
            level.body.velocity = Vector2.zero;
            Input.Hold("Horizontal", input);
            Frames(2);
            Assert.True(level.controller.m_OnWall && animator.GetBool("IsOnWall"));
            Input.Press("Jump");
            Frames(2);
            Assert.Equal(expected.x, level.body.velocity.x, 3);
            Assert.Equal(expected.y - 9.81f * 0.02f, level.body.velocity.y, 3);
        }
    }

    [Fact]
    public void LaddersClimbWithoutGravityAndHoldingDownFallsFaster()
    {
        GameObject ladder = LevelScene.Obj("Ladder");
        ladder.layer = LevelScene.LadderLayer;
        LevelScene.Add<BoxCollider2D>(ladder, c => { c.isTrigger = true; c.size = new Vector2(1, 6); });
        LevelScene.Activate();
        Input.Hold("Vertical", 1);
        Frames(3);
        // On the ladder, holding up climbs at 3 with gravity scale 0, so half a second covers at
        // most 1.5.
        Assert.Equal((3f, 0f), (level.body.velocity.y, level.body.gravityScale));
        float y = level.player.transform.position.y;
        Engine.Run(0.5f);
        Assert.InRange(level.player.transform.position.y - y, 1.2f, 1.5f);
        Input.Release("Vertical");
        Engine.Frame();
        y = level.player.transform.position.y;
        Engine.Run(0.5f);
        // Releasing the input on the ladder leaves the player still, since gravity is off.
        Assert.Equal(y, level.player.transform.position.y);

        ladder.SetActive(false);
        Input.Hold("Vertical", -1);
        Engine.Frame();
        float v = level.body.velocity.y;
        Engine.Frame();
        // Off the ladder, holding down doubles gravity's change per frame to 2 * 9.81 * 0.02;
        // releasing returns it to a single step.
        Assert.Equal(-2 * 9.81f * 0.02f, level.body.velocity.y - v, 3);
        Input.Release("Vertical");
        v = level.body.velocity.y;
        Engine.Frame();
        Assert.Equal(-9.81f * 0.02f, level.body.velocity.y - v, 3);
    }

    [Fact]
    public void LandingEndsTheJumpAndWalkingOnTheGroundStepsEveryThirdOfASecond()
    {
        Ground(Vector3.zero, LevelScene.GroundLayer, -20, 20, -1);
        level.player.transform.position = new Vector3(0, 2);
        Input.Press("Jump");
        Engine.Frame();
        Assert.True(animator.GetBool("IsJumping"));
        // Dropped from y = 2, the player must land within two seconds, and landing clears
        // IsJumping.
        Assert.True(Engine.RunUntil(() => level.controller.m_Grounded, 2f));
        Assert.False(animator.GetBool("IsJumping"));

        Stand();
        level.player.transform.position = Vector3.zero;
        int steps = 0;
        for (int i = 0; i < 60; i++)
        {
            Engine.Frame();
            steps += Played(level.audio, "Walk") ? 1 : 0;
        }
        // Standing still on the ground plays no footsteps over 60 frames.
        Assert.Equal(0, steps);
        Input.Hold("Horizontal", 1);
        for (int i = 0; i < 60; i++)
        {
            Engine.Frame();
            steps += Played(level.audio, "Walk") ? 1 : 0;
        }
        // Walking for 60 frames plays 4 or 5 footsteps.
        Assert.InRange(steps, 4, 5);
    }

    [Fact]
    public void TheManaBlastRemovesTheTileUnderfootOnlyWithEnoughMana()
    {
        Tilemap floor = Ground(Vector3.zero, LevelScene.ExplodableLayer, -3, 3, -1);
        Stand();
        level.player.transform.position = new Vector3(0.5f, 0);
        Engine.Frame();
        Input.Press("Attack");
        Engine.Run(0.3f);
        // The blast is delayed: the tile under the player still exists at 0.3 s and is gone by
        // 0.42 s.
        Assert.NotNull(floor.GetTile(new Vector3Int(0, -1, 0)));
        Engine.Run(0.12f);
        Assert.Null(floor.GetTile(new Vector3Int(0, -1, 0)));
        Assert.True(Played(level.audio, "Explosion"));
        Engine.Frame();
        // The blast costs 20 of the 100 mana.
        Assert.Equal(80f, level.gm.mana);

        // With only 10 mana the attack does nothing: the tile stays and no mana is spent.
        level.gm.mana = 10;
        level.player.transform.position = new Vector3(1.5f, 0);
        Engine.Frame();
        Input.Press("Attack");
        Engine.Run(1f);
        Assert.NotNull(floor.GetTile(new Vector3Int(1, -1, 0)));
        Assert.Equal(10f, level.gm.mana);
    }

    [Fact]
    public void PickingUpHoldsOneItemAndTalismansLastUntilDropped()
    {
        GameObject speed = Talisman("speed_talisman", new Vector3(1, 0));
        GameObject jump = Talisman("jump_talisman", new Vector3(20, 0));
        Stand();
        Engine.Frame();
        Input.Press("Pickup");
        Engine.Frame();
        Assert.Equal("speed_talisman", level.slot.sprite.name);
        // Holding the speed talisman raises runSpeed to 0.4, and the picked-up object is gone
        // after 0.2 s.
        Assert.Equal(0.4f, level.pm.runSpeed);
        Engine.Run(0.2f);
        Assert.True(speed == null);

        // Picking up a second item while holding one swaps them: the speed talisman is dropped at
        // the player's x near 0, runSpeed returns to 0.3 and the jump talisman raises jump y to 8.
        jump.transform.position = new Vector3(-1, 0);
        Engine.Frame();
        Input.Press("Pickup");
        Engine.Frame();
        Assert.Equal("jump_talisman", level.slot.sprite.name);
        Assert.Equal((0.3f, 8f), (level.pm.runSpeed, level.controller.jumpVector.y));
        GameObject dropped = GameObject.Find("speed_talisman(Clone)");
        Assert.InRange(dropped.transform.position.x, -0.1f, 0.1f);

        Input.Press("Drop");
        Engine.Frame();
        // Dropping empties the slot, restores jump y to 6 and leaves a talisman object in the
        // scene.
        Assert.Equal(("empty", 6f), (level.slot.sprite.name, level.controller.jumpVector.y));
        Assert.True(Played(level.audio, "Drop"));
        Assert.NotNull(GameObject.Find("jump_talisman(Clone)"));
    }

    [Fact]
    public void ATableSellsItsItemForItsPriceOnlyWithEnoughCoins()
    {
        GameObject item = Potion(Stats.Health, 1, new Vector3(40, 40), 1.5f);
        Engine.MakePrefab(item);
        Stand();
        Table table = Shop(new Vector3(0, 0.8f), item);
        // The table sets a random cost from 75 to 299 and shows it in its second child's text.
        Assert.InRange(table.cost, 75, 299);
        Assert.Equal(table.cost.ToString(), table.transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().text);
        // The displayed item's collider is off, so it cannot be picked up before it is bought.
        Assert.False(table.transform.GetChild(0).GetComponentInChildren<BoxCollider2D>().enabled);

        // One coin short: nothing is charged and all three children stay on the table.
        level.gm.money = table.cost - 1;
        Input.Press("Purchase");
        Engine.Frame();
        Assert.Equal((table.cost - 1, 3), (level.gm.money, table.transform.childCount));

        level.gm.money = 500;
        Input.Press("Purchase");
        Engine.Frame();
        // A purchase charges exactly the cost and removes all of the table's children.
        Assert.Equal((500 - table.cost, 0), (level.gm.money, table.transform.childCount));
        GameObject bought = GameObject.Find("potion(Clone)");
        // The bought item is placed at the origin with all of its colliders turned on, so it can
        // be picked up.
        Assert.Equal(Vector3.zero, bought.transform.position);
        Assert.True(bought.GetComponentsInChildren<BoxCollider2D>().All(c => c.enabled));
    }
}
