/*
 * Drives the co-op scene from CoOpScene.Build through frames and input, checking that each
 * player's controls, stats and HUD stay separate while kills, the exit, pause and scores are
 * shared. CoOpTests builds a fresh scene inside each fact, because some facts set static stats
 * before building. CoOpCreditTests builds its scene in the constructor, freezes both players and
 * parks player 2 at x 20, so an object at x 0 touches only player 1 and an object at x 20 touches
 * only player 2. Static Player1Stats, Player2Stats and GameStats, along with PlayerPrefs, carry
 * values between the level and the facts.
 */
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

// The co-op level: each player's controls, stats and HUD, and the shared exit, pause and scores.
public class CoOpTests : World
{
    [Fact]
    public void EachPlayersHudShowsTheirCarriedStatsAndSavesThem()
    {
        // These stats are set before the scene is built, so its first frame already shows them.
        Player1Stats.Money = 10;
        Player1Stats.Health = 2;
        Player1Stats.Mana = 40;
        Player2Stats.Money = 20;
        Player2Stats.MaxHealth = 4;
        Player2Stats.Mana = 90;
        CoOpScene s = CoOpScene.Build();
        Engine.Frame();
        CoOpGameManager g = s.cgm;
        Assert.Equal(("10", "20", "250", "40/100", "90/100"), (g.p1coinText.text, g.p2coinText.text, g.p2maxCoinText.text, g.p1manaText.text, g.p2manaText.text));
        // Player 1 at health 2 and player 2 with MaxHealth 4 give (2, 1) and (3, 1).
        Assert.Equal(((2, 1), (3, 1)), (Hearts(g.p1healthParent), Hearts(g.p2healthParent)));
        // Both offsets fit a full bar width of 133: 40 mana of 100 leaves 0.6 × 133 = 79.8
        // uncovered, and 90 mana leaves 0.1 × 133 = 13.3.
        Assert.Equal(-79.8f, g.p1manaFill.offsetMax.x, 3);
        Assert.Equal(-13.3f, g.p2manaFill.offsetMax.x, 3);
        // The timer reads as minutes and seconds, mm:ss.
        Assert.Matches(new Regex("^[0-5][0-9]:[0-5][0-9]$"), g.timerText.text);
        // The first frame has already saved the carried stats to PlayerPrefs under P1 and P2 keys.
        Assert.Equal((10, 2, 40, 20, 4, 90), (PlayerPrefs.GetInt("P1Money"), PlayerPrefs.GetInt("P1Health"), PlayerPrefs.GetInt("P1Mana"), PlayerPrefs.GetInt("P2Money"), PlayerPrefs.GetInt("P2MaxHealth"), PlayerPrefs.GetInt("P2Mana")));
    }

