/*
 * Tests for the single-player level: HUD values, coin and pot pickups, the coin caps, chest
 * spawning and looting, potions and taking a hit. Each test builds a fresh level with
 * LevelScene.Build and advances time with Engine.Frame or Engine.Run, so pickups and HUD redraws
 * are asserted only after a frame has passed. The expected numbers trace the level's defaults of 3
 * health of 3, 100 mana of 100 and a coin cap of 250.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The single-player level's HUD, pickups and damage.
public class LevelTests : World
{
    [Fact]
    public void HudShowsTheCarriedStatsAndSavesThem()
    {
        // These stats are set before the level is built, and the test expects them both on the HUD
        // after one frame and in PlayerPrefs under the same names.
        GameStats.Money = 40;
        GameStats.MaxMoney = 300;
        GameStats.Health = 2;
        GameStats.MaxHealth = 4;
        GameStats.Mana = 50;
        LevelScene level = LevelScene.Build(false);
        Engine.Frame();

        Assert.Equal(("40", "300", "50/100"), (level.coinText.text, level.maxCoinText.text, level.manaText.text));
        Assert.Equal((2, 2), Hearts(level.healthParent));
        // The fill's right offset scales with the missing mana: -133 * (1 - 50/100) = -66.5, so a
        // full bar sits at 0 and an empty one at -133.
        Assert.Equal(-66.5f, level.manaFill.offsetMax.x);
        // The timer must read as minutes and seconds, each two digits.
        Assert.Matches(new Regex("^[0-5][0-9]:[0-5][0-9]$"), level.timerText.text);
        Assert.Equal((40, 300, 2, 4, 50), (PlayerPrefs.GetInt("Money"), PlayerPrefs.GetInt("MaxMoney"), PlayerPrefs.GetInt("Health"), PlayerPrefs.GetInt("MaxHealth"), PlayerPrefs.GetInt("Mana")));

        // Passing 200 leaves the bar at "0/100" and the fill at its full -133 offset, so the mana
        // shown never drops below zero.
        level.gm.UpdateManaBar(200);
        Engine.Frame();
        Assert.Equal(("0/100", -133f), (level.manaText.text, level.manaFill.offsetMax.x));
    }

    [Fact]
    public void CoinsAndPotsPayThePlayerWhoTouchesThem()
    {
        LevelScene level = LevelScene.Build(false);
        // The coin is spawned away from the player and only then moved onto it, so it is collected
        // in the following frame and not at spawn.
        var coin = Spawn<Coin>("coin", new Vector3(0, 5), 0, c => c.coinParticles = LevelScene.Particles("CoinParticles")).root;
        GameObject pot = Survivor(() => Spawn<Pottery>("pot", new Vector3(0, 10), 0, p => p.potteryParticles = LevelScene.Particles("PotParticles")).script.gameObject);
        coin.transform.position = level.player.transform.position;
        Engine.Frame();
        // One coin pays a value between 15 and 34.
        Assert.InRange(level.gm.money, 15, 34);
        Assert.True(Played(level.audio, "Coin"));
        Assert.True(coin == null);

        int before = level.gm.money;
        pot.transform.position = level.player.transform.position;
        Engine.Frame();
        // Measured as a difference, because the coin has already paid in; a pot pays between 5 and
        // 20.
        Assert.InRange(level.gm.money - before, 5, 20);
        Assert.True(pot == null);
        Assert.Equal(level.coinText.text, level.gm.money.ToString());
    }

    [Fact]
    public void CoinsEarnedInALevelStopAtTheCapAndTotalsStayInRange()
    {
        LevelScene level = LevelScene.Build(false);
        Engine.Frame();
        // With the cap at 250, adding 20 to 240 keeps the level count at 250 and adds only 10 to
        // money, while moneyCollected rises to 250.
        level.gm.moneyThisLevel = 240;
        level.gm.AddCoins(20);
        Assert.Equal((10, 250, 250), (level.gm.money, level.gm.moneyThisLevel, level.gm.moneyCollected));

        // A negative amount clamps money at 0 and lowers the level count to 220, but never lowers
        // moneyCollected.
        level.gm.AddCoins(-30);
        Assert.Equal((0, 220, 250), (level.gm.money, level.gm.moneyThisLevel, level.gm.moneyCollected));

        // Once the cap no longer binds, both money and moneyCollected stop at 9999.
        level.gm.maxMoney = 20000;
        level.gm.AddCoins(12000);
        Assert.Equal((9999, 9999), (level.gm.money, level.gm.moneyCollected));

        // A coin that would reach the cap is taken but adds nothing.
        level.gm.moneyThisLevel = level.gm.maxMoney - 10;
        // Saved so the coin's effect can be compared afterwards.
        int money = level.gm.money;
        GameObject coin = Spawn<Coin>("coin", level.player.transform.position, 0, c => c.coinParticles = LevelScene.Particles("CoinParticles")).root;
        Engine.Frame();
        Assert.Equal(money, level.gm.money);
        Assert.True(coin == null);
    }

    [Fact]
    public void HalfTheChestsStayAndOpeningOneCountsForTheObjective()
    {
        LevelScene level = LevelScene.Build(false);
        GameObject item = Potion(Stats.Health, 1, new Vector3(50, 50));
        item.tag = "Loot";
        Engine.MakePrefab(item);
        // Forty chests spaced 2 apart from x = 20, far from the player, so none is touched before
        // it is moved.
        var chests = new GameObject[40];
        for (int i = 0; i < chests.Length; i++)
        {
            chests[i] = LevelScene.Obj("Chest", new Vector3(20 + 2 * i, 20));
            LevelScene.Add<BoxCollider2D>(chests[i], c => c.isTrigger = true);
            LevelScene.Add<Chest>(chests[i], c =>
            {
                c.items = new[] { item };
                c.chestParticles = LevelScene.Particles("ChestParticles");
            });
        }
        // Activating and running one frame removes some chests; the test expects 12 to 28 of the
        // 40 to survive.
        LevelScene.Activate();
        Engine.Frame();
        GameObject[] left = System.Array.FindAll(chests, c => c != null);
        Assert.InRange(left.Length, 12, 28);

        left[0].transform.position = level.player.transform.position;
        Engine.Frame();
        Assert.True(Played(level.audio, "Open"));
        Assert.Equal(1, level.om.chestsOpened);
        Assert.True(left[0] == null);
        // The first chest opened above is counted here, and each survivor opened in the loop adds
        // one.
        int opened = 1;
        foreach (GameObject chest in left)
            if (chest != null)
            {
                chest.transform.position = level.player.transform.position;
                Engine.Frame();
                opened++;
            }
        // Each opening drops at most one loot item and at least 60% of openings drop one; with 25
        // opened the range is 15 to 25 (integer division).
        Assert.InRange(GameObject.FindGameObjectsWithTag("Loot").Length, opened * 6 / 10, opened);
    }
}

/// <summary>
/// Potion pickups at and below the stat limits, cap-raising potions and the effects of a single
/// hit.
/// </summary>
public class PotionAndDamageTests : World
{
    [Fact]
    public void RefillPotionsActOnlyBelowTheirMaximum()
    {
        LevelScene level = LevelScene.Build(false);
        Engine.Frame();
        Vector3 at = level.player.transform.position;
        // The player already has full health (3), so this potion must stay where it is and play no
        // sound.
        GameObject full = Potion(Stats.Health, 1, at);
        Engine.Frame();
        Assert.True(full != null);
        Assert.Equal(3, level.gm.health);
        Assert.False(Played(level.audio, "Pickup"));
        // Moved away so it is not picked up along with the later potions.
        full.transform.position = new Vector3(30, 30);

        level.gm.health = 2;
        level.gm.mana = 30;
        GameObject heal = Potion(Stats.Health, 1, at), mana = Potion(Stats.Mana, 50, at);
        Engine.Frame();
        // Health 2 + 1 = 3 and mana 30 + 50 = 80; both potions are used up in one frame.
        Assert.Equal((3, 80f), (level.gm.health, level.gm.mana));
        Assert.True(Played(level.audio, "Pickup"));
        Assert.True(heal == null && mana == null);
    }

    [Fact]
    public void CapPotionsAlwaysRaiseTheCap()
    {
        LevelScene level = LevelScene.Build(false);
        Engine.Frame();
        Vector3 at = level.player.transform.position;
        GameObject[] potions = { Potion(Stats.MaxHealth, 1, at), Potion(Stats.MaxMana, 50, at), Potion(Stats.MaxMoney, 100, at) };
        Engine.Frame();
        // Defaults of 3, 100 and 250 are raised by 1, 50 and 100 even though the refill stats are
        // already full.
        Assert.Equal((4, 150, 350), (level.gm.maxHealth, level.gm.maxMana, level.gm.maxMoney));
        Assert.All(potions, p => Assert.True(p == null));
        Engine.Frame();
        // Hearts returns (filled, empty): 3 health of a new maximum of 4 gives (3, 1).
        Assert.Equal((3, 1), Hearts(level.healthParent));
        Assert.Equal("350", level.maxCoinText.text);
    }

    [Fact]
    public void AHitCostsOneHealthShakesTheCameraRedrawsAndFlashesThePlayer()
    {
        LevelScene level = LevelScene.Build(false);
        Engine.Frame();
        SpriteRenderer sprite = level.player.GetComponent<SpriteRenderer>();
        level.gm.health--;
        level.gm.UpdateHealth();
        // The flash begins inside UpdateHealth itself, before any frame runs.
        Assert.False(sprite.enabled);
        Engine.Frame();
        // One frame later the camera is offset from the player by the shake.
        Assert.NotEqual((Vector2)level.player.transform.position, (Vector2)level.camera.transform.position);
        Assert.Equal((2, 1), Hearts(level.healthParent));
        // After 1.9 s the flash has ended with the sprite shown; after 2.9 s the shake has ended
        // and the camera is centred on the player again.
        Engine.Run(1.9f);
        Assert.True(sprite.enabled);
        Engine.Run(1f);
        Assert.True(sprite.enabled);
        Assert.Equal((Vector2)level.player.transform.position, (Vector2)level.camera.transform.position);

        // A value above maxHealth is clamped back to 3 by UpdateHealth.
        level.gm.health = 7;
        level.gm.UpdateHealth();
        Assert.Equal(3, level.gm.health);
    }
}
