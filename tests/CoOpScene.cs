/*
 * Builds the co-op level: a canvas with a fade image and animator, two inventory slots, a hidden
 * complete text and pause panel, a camera carrying the game manager, objective manager and shaker,
 * a pause controller and two players, all activated in one call at the end. Every object a test
 * needs is kept in a public field, so tests drive the scene through the returned CoOpScene instead
 * of searching for objects. With generate set, a level generator is also added, using one room for
 * every room kind and start points from LevelScene.StartPositions.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The co-op level scene, built with the example's scene building: a CoOpGameManager on a camera
// not named "Main Camera", two players with their own controls and inventories, objectives, a
// pause menu and, when asked, the level generator.
public class CoOpScene
{
    public GameObject camera, player1, player2, pauseMenu, completeText;
    public CoOpGameManager cgm;
    public ObjectiveManager om;
    public PauseMenu pause;
    public AudioManager audio;
    public Player1Movement move1;
    public Player2Movement move2;
    public LevelGeneration generation;
    public Image fade, slot1, slot2;
    public Animator fadeAnim;

    public static CoOpScene Build(bool generate = false)
    {
        var s = new CoOpScene();
        Transform canvas = LevelScene.Obj("Canvas").transform;
        // The fade image starts fully transparent. The game manager and the pause menu both get
        // this same image and animator, so one fade serves every scene change.
        s.fade = LevelScene.Add<Image>(LevelScene.Obj("Fade", default, canvas), i => i.color = new Color(0, 0, 0, 0));
        s.fadeAnim = LevelScene.Add<Animator>(s.fade.gameObject);
        s.slot1 = LevelScene.Add<Image>(LevelScene.Obj("Slot1", default, canvas));
        s.slot2 = LevelScene.Add<Image>(LevelScene.Obj("Slot2", default, canvas));
        s.completeText = LevelScene.Obj("CompleteText", default, canvas);
        // The complete text and the pause panel start hidden; the exit and the pause controller
        // show them when needed.
        s.completeText.SetActive(false);
        s.pauseMenu = LevelScene.Obj("PauseMenu", default, canvas);
        s.pauseMenu.SetActive(false);
        s.audio = LevelScene.Audio();
        // Text puts a TextMeshPro label under the canvas. Bar makes a bare RectTransform under it,
        // and SetParent's false keeps its local values. The game manager sets the bar's offsetMax
        // to show mana.
        TextMeshProUGUI Text(string name) => LevelScene.Text(canvas, name);
        RectTransform Bar(string name)
        {
            var bar = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            bar.SetParent(canvas, false);
            return bar;
        }

        s.camera = LevelScene.Obj("Camera", new Vector3(0, 0, -10));
        // Each player gets their own coin, max-coin and mana texts, their own health icon parent
        // and their own mana bar. The heart prefabs, particles, timer and fade are shared.
        s.cgm = LevelScene.Add<CoOpGameManager>(s.camera, g =>
        {
            g.p1coinText = Text("P1Coins");
            g.p1maxCoinText = Text("P1MaxCoins");
            g.p1manaText = Text("P1Mana");
            g.p1healthParent = LevelScene.Obj("P1Health", default, canvas).transform;
            g.p1manaFill = Bar("P1ManaFill");
            g.p2coinText = Text("P2Coins");
            g.p2maxCoinText = Text("P2MaxCoins");
            g.p2manaText = Text("P2Mana");
            g.p2healthParent = LevelScene.Obj("P2Health", default, canvas).transform;
            g.p2manaFill = Bar("P2ManaFill");
            g.healthSprite = LevelScene.Prefab(LevelScene.Obj("Heart"));
            g.healthGreySprite = LevelScene.Prefab(LevelScene.Obj("GreyHeart"));
            g.playerParticles = LevelScene.Particles("PlayerParticles");
            g.timerText = Text("Timer");
            g.fade = s.fade;
            g.fadeAnim = s.fadeAnim;
        });
        s.om = LevelScene.Add<ObjectiveManager>(s.camera, o =>
        {
            // A single objective of one enemy kill, so any fact that sets enemiesKilled to 1 or
            // more meets it and lets players through the exit.
            o.objectives = new[] { LevelScene.Objective("Kill enemies", ObjectiveTypes.EnemyKills, 1) };
            o.objectiveText = Text("Objective");
        });
        LevelScene.Add<EZCameraShake.CameraShaker>(s.camera);
        s.pause = LevelScene.Add<PauseMenu>(LevelScene.Obj("Pause"), p => { p.pauseMenu = s.pauseMenu; p.fade = s.fade; p.fadeAnim = s.fadeAnim; });

        // Each player is built with their own movement and inventory types and their own slot, and
        // the movement's OnLanding is passed as a callback. Player 2 is then moved 3 units right
        // so the two bodies do not overlap.
        s.player1 = LevelScene.Player<Player1Movement, P1InventoryManager>("Player1", s.slot1, s.audio, m => m.OnLanding);
        s.player2 = LevelScene.Player<Player2Movement, P2InventoryManager>("Player2", s.slot2, s.audio, m => m.OnLanding);
        s.player2.transform.position = new Vector3(3, 0);
        s.move1 = s.player1.GetComponent<Player1Movement>();
        s.move2 = s.player2.GetComponent<Player2Movement>();
        if (generate)
        {
            // One room is used for every room list, the shop and the mega room, so generation
            // finds it whatever kind it asks for.
            GameObject room = LevelScene.Room("LRTB", 3, s.completeText);
            s.generation = LevelScene.Add<LevelGeneration>(LevelScene.Obj("LevelGeneration"), g =>
            {
                // One start transform is made for each point in StartPositions;
                // GenerationPutsBothPlayersAtStartPositions checks that both players end up on one
                // of them.
                g.startingPositions = System.Array.ConvertAll(LevelScene.StartPositions, p => LevelScene.Obj("Start", p).transform);
                g.LRRooms = g.LRTRooms = g.LRTBRooms = g.LRBRooms = new[] { room };
                g.shop = g.megaRoom = room;
                g.player = s.player1.transform;
                g.player2 = s.player2.transform;
                g.room = LevelScene.Mask(LevelScene.RoomLayer);
                g.moveAmount = 10;
                g.maxX = 35;
                g.minX = g.minY = 5;
            });
        }
        // Activation comes once, after every component field above has been assigned.
        LevelScene.Activate();
        return s;
    }

    /// <summary>
    /// Freezes position and rotation on both bodies so gravity and collisions do not move them. A
    /// fact frees a player again by setting its constraints, as happens for player 2's y in
    /// EachPlayerAnswersOwnControlsAndBlastsWithOwnMana.
    /// </summary>
    public void Stand()
    {
        foreach (GameObject p in new[] { player1, player2 })
            p.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePosition | RigidbodyConstraints2D.FreezeRotation;
    }
}