    [Fact]
    public void EachPlayerAnswersOwnControlsAndBlastsWithOwnMana()
    {
        CoOpScene s = CoOpScene.Build();
        // The floor is on the explodable layer so the blasts below can remove its tiles.
        Tilemap floor = Ground(Vector3.zero, LevelScene.ExplodableLayer, -5, 8, -1);
        s.Stand();
        s.player1.transform.position = new Vector3(0.5f, 0.05f);
        s.player2.transform.position = new Vector3(3.5f, 0.05f);
        Engine.Frame();
        // Only player 2's y stays frozen, which frees it to walk sideways. Player 1 stays fully
        // frozen, so the x checks show that Horizontal2 moves player 2 alone.
        s.player2.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
        Input.Hold("Horizontal2", 1);
        Engine.Run(0.3f);
        Input.Release("Horizontal2");
        Assert.True(s.player2.transform.position.x > 4f);
        Assert.Equal(0.5f, s.player1.transform.position.x);

        s.player2.transform.position = new Vector3(3.5f, 0.05f);
        // Attack2 costs player 2 20 mana, from 100 to 80. It removes the tile under player 2 at
        // cell x 3 but not the tile under player 1 at x 0.
        Input.Press("Attack2");
        Engine.Run(0.5f);
        Assert.Equal((100f, 80f), (s.cgm.p1mana, s.cgm.p2mana));
        Assert.Null(floor.GetTile(new Vector3Int(3, -1, 0)));
        Assert.NotNull(floor.GetTile(new Vector3Int(0, -1, 0)));
        // Attack then spends player 1's own mana and blasts the tile under player 1.
        Input.Press("Attack");
        Engine.Run(0.5f);
        Assert.Equal((80f, 80f), (s.cgm.p1mana, s.cgm.p2mana));
        Assert.Null(floor.GetTile(new Vector3Int(0, -1, 0)));

        // Player 1 is freed and moved to x -2.5. Jump2 must set IsJumping on player 2 only, and
        // Jump then gives player 1 an upward speed above 5.
        s.player1.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
        s.player1.transform.position = new Vector3(-2.5f, 0.05f);
        Input.Press("Jump2");
        Frames(2);
        Assert.True(s.player2.GetComponent<Animator>().GetBool("IsJumping"));
        Assert.False(s.player1.GetComponent<Animator>().GetBool("IsJumping"));
        Input.Press("Jump");
        Frames(2);
        Assert.True(s.player1.GetComponent<Rigidbody2D>().velocity.y > 5f);

        // Player 2 pushing into a wall on its right climbs it by its own keys.
        for (int y = 1; y < 6; y++)
            floor.SetTile(new Vector3Int(8, y, 0), LevelScene.Tile);
        Rigidbody2D body2 = s.player2.GetComponent<Rigidbody2D>();
        body2.constraints = RigidbodyConstraints2D.FreezeRotation;
        // At (7.5, 3), player 2 is against the wall column at cell x 8.
        s.player2.transform.position = new Vector3(7.5f, 3);
        Input.Hold("Horizontal2", 1);
        Frames(2);
        Input.Press("Jump2");
        Frames(2);
        Assert.Equal(0f, body2.velocity.x);
        // The wall jump leaves an x velocity of 0 and a y velocity of 7 minus one 0.02-second
        // frame of gravity: 7 − 9.81 × 0.02 = 6.8038.
        Assert.Equal(7f - 9.81f * 0.02f, body2.velocity.y, 3);
        Input.Release("Horizontal2");

        // Each player on a ladder stays put once their keys are released.
        foreach (var (p, axis) in new[] { (s.player1, "Vertical"), (s.player2, "Vertical2") })
        {
            // A trigger on the ladder layer is placed at each player in turn. After one frame
            // holding that player's vertical axis and one frame after release, the player's y must
            // stay unchanged for half a second.
            GameObject ladder = LevelScene.Obj("Ladder", p.transform.position);
            ladder.layer = LevelScene.LadderLayer;
            LevelScene.Add<BoxCollider2D>(ladder, c => c.isTrigger = true);
            LevelScene.Activate();
            Input.Hold(axis, 1);
            Engine.Frame();
            Input.Release(axis);
            Engine.Frame();
            float y = p.transform.position.y;
            Engine.Run(0.5f);
            Assert.Equal(y, p.transform.position.y);
        }
    }

    [Fact]
    public void EachPlayerPicksUpDropsAndBuysWithOwnInventoryAndCoins()
    {
        CoOpScene s = CoOpScene.Build();
        s.Stand();
        // The talisman is placed at x 4, near player 2 at x 3, and player 2's Pickup2 key takes
        // it.
        Talisman("jump_talisman", new Vector3(4, 0));
        Engine.Frame();
        Input.Press("Pickup2");
        Engine.Frame();
        Assert.Equal("jump_talisman", s.slot2.sprite.name);
        // The jump talisman raises player 2's jump from 6 to 8, while player 1 keeps 6.
        Assert.Equal((6f, 8f), (s.player1.GetComponent<CharacterController2D>().jumpVector.y, s.player2.GetComponent<CharacterController2D>().jumpVector.y));
        // Drop is player 1's key, so player 2's slot keeps the talisman. Only Drop2 empties it and
        // brings the jump back to 6.
        Input.Press("Drop");
        Engine.Frame();
        Assert.Equal("jump_talisman", s.slot2.sprite.name);
        Input.Press("Drop2");
        Engine.Frame();
        Assert.Equal(("empty", 6f), (s.slot2.sprite.name, s.player2.GetComponent<CharacterController2D>().jumpVector.y));

        GameObject item = Potion(Stats.Health, 1, new Vector3(40, 40));
        Engine.MakePrefab(item);
        Table table = Shop(new Vector3(3, 0.8f), item);
        // Both players get the cost plus 10. Purchase from player 1 buys nothing and leaves the
        // table's 3 children. Purchase2 takes the cost from player 2, leaving 10, and empties the
        // table.
        s.cgm.p1money = s.cgm.p2money = table.cost + 10;
        Input.Press("Purchase");
        Engine.Frame();
        Assert.Equal((table.cost + 10, 3), (s.cgm.p1money, table.transform.childCount));
        Input.Press("Purchase2");
        Engine.Frame();
        Assert.Equal((table.cost + 10, 10, 0), (s.cgm.p1money, s.cgm.p2money, table.transform.childCount));
    }
}

