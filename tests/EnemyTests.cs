/*
 * Builds the single-player level with the player frozen at (0, 0.05) above a strip of ground,
 * spawns one enemy per fact and checks damage, kills, loot and movement through the game manager's
 * counters. Because the player stays frozen unless a fact frees it, contact is made by placing the
 * player directly. The player and ground layer masks are passed to enemies that look for the
 * player or the world. Loot counts objects tagged Loot, and some facts accept either 0 or 1 drops.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

// Each enemy of the single-player level, driven by the player's body.
public class EnemyTests : World
{
    readonly LevelScene level;
    readonly int playerMask = LevelScene.Mask(LevelScene.PlayerLayer), worldMask = LevelScene.Mask(LevelScene.GroundLayer);

    public EnemyTests()
    {
        level = LevelScene.Build(false);
        level.body.constraints = RigidbodyConstraints2D.FreezePosition | RigidbodyConstraints2D.FreezeRotation;
        level.player.transform.position = new Vector3(0, 0.05f);
        // The ground lies under the player and every spawned enemy, so both rest at y 0.05.
        Ground(Vector3.zero, LevelScene.GroundLayer, -10, 10, -1);
    }

    static int Loot() => GameObject.FindGameObjectsWithTag("Loot").Length;

    [Fact]
    public void ASlimeLandedOnLosesHealthFlashesAndDropsLootAtZero()
    {
        var (body, slime) = Spawn<EnemyManager>("slime", new Vector3(5, 0.05f), 0, e =>
        {
            e.health = 2;
            e.drops = Drops();
            e.distance = 1;
            e.player = playerMask;
            e.particles = LevelScene.Particles("EnemyParticles");
            e.shootRays = true;
        });
        SpriteRenderer sprite = slime.GetComponent<SpriteRenderer>();
        Engine.Frame();
        // The player placed at (5, 1.15), just above the slime, lands on it: the slime's health
        // drops from 2 to 1 and its sprite is hidden for a flash.
        level.player.transform.position = new Vector3(5, 1.15f);
        Engine.Frame();
        Assert.Equal(1, slime.health);
        Assert.False(sprite.enabled);
        // The slime is still alive at 1 second and gone by 1.3 seconds. The kill is counted, and
        // the player's health of 3 is untouched.
        Engine.Run(1f);
        Assert.Equal(1, slime.health);
        Engine.Run(0.3f);
        Assert.True(body == null);
        Assert.Equal(1, level.gm.enemiesKilled);
        Assert.InRange(Loot(), 0, 1);
        Assert.Equal(3, level.gm.health);

        // A slime touched at the player's own spot costs the player one health, and the slime also
        // reads 1 of its 2.
        var (other, touched) = Spawn<EnemyManager>("slime", new Vector3(0, 0.05f), 0, e => { e.health = 2; e.particles = LevelScene.Particles("P"); });
        level.player.transform.position = new Vector3(0, 0.05f);
        Frames(2);
        Assert.Equal((2, 1), (level.gm.health, touched.health));
        // On this frame, either the hit sound has played or the player's sprite is hidden in a
        // flash.
        Assert.True(Played(level.audio, "PlayerHit") || !level.player.GetComponent<SpriteRenderer>().enabled);
    }

    [Fact]
    public void AWalkerTurnsAtTurnMarkersAndFacesItsWay()
    {
        // Moving right at speed 2 from x -5, the walker is at -5 + 2 × 0.5 = -4 after half a
        // second, facing right with scale x 1.
        var (body, walker) = Spawn<FollowWaypoints>("walker", new Vector3(-5, 3), 0, w => { w.speed = 2; w.MoveRight = true; });
        GameObject turn = LevelScene.Obj("Turn", new Vector3(-2, 3));
        turn.tag = "Turn";
        LevelScene.Add<BoxCollider2D>(turn, c => c.isTrigger = true);
        LevelScene.Activate();
        Engine.Run(0.5f);
        Assert.InRange(walker.speed, 1.9f, 2.1f);
        Assert.Equal(-5 + walker.speed * 0.5f, body.transform.position.x, 2);
        Assert.Equal(1f, body.transform.localScale.x);
        // By 2 seconds it has reached the marker at x -2 and turned: MoveRight is false, scale x
        // is -1, and it then moves left by more than 0.9 in half a second.
        Engine.Run(1.5f);
        Assert.False(walker.MoveRight);
        Assert.Equal(-1f, body.transform.localScale.x);
        float x = body.transform.position.x;
        Engine.Run(0.5f);
        Assert.True(body.transform.position.x < x - 0.9f);
    }

    [Fact]
    public void AnEyeSleepsUntilAPlayerIsNearThenChasesAndDiesOnContact()
    {
        Sprite awake = LevelScene.Sprite("eye_awake");
        var (body, eye) = Spawn<Eye>("eye", new Vector3(5, 0.05f), 0, e =>
        {
            e.moveSpeed = 3;
            Engine.SetSerialized(e, "wakeSprite", awake);
            e.drops = Drops();
            e.wakeRadius = 3;
            e.distance = 6;
            e.player = playerMask;
            e.world = worldMask;
            e.particles = LevelScene.Particles("EyeParticles");
            e.eggParticles = LevelScene.Particles("EggParticles");
        });
        // With the player 5 units away, outside wakeRadius 3, the eye stays at x 5 with its
        // sleeping sprite.
        Engine.Run(0.5f);
        Assert.Equal(5f, body.transform.position.x);
        Assert.NotEqual(awake, eye.GetComponent<SpriteRenderer>().sprite);

        // At 2.5 units the player is inside wakeRadius 3, so the eye wakes and starts moving
        // toward the player on the same frame.
        level.player.transform.position = new Vector3(2.5f, 0.05f);
        Engine.Frame();
        Assert.Equal(awake, eye.GetComponent<SpriteRenderer>().sprite);
        Assert.True(body.transform.position.x < 5f);
        Assert.True(Engine.RunUntil(() => body == null, 2f));
        // Contact costs the player one health and counts one kill.
        Assert.Equal((2, 1), (level.gm.health, level.gm.enemiesKilled));
        GameObject drop = GameObject.FindGameObjectWithTag("Loot");
        // Lifted in steps of 0.2 until clear of the floor.
        Assert.Equal(0.65f, drop.transform.position.y, 2);
        Assert.True(drop.GetComponentInChildren<BoxCollider2D>().enabled);
    }

    [Fact]
    public void AManaBombChasesDrainsManaAndCountsAMegaKill()
    {
        var (body, bomb) = Spawn<ManaBomb>("bomb", new Vector3(4, 0.05f), 0, b =>
        {
            b.moveSpeed = 3;
            b.drops = Drops();
            b.distance = 5;
            b.player = playerMask;
            b.world = worldMask;
            b.particles = LevelScene.Particles("BombParticles");
        });
        // The bomb starts 4 units away, inside distance 5, and reaches the frozen player within 3
        // seconds. Mana drops from 100 to 80, health is unchanged, and the kill also counts as a
        // mega kill.
        Assert.True(Engine.RunUntil(() => body == null, 3f));
        Assert.Equal((80f, 3), (level.gm.mana, level.gm.health));
        Assert.Equal((1, 1), (level.gm.enemiesKilled, level.gm.megaEnemiesKilled));
        Assert.InRange(Loot(), 0, 1);
    }

    [Fact]
    public void ACeilingMonsterHoldsTheBaitOutOfReachAndHoldsAGrabbedPlayerForTwoSeconds()
    {
        // CeilingMonster returns the monster, its bait and the ceiling tilemap. The monster hangs
        // at (0.5, 4) with the bait 2 units below, its collider off and its body kinematic while
        // held.
        var (monster, bait, _) = CeilingMonster(0);
        Assert.Equal(new Vector3(0.5f, 4, -0.3f), monster.transform.position);
        Assert.Equal(new Vector3(0.5f, 2, -0.3f), bait.transform.position);
        Assert.False(bait.GetComponentInChildren<BoxCollider2D>().enabled);
        Assert.Equal(RigidbodyType2D.Kinematic, bait.GetComponent<Rigidbody2D>().bodyType);

        level.body.constraints = RigidbodyConstraints2D.FreezeRotation;
        // Holding Horizontal makes the player try to run, so the later check shows that a held
        // player neither moves nor kicks up dust.
        Input.Hold("Horizontal", 1);
        Engine.Frame();
        level.player.transform.position = new Vector3(0.5f, 2.6f);
        Engine.Frame();
        // The grab itself counts the monster as a kill and a mega kill.
        Assert.Equal((1, 1), (level.gm.enemiesKilled, level.gm.megaEnemiesKilled));
        Assert.False(level.pm.canMove);
        Vector3 held = level.player.transform.position;
        Engine.Run(1.9f);
        // A held player is not running, so no dust is kicked up.
        Assert.Equal((held, false), (level.player.transform.position, level.pm.walkParticles.activeSelf));
        Input.Release("Horizontal");
        // After about 2 seconds the player is let go with one less health and constraints back to
        // rotation only. The monster is destroyed, and the bait falls with its collider on.
        Engine.Run(0.2f);
        Assert.Equal((2, true), (level.gm.health, level.pm.canMove));
        Assert.Equal(RigidbodyConstraints2D.FreezeRotation, level.body.constraints);
        Assert.True(monster == null);
        Assert.Equal(RigidbodyType2D.Dynamic, bait.GetComponent<Rigidbody2D>().bodyType);
        Assert.True(bait.GetComponentInChildren<BoxCollider2D>().enabled);
    }

    [Fact]
    public void ACeilingMonsterDiesAndDropsTheBaitWhenItsCeilingIsBlastedAway()
    {
        var (monster, bait, ceiling) = CeilingMonster(0);
        level.player.transform.position = new Vector3(0.5f, 2.6f);
        Engine.Run(0.5f);
        Assert.True(monster != null && !level.pm.canMove);
        // Removing the ceiling tile the monster hangs from kills it on the next frame. This kill
        // raises enemiesKilled to 2, while megaEnemiesKilled stays at the 1 counted by the grab.
        ceiling.SetTile(ceiling.WorldToCell(new Vector3(0.5f, 4)), null);
        Engine.Frame();
        Assert.True(monster == null);
        // The player held at the time is let go.
        Assert.Equal((true, RigidbodyConstraints2D.FreezeRotation), (level.pm.canMove, level.body.constraints));
        Assert.Equal((2, 1), (level.gm.enemiesKilled, level.gm.megaEnemiesKilled));
        Assert.Equal(RigidbodyType2D.Dynamic, bait.GetComponent<Rigidbody2D>().bodyType);
        Assert.True(bait.GetComponentInChildren<BoxCollider2D>().enabled);
    }

    [Fact]
    public void AMegaSlimeSpawnsAMinionLosesHealthWhileNearAndDropsLootAtZero()
    {
        GameObject minion = LevelScene.Prefab(LevelScene.Obj("minion"));
        Transform icons = LevelScene.Obj("Icons").transform;
        var (body, slime) = Spawn<MegaSlime>("mega", new Vector3(6, 0.05f), 0, m =>
        {
            m.health = 2;
            m.drops = Drops();
            m.distance = 1.5f;
            m.spawnDistance = 5;
            m.player = playerMask;
            m.particles = LevelScene.Particles("MegaParticles");
            m.minion = minion;
            m.healthSprite = LevelScene.Prefab(LevelScene.Obj("Full"));
            m.healthGreySprite = LevelScene.Prefab(LevelScene.Obj("Grey"));
            m.healthParent = icons;
        });
        LevelScene.Add<MegaSlimeFloat>(body);
        body.tag = "Mega";
        Engine.Frame();
        Assert.Equal(2, Count(icons, "Full(Clone)"));
        float y = body.transform.position.y;
        Engine.Frame();
        // MegaSlimeFloat moves y by sin(Time.time) × 0.01 each frame.
        Assert.Equal(y + Mathf.Sin(Time.time) * 0.01f, body.transform.position.y, 5);

        // At x 2 the player is 4 units from the slime, inside spawnDistance 5 but outside distance
        // 1.5, so a minion appears and no damage is done.
        level.player.transform.position = new Vector3(2, 0.05f);
        Frames(2);
        Assert.NotNull(GameObject.Find("minion(Clone)"));
        // At 4.8 the player is within 1.5 of the slime: its health drops from 2 to 1 and one
        // health icon turns grey.
        level.player.transform.position = new Vector3(4.8f, 0.05f);
        Frames(2);
        Assert.Equal((1, 1, 1), (slime.health, Count(icons, "Full(Clone)"), Count(icons, "Grey(Clone)")));
        Engine.Run(1.9f);
        Assert.Equal(1, slime.health);
        // The slime dies between 1.9 and 2.1 seconds later, here with exactly one loot drop.
        Engine.Run(0.2f);
        Assert.True(body == null);
        Assert.Equal((1, 1, 1), (level.gm.enemiesKilled, level.gm.megaEnemiesKilled, Loot()));
    }
}
