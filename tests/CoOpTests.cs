using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

// The co-op level: each player's controls, stats and HUD, and the shared exit, pause and scores.
public class CoOpTests : World
{
    static (int, int) Hearts(Transform parent) => (Count(parent, "Heart(Clone)"), Count(parent, "GreyHeart(Clone)"));

    [Fact]
    public void EachPlayersHudShowsTheirCarriedStatsAndSavesThem()
    {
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
        Assert.Equal(((2, 1), (3, 1)), (Hearts(g.p1healthParent), Hearts(g.p2healthParent)));
        Assert.Equal(-79.8f, g.p1manaFill.offsetMax.x, 3);
        Assert.Equal(-13.3f, g.p2manaFill.offsetMax.x, 3);
        Assert.Matches(new Regex("^[0-5][0-9]:[0-5][0-9]$"), g.timerText.text);
        Assert.Equal((10, 2, 40, 20, 4, 90), (PlayerPrefs.GetInt("P1Money"), PlayerPrefs.GetInt("P1Health"), PlayerPrefs.GetInt("P1Mana"), PlayerPrefs.GetInt("P2Money"), PlayerPrefs.GetInt("P2MaxHealth"), PlayerPrefs.GetInt("P2Mana")));
    }

    [Fact]
    public void EachPlayerAnswersOwnControlsAndBlastsWithOwnMana()
    {
        CoOpScene s = CoOpScene.Build();
        Tilemap floor = Ground(Vector3.zero, LevelScene.ExplodableLayer, -5, 8, -1);
        s.Stand();
        s.player1.transform.position = new Vector3(0.5f, 0.05f);
        s.player2.transform.position = new Vector3(3.5f, 0.05f);
        Engine.Frame();
        s.player2.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
        Input.Hold("Horizontal2", 1);
        Engine.Run(0.3f);
        Input.Release("Horizontal2");
        Assert.True(s.player2.transform.position.x > 4f);
        Assert.Equal(0.5f, s.player1.transform.position.x);

        s.player2.transform.position = new Vector3(3.5f, 0.05f);
        Input.Press("Attack2");
        Engine.Run(0.5f);
        Assert.Equal((100f, 80f), (s.cgm.p1mana, s.cgm.p2mana));
        Assert.Null(floor.GetTile(new Vector3Int(3, -1, 0)));
        Assert.NotNull(floor.GetTile(new Vector3Int(0, -1, 0)));
        Input.Press("Attack");
        Engine.Run(0.5f);
        Assert.Equal((80f, 80f), (s.cgm.p1mana, s.cgm.p2mana));
        Assert.Null(floor.GetTile(new Vector3Int(0, -1, 0)));

        s.player1.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
        s.player1.transform.position = new Vector3(-2.5f, 0.05f);
        Input.Press("Jump2");
        Frames(2);
        Assert.True(s.player2.GetComponent<Animator>().GetBool("IsJumping"));
        Assert.False(s.player1.GetComponent<Animator>().GetBool("IsJumping"));
        Input.Press("Jump");
        Frames(2);
        Assert.True(s.player1.GetComponent<Rigidbody2D>().velocity.y > 5f);
    }

    [Fact]
    public void EachPlayerPicksUpDropsAndBuysWithOwnInventoryAndCoins()
    {
        CoOpScene s = CoOpScene.Build();
        s.Stand();
        Talisman("jump_talisman", new Vector3(4, 0));
        Engine.Frame();
        Input.Press("Pickup2");
        Engine.Frame();
        Assert.Equal("jump_talisman", s.slot2.sprite.name);
        Assert.Equal((6f, 8f), (s.player1.GetComponent<CharacterController2D>().jumpVector.y, s.player2.GetComponent<CharacterController2D>().jumpVector.y));
        Input.Press("Drop");
        Engine.Frame();
        Assert.Equal("jump_talisman", s.slot2.sprite.name);
        Input.Press("Drop2");
        Engine.Frame();
        Assert.Equal(("empty", 6f), (s.slot2.sprite.name, s.player2.GetComponent<CharacterController2D>().jumpVector.y));

        GameObject item = Potion(Stats.Health, 1, new Vector3(40, 40));
        Engine.MakePrefab(item);
        Table table = Shop(new Vector3(3, 0.8f), item);
        s.cgm.p1money = s.cgm.p2money = table.cost + 10;
        Input.Press("Purchase");
        Engine.Frame();
        Assert.Equal((table.cost + 10, 3), (s.cgm.p1money, table.transform.childCount));
        Input.Press("Purchase2");
        Engine.Frame();
        Assert.Equal((table.cost + 10, 10, 0), (s.cgm.p1money, s.cgm.p2money, table.transform.childCount));
    }
}