/// <summary>
/// Shares the constructor's scene, with player 2 parked at x 20, so each fact can touch one player
/// at a time.
/// </summary>
public class CoOpCreditTests : World
{
    readonly CoOpScene s;

    public CoOpCreditTests()
    {
        s = CoOpScene.Build();
        s.Stand();
        s.player2.transform.position = new Vector3(20, 0);
        Engine.Frame();
    }

    [Fact]
    public void PickupsAndEnemiesCreditThePlayerWhoTouchesThemAndKillsCountForBoth()
    {
        CoOpGameManager g = s.cgm;
        // The coin at x 20 is touched only by player 2, who gains between 15 and 34, while player
        // 1 gets nothing.
        Spawn<Coin>("coin", new Vector3(20, 0), 0, c => c.coinParticles = LevelScene.Particles("CoinParticles"));
        Engine.Frame();
        Assert.Equal(0, g.p1money);
        Assert.InRange(g.p2money, 15, 34);

        g.p1health = 2;
        // The potion at the origin touches player 1 only, raising health from 2 to 3. The hearts
        // show the change one frame later.
        Potion(Stats.Health, 1, Vector3.zero);
        Engine.Frame();
        Assert.Equal((3, 3), (g.p1health, g.p2health));
        Engine.Frame();
        Assert.Equal((3, 0), Hearts(g.p1healthParent));

        var drops = Drops();
        // The bomb at player 2 drains 20 of player 2's mana, and the eye at player 1 costs player
        // 1 one health. Both kills go to the shared count, the bomb's also as a mega kill, and
        // this meets the one-kill objective.
        Spawn<ManaBomb>("bomb", new Vector3(20, 0), 0, b => { b.drops = drops; b.particles = LevelScene.Particles("P"); });
        Spawn<Eye>("eye", Vector3.zero, 0, e => { e.drops = drops; e.particles = e.eggParticles = LevelScene.Particles("P"); });
        Frames(2);
        Assert.Equal((100f, 80f), (g.p1mana, g.p2mana));
        Assert.Equal((2, 3), (g.p1health, g.p2health));
        Assert.Equal((2, 1), (g.enemiesKilled, g.megaEnemiesKilled));
        Assert.True(s.om.allowExit);
    }

    [Fact]
    public void ACeilingMonsterHoldsAndReleasesACoOpPlayer()
    {
        // CeilingMonster(0) puts the monster at x 0.5, so at x 20 it sits at x 20.5, right above
        // player 2.
        GameObject root = CeilingMonster(20).monster;
        s.player2.transform.position = new Vector3(20.5f, 2.6f);
        Engine.Frame();
        Assert.False(s.move2.canMove);
        Engine.Run(2.1f);
        // After 2.1 seconds, player 2 moves again with one less health, and player 1's health is
        // untouched.
        Assert.Equal((true, 2, 3), (s.move2.canMove, s.cgm.p2health, s.cgm.p1health));
        Assert.Equal(RigidbodyConstraints2D.FreezeRotation, s.player2.GetComponent<Rigidbody2D>().constraints);
        Assert.True(root == null);
    }

