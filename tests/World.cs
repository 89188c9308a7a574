using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Shared test setup: a fresh world per test, and the level's pickups and ground as its rooms
// hold them.
public abstract class World
{
    protected World()
    {
        Engine.Reset();
        GameStats.ResetStats();
        Player1Stats.ResetStats();
        Player2Stats.ResetStats();
        GameStats.IsPaused = Player1Stats.IsPaused = Player2Stats.IsPaused = false;
        GameStats.MaxMoney = Player1Stats.MaxMoney = Player2Stats.MaxMoney = 250;
        UnityEngine.Random.InitState(1);
    }

    protected static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            Engine.Frame();
    }

    protected static bool Played(AudioManager audio, string sound) => audio.sounds.First(s => s.name == sound).source.isPlaying;

    protected static int Count(Transform parent, string name) =>
        Enumerable.Range(0, parent.childCount).Count(i => parent.GetChild(i).name == name);

    protected static (int, int) Hearts(Transform parent) => (Count(parent, "Heart(Clone)"), Count(parent, "GreyHeart(Clone)"));

    // The host's part of the fade animation: once asked to fade, the image ends fully opaque.
    protected static void PlayFade(Animator anim, UnityEngine.UI.Image fade)
    {
        Assert.True(anim.GetBool("Fade"));
        fade.color = new Color(0, 0, 0, 1);
    }

    // Collects what the stand-in reports of exceptions thrown in the scripts.
    protected static System.IO.StringWriter Errors()
    {
        var errors = new System.IO.StringWriter();
        Console.SetError(errors);
        return errors;
    }

    protected static int LoadedScene() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;

    protected static Tilemap Ground(Vector3 origin, int layer, int fromX, int toX, int y = 0)
    {
        GameObject go = LevelScene.Obj("Ground", origin);
        go.layer = layer;
        Tilemap map = LevelScene.Add<Tilemap>(go);
        for (int x = fromX; x <= toX; x++)
            map.SetTile(new Vector3Int(x, y, 0), LevelScene.Tile);
        LevelScene.Add<TilemapCollider2D>(go);
        LevelScene.Activate();
        return map;
    }

    // A pickup or an enemy as the rooms hold it: a body with a child that carries the trigger, the
    // sprite and the script.
    protected static (GameObject root, T script) Spawn<T>(string name, Vector3 at, int layer = 0, Action<T> set = null) where T : Component
    {
        GameObject root = LevelScene.Obj(name, at);
        LevelScene.Add<Rigidbody2D>(root, b => b.bodyType = RigidbodyType2D.Kinematic);
        GameObject child = LevelScene.Obj(name + "Body", default, root.transform);
        child.layer = layer;
        LevelScene.Add<BoxCollider2D>(child, c => c.isTrigger = true);
        LevelScene.Add<SpriteRenderer>(child, s => s.sprite = LevelScene.Sprite(name));
        T script = LevelScene.Add(child, set);
        LevelScene.Activate();
        return (root, script);
    }

    protected static GameObject Potion(Stats stats, int amount, Vector3 at, float costMultiplier = 1f) =>
        Spawn<HealthPotion>("potion", at, 0, p =>
        {
            p.stats = stats;
            p.amountToEffect = amount;
            p.costMultiplier = costMultiplier;
            p.particles = LevelScene.Particles("PotionParticles");
        }).root;

    // A talisman: an item on the items layer with a cost but no effect on touch.
    protected static GameObject Talisman(string sprite, Vector3 at) =>
        Spawn<HealthPotion>(sprite, at, LevelScene.ItemLayer, p => p.costMultiplier = 2f).root;

    // Three drop prefabs, tagged Loot, their colliders off until dropped.
    protected static GameObject[] Drops() => System.Array.ConvertAll(new[] { "drop0", "drop1", "drop2" }, name =>
    {
        GameObject drop = LevelScene.Obj(name);
        drop.tag = "Loot";
        LevelScene.Add<Rigidbody2D>(drop);
        LevelScene.Add<BoxCollider2D>(LevelScene.Obj("Body", default, drop.transform), c => c.enabled = false);
        return LevelScene.Prefab(drop);
    });

    // A shop table that survived its own Awake: the item's display, the price and the counter
    // the player stands under.
    protected static Table Shop(Vector3 at, GameObject item) => Survivor(() =>
    {
        GameObject t = LevelScene.Obj("Table", at);
        Transform display = LevelScene.Obj("Display", default, t.transform).transform;
        var price = LevelScene.Text(t.transform, "Price");
        GameObject counter = LevelScene.Obj("Counter", default, t.transform);
        counter.layer = LevelScene.ShopLayer;
        LevelScene.Add<BoxCollider2D>(counter, c => c.size = new Vector2(2, 1));
        LevelScene.Add<Table>(t, x => { x.purchasableItems = new[] { item }; x.parent = display; x.costText = price; });
        LevelScene.Activate();
        return t;
    }).GetComponent<Table>();

    // A ceiling monster hanging from a ceiling four units up, with its bait; one frame has run.
    protected static (GameObject monster, GameObject bait, Tilemap ceiling) CeilingMonster(int x)
    {
        Tilemap ceiling = Ground(Vector3.zero, LevelScene.GroundLayer, x - 3, x + 3, 4);
        GameObject root = LevelScene.Obj("CeilingMonster", new Vector3(x + 0.5f, 2));
        Transform baitPos = LevelScene.Obj("BaitPos", new Vector3(0, -2), root.transform).transform;
        GameObject child = LevelScene.Obj("Grab", new Vector3(0, -1), root.transform);
        LevelScene.Add<BoxCollider2D>(child, c => c.isTrigger = true);
        LevelScene.Add<CeilingMonster>(child, m =>
        {
            m.drops = Drops();
            m.baitPos = baitPos;
            m.distance = 2;
            m.walls = LevelScene.Mask(LevelScene.GroundLayer);
            m.particles = LevelScene.Particles("MonsterParticles");
        });
        LevelScene.Activate();
        Engine.Frame();
        return (root, GameObject.FindGameObjectWithTag("Loot"), ceiling);
    }

    // Builds objects until one survives its own Start; some remove themselves at random.
    protected static GameObject Survivor(Func<GameObject> make)
    {
        for (int i = 0; i < 50; i++)
        {
            GameObject go = make();
            Engine.Frame();
            if (go != null)
                return go;
        }
        throw new Exception("none survived");
    }
}
