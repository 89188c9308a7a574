using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

// The single-player level scene as the editor would hold it, built in code. Objects stay inactive
// while their fields are set and wake together in Activate, as a loaded scene does.
public class LevelScene
{
    public const int PlayerLayer = 8, GroundLayer = 9, ExplodableLayer = 10, RoomLayer = 11, LadderLayer = 12, ShopLayer = 13, ItemLayer = 14;
    public static readonly string[] Sounds = { "Coin", "Open", "Pickup", "Drop", "Explosion", "Jump", "Walk", "PlayerHit", "EnemyHit", "Click", "Pause", "Hit" };
    public static readonly Vector3[] StartPositions = { new Vector3(5, 35), new Vector3(15, 35), new Vector3(25, 35), new Vector3(35, 35) };

    static readonly List<GameObject> pending = new List<GameObject>();

    public GameObject camera, player, completeText;
    public GameManager gm;
    public ObjectiveManager om;
    public PlayerMovement pm;
    public CharacterController2D controller;
    public InventoryManager im;
    public Rigidbody2D body;
    public AudioManager audio;
    public LevelGeneration generation;
    public TextMeshProUGUI coinText, maxCoinText, manaText, timerText, objectiveText;
    public Transform healthParent;
    public RectTransform manaFill;
    public Image fade, slot;
    public Animator fadeAnim;
    public Objective[] objectives;

    public static int Mask(params int[] layers)
    {
        int mask = 0;
        foreach (int layer in layers)
            mask |= 1 << layer;
        return mask;
    }

    // A root object waits inactive for Activate; a child is built under its parent.
    public static GameObject Obj(string name, Vector3 position = default, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        else
        {
            go.SetActive(false);
            pending.Add(go);
        }
        go.transform.localPosition = position;
        return go;
    }