    [Fact]
    public void BothPlayersLeaveThroughTheExitBeforeTheLevelEnds()
    {
        GameObject exit = LevelScene.Obj("Exit", new Vector3(10, 0));
        LevelScene.Add<BoxCollider2D>(exit, c => c.isTrigger = true);
        LevelScene.Add<Exit>(exit, e => e.completeText = s.completeText);
        LevelScene.Activate();
        // One kill meets the scene's objective, so the exit lets players leave.
        s.cgm.enemiesKilled = 1;
        s.cgm.p2health = 2;
        Player1Stats.Score = 100;
        // Player 2 carries 60 coins into the level and spends 50.
        Player2Stats.Money = s.cgm.p2money = 60;
        // 60 − 50 leaves 10, which is what Player2Stats.Money holds after the exit.
        s.cgm.AddP2Coins(-50);
        Engine.Frame();
        s.player1.transform.position = exit.transform.position;
        Engine.Frame();
        // Player 1 leaving alone is hidden, but no fade starts; the level ends only when player 2
        // reaches the exit too.
        Assert.False(s.player1.activeSelf);
        Assert.False(s.fadeAnim.GetBool("Fade"));
        s.player2.transform.position = exit.transform.position;
        Engine.Frame();
        Assert.False(s.player2.activeSelf);
        // Player 1's 3 health gives 150 and player 2's 2 gives 100, 50 per health point; the one
        // kill gives 20.
        Assert.Equal((20, 150, 100), (Player1Stats.EnemyKillsScore, Player1Stats.HealthLeftScore, Player2Stats.HealthLeftScore));
        // Player 1's Score adds the new parts to the 100 it already held.
        Assert.Equal(100 + 20 + 150 + Player1Stats.TimeTakenScore, Player1Stats.Score);
        Assert.Equal((2, 10), (Player2Stats.Health, Player2Stats.Money));
        // The level number goes from 1 to 2 for both players and for GameStats.
        Assert.Equal((2, 2, 1), (Player1Stats.LevelNumber, Player2Stats.LevelNumber, GameStats.LevelNumber));
        Assert.Equal((2, Player1Stats.Score), (PlayerPrefs.GetInt("LevelNumber"), PlayerPrefs.GetInt("P1Score")));
        PlayFade(s.fadeAnim, s.fade);
        Frames(2);
        Assert.Equal(8, LoadedScene());
    }

    [Fact]
    public void APlayerAtZeroHealthIsHiddenAndTheGameOverSceneFollows()
    {
        // The errors text must stay empty while both players are hidden in turn.
        var errors = Errors();
        s.cgm.p1health = 0;
        Engine.Frame();
        Assert.False(s.player1.activeSelf);
        Assert.True(s.player2.activeSelf);
        // Player 2's HUD still follows.
        s.cgm.p2mana = 50;
        Engine.Frame();
        Assert.Equal("50/100", s.cgm.p2manaText.text);
        s.cgm.p2health = 0;
        Frames(2);
        Assert.False(s.player2.activeSelf);
        Assert.Equal("", errors.ToString());
        PlayFade(s.fadeAnim, s.fade);
        Frames(2);
        Assert.Equal(9, LoadedScene());
    }