    public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        T component = go.AddComponent<T>();
        set?.Invoke(component);
        return component;
    }

    // Turns a finished root object into a prefab asset.
    public static GameObject Prefab(GameObject go)
    {
        pending.Remove(go);
        Engine.MakePrefab(go);
        go.SetActive(true);
        return go;
    }

    public static void Activate()
    {
        foreach (GameObject go in pending.ToArray())
            go.SetActive(true);
        pending.Clear();
    }

    public static TextMeshProUGUI Text(Transform canvas, string name) => Add<TextMeshProUGUI>(Obj(name, default, canvas));
    public static readonly TileBase Tile = ScriptableObject.CreateInstance<TileBase>();

    public static Sprite Sprite(string name) => new Sprite { name = name };
    public static GameObject Particles(string name) => Prefab(Obj(name));

    public static AudioManager Audio()
    {
        var group = new AudioMixerGroup { name = "SFX" };
        return Add<AudioManager>(Obj("AudioManager"), a =>
        {
            a.sfxMixer = group;
            a.sounds = Array.ConvertAll(Sounds, n => new Sound { name = n, clip = new AudioClip { name = n }, volume = 0.8f, pitch = 1f });
        });
    }

    public static Objective Objective(string text, ObjectiveTypes type, int target)
    {
        Objective o = ScriptableObject.CreateInstance<Objective>();
        o.objectiveText = text;
        o.objectiveType = type;
        o.target = target;
        return o;
    }

    // A player as the level holds it: body, collider, sprite, animator, controller with its check
    // points, movement and inventory. Movement fields are set by name, so the co-op players'
    // scripts take the same scene data.
    public static GameObject Player<TMove, TInventory>(string name, Image slot, AudioManager audio, Func<TMove, UnityAction> onLanding)
        where TMove : MonoBehaviour where TInventory : MonoBehaviour
    {
        GameObject p = Obj(name);
        p.tag = "Player";
        p.layer = PlayerLayer;
        Add<Rigidbody2D>(p, b => b.constraints = RigidbodyConstraints2D.FreezeRotation);
        Add<BoxCollider2D>(p, c => c.size = new Vector2(0.8f, 1f));
        Add<SpriteRenderer>(p, s => s.sprite = Sprite(name));
        Animator animator = Add<Animator>(p);
        int ground = Mask(GroundLayer, ExplodableLayer);
        var controller = Add<CharacterController2D>(p, c =>
        {
            Engine.SetSerialized(c, "m_WhatIsGround", (LayerMask)ground);
            Engine.SetSerialized(c, "m_WhatIsWall", (LayerMask)ground);
            Engine.SetSerialized(c, "m_GroundCheck", Obj("GroundCheck", new Vector3(0, -0.55f), p.transform).transform);
            Engine.SetSerialized(c, "m_CeilingCheck", Obj("CeilingCheck", new Vector3(0, 0.55f), p.transform).transform);
            Engine.SetSerialized(c, "m_LeftWallCheck", Obj("LeftWallCheck", new Vector3(-0.45f, 0), p.transform).transform);
            Engine.SetSerialized(c, "m_RightWallCheck", Obj("RightWallCheck", new Vector3(0.45f, 0), p.transform).transform);
            c.jumpVector = new Vector2(0, 6);
            c.wallJumpClimb = new Vector2(0, 7);
            c.wallJumpOff = new Vector2(4, 4);
            c.wallLeap = new Vector2(7, 6);
            c.OnLandEvent = new UnityEvent();
        });
        TInventory inventory = Add<TInventory>(p, i =>
        {
            Engine.SetSerialized(i, "inventoryImage", slot);
            Engine.SetSerialized(i, "empty", Sprite("empty"));
        });
        TMove move = Add<TMove>(p, m =>
        {
            Engine.SetSerialized(m, "controller", controller);
            Engine.SetSerialized(m, "im", inventory);
            Engine.SetSerialized(m, "animator", animator);
            Engine.SetSerialized(m, "am", audio);
            Engine.SetSerialized(m, "walkParticles", Obj("WalkParticles", default, p.transform));
            Engine.SetSerialized(m, "brickParticles", Particles("BrickParticles"));
            Engine.SetSerialized(m, "eKey", Obj("EKey", new Vector3(0, 1), p.transform));
            Engine.SetSerialized(m, "bKey", Obj("BKey", new Vector3(0, 1), p.transform));
            Engine.SetSerialized(m, "distance", 1f);
            Engine.SetSerialized(m, "manaCost", 20);
            Engine.SetSerialized(m, "ladder", (LayerMask)Mask(LadderLayer));
            Engine.SetSerialized(m, "explodable", (LayerMask)Mask(ExplodableLayer));
            Engine.SetSerialized(m, "shop", (LayerMask)Mask(ShopLayer));
            Engine.SetSerialized(m, "items", (LayerMask)Mask(ItemLayer));
        });
        controller.OnLandEvent.AddListener(onLanding(move));
        return p;
    }

    // A generator room: a box on the room layer, its RoomType, a floor through its middle and an
    // inactive exit.
    public static GameObject Room(string name, int type, GameObject completeText)
    {
        GameObject room = Obj(name);
        room.layer = RoomLayer;
        Add<BoxCollider2D>(room, c => c.size = new Vector2(9, 9));
        Add<RoomType>(room, r => r.type = type);
        GameObject floor = Obj("Floor", default, room.transform);
        floor.layer = GroundLayer;
        Tilemap tiles = Add<Tilemap>(floor);
        for (int x = -5; x < 5; x++)
            tiles.SetTile(new Vector3Int(x, -1, 0), Tile);
        Add<TilemapCollider2D>(floor);
        GameObject exit = Obj("Exit", new Vector3(0, -3), room.transform);
        exit.tag = "Exit";
        Add<BoxCollider2D>(exit, c => c.isTrigger = true);
        Add<Exit>(exit, e => e.completeText = completeText);
        exit.SetActive(false);
        return Prefab(room);
    }

    public static LevelScene Build(bool generate = true)
    {
        var s = new LevelScene();
        GameObject canvas = Obj("Canvas");
        s.coinText = Text(canvas.transform, "Coins");
        s.maxCoinText = Text(canvas.transform, "MaxCoins");
        s.manaText = Text(canvas.transform, "Mana");
        s.timerText = Text(canvas.transform, "Timer");
        s.objectiveText = Text(canvas.transform, "Objective");
        s.healthParent = Obj("Health", default, canvas.transform).transform;
        s.manaFill = new GameObject("ManaFill", typeof(RectTransform)).GetComponent<RectTransform>();
        s.manaFill.SetParent(canvas.transform, false);
        s.fade = Add<Image>(Obj("Fade", default, canvas.transform), i => i.color = new Color(0, 0, 0, 0));
        s.fadeAnim = Add<Animator>(s.fade.gameObject);
        s.slot = Add<Image>(Obj("Slot", default, canvas.transform));
        s.completeText = Obj("CompleteText", default, canvas.transform);
        Text(s.completeText.transform, "Label").text = "Complete the objective first";
        s.completeText.SetActive(false);
        s.audio = Audio();

        s.objectives = new[]
        {
            Objective("Kill enemies", ObjectiveTypes.EnemyKills, 3),
            Objective("Kill mega enemies", ObjectiveTypes.MegaEnemyKills, 1),
            Objective("Collect coins", ObjectiveTypes.CoinsCollected, 100),
            Objective("Open chests", ObjectiveTypes.ChestsOpened, 2),
            Objective("Kill enemies", ObjectiveTypes.EnemyKills, 5),
        };
        s.camera = Obj("Main Camera", new Vector3(0, 0, -10));
        s.gm = Add<GameManager>(s.camera, g =>
        {
            g.coinText = s.coinText;
            g.maxCoinText = s.maxCoinText;
            g.manaText = s.manaText;
            g.timerText = s.timerText;
            g.healthParent = s.healthParent;
            g.healthSprite = Prefab(Add<Image>(Obj("Heart")).gameObject);
            g.healthGreySprite = Prefab(Add<Image>(Obj("GreyHeart")).gameObject);
            g.manaFill = s.manaFill;
            g.playerParticles = Particles("PlayerParticles");
            g.fade = s.fade;
            g.fadeAnim = s.fadeAnim;
        });
        s.om = Add<ObjectiveManager>(s.camera, o =>
        {
            o.objectives = s.objectives;
            o.objectiveText = s.objectiveText;
        });
        Add<FollowPlayer>(s.camera);
        Add<EZCameraShake.CameraShaker>(s.camera);

        s.player = Player<PlayerMovement, InventoryManager>("Player", s.slot, s.audio, m => m.OnLanding);
        s.pm = s.player.GetComponent<PlayerMovement>();
        s.controller = s.player.GetComponent<CharacterController2D>();
        s.im = s.player.GetComponent<InventoryManager>();
        s.body = s.player.GetComponent<Rigidbody2D>();

        if (generate)
        {
            GameObject lr = Room("LR", 1, s.completeText), lrt = Room("LRT", 2, s.completeText);
            GameObject lrtb = Room("LRTB", 3, s.completeText), lrb = Room("LRB", 4, s.completeText);
            s.generation = Add<LevelGeneration>(Obj("LevelGeneration"), g =>
            {
                g.startingPositions = Array.ConvertAll(StartPositions, p => Obj("Start", p).transform);
                g.LRRooms = new[] { lr };
                g.LRTRooms = new[] { lrt };
                g.LRTBRooms = new[] { lrtb };
                g.LRBRooms = new[] { lrb };
                g.shop = Room("Shop", 4, s.completeText);
                g.megaRoom = Room("Mega", 4, s.completeText);
                g.player = s.player.transform;
                g.room = Mask(RoomLayer);
                g.moveAmount = 10;
                g.minX = 5;
                g.maxX = 35;
                g.minY = 5;
            });
            for (int x = 5; x < 40; x += 10)
                for (int y = 5; y < 40; y += 10)
                    Add<SpawnRooms>(Obj("SpawnRoom", new Vector3(x, y)), r =>
                    {
                        r.room = Mask(RoomLayer);
                        r.levelGen = s.generation;
                    });
        }
        Activate();
        return s;
    }
}