    [Fact]
    public void PauseStopsTheSharedTimerAndBothPlayersAndContinueClearsEveryPauseFlag()
    {
        Input.Press("Cancel");
        Engine.Frame();
        Assert.False(s.cgm.timer.IsRunning);
        Assert.All(new[] { s.player1, s.player2 }, p => Assert.False(p.GetComponent<CharacterController2D>().enabled));
        Assert.False(s.move1.enabled || s.move2.enabled);
        // The per-player pause flags are set by hand, so Continue must clear them along with
        // GameStats.IsPaused and restore a time scale of 1.
        Player1Stats.IsPaused = Player2Stats.IsPaused = true;
        s.pause.Continue();
        Assert.True(s.cgm.timer.IsRunning);
        Assert.True(s.move1.enabled && s.move2.enabled && s.player2.GetComponent<CharacterController2D>().enabled);
        Assert.False(GameStats.IsPaused || Player1Stats.IsPaused || Player2Stats.IsPaused);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void BothPlayersStatsSaveAndLoadAndANewGameStartsFresh()
    {
        Player1Stats.Money = 11;
        Player1Stats.MaxHealth = 5;
        Player2Stats.Money = 22;
        Player2Stats.Mana = 33;
        Player2Stats.MaxMoney = 400;
        Player2Stats.LevelNumber = 3;
        Player1Stats.Score = 100;
        Player2Stats.Score = 200;
        s.cgm.SaveStats();
        Player1Stats.ResetStats();
        Player2Stats.ResetStats();
        Assert.Equal((0, 3, 0, 100, 1), (Player1Stats.Money, Player1Stats.MaxHealth, Player2Stats.Money, Player2Stats.Mana, Player2Stats.LevelNumber));
        s.cgm.LoadStats();
        Assert.Equal((11, 5, 22, 33, 400, 3), (Player1Stats.Money, Player1Stats.MaxHealth, Player2Stats.Money, Player2Stats.Mana, Player2Stats.MaxMoney, Player2Stats.LevelNumber));
        Assert.Equal((100, 200), (Player1Stats.Score, Player2Stats.Score));
    }

    [Fact]
    public void TheCoOpScoreScreenSumsBothPlayersThenShowsTheirScores()
    {
        // Summed over both players: enemies 40 + 40 = 80, health 150 + 50 = 200, time 200 + 200 =
        // 400, total 680. Player 1 has 40 + 150 + 200 = 390 and player 2 has 40 + 50 + 200 = 290.
        Player1Stats.EnemyKillsScore = Player2Stats.EnemyKillsScore = 40;
        Player1Stats.TimeTakenScore = Player2Stats.TimeTakenScore = 200;
        Player1Stats.HealthLeftScore = 150;
        Player2Stats.HealthLeftScore = 50;
        Player1Stats.Score = 700;
        Player2Stats.Score = 500;
        // A saved LevelNumber of 4 shows as LEVEL 3 COMPLETED, one less, because the exit has
        // already raised it.
        PlayerPrefs.SetInt("LevelNumber", 4);
        Transform canvas = LevelScene.Obj("Scores").transform;
        UpdateCoOpScores scores = LevelScene.Add<UpdateCoOpScores>(LevelScene.Obj("ScoreScreen"), c =>
        {
            c.enemiesText = LevelScene.Text(canvas, "Enemies");
            c.healthText = LevelScene.Text(canvas, "Health");
            c.timeText = LevelScene.Text(canvas, "Time");
            c.totalText = LevelScene.Text(canvas, "Total");
            c.p1totalText = LevelScene.Text(canvas, "P1Total");
            c.p2totalText = LevelScene.Text(canvas, "P2Total");
            c.levelText = LevelScene.Text(canvas, "Level");
            c.fade = s.fade;
            c.fadeAnim = s.fadeAnim;
        });
        LevelScene.Activate();
        Engine.Frame();
        Assert.Equal(("80", "200", "400", "680", "390", "290", "LEVEL 3 COMPLETED"), (scores.enemiesText.text, scores.healthText.text, scores.timeText.text, scores.totalText.text, scores.p1totalText.text, scores.p2totalText.text, scores.levelText.text));
        // Within 2.1 seconds the Hit sound plays and the totals switch to the Score values, 1200 =
        // 700 + 500.
        Assert.True(Engine.RunUntil(() => Played(s.audio, "Hit"), 2.1f));
        Assert.Equal(("1200", "700", "500"), (scores.totalText.text, scores.p1totalText.text, scores.p2totalText.text));
        scores.NextLevel();
        PlayFade(s.fadeAnim, s.fade);
        Frames(2);
        Assert.Equal(7, LoadedScene());
    }

    [Fact]
    public void GenerationPutsBothPlayersAtStartPositions()
    {
        // The constructor has already built a scene, so the engine is reset before the generated
        // one is built.
        Engine.Reset();
        CoOpScene generated = CoOpScene.Build(true);
        Engine.Frame();
        foreach (GameObject p in new[] { generated.player1, generated.player2 })
            Assert.Contains(LevelScene.StartPositions, at => at.x == p.transform.position.x && Mathf.Abs(at.y - p.transform.position.y) < 0.1f);
    }
}
