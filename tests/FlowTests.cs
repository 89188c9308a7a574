/*
 * Builds the single-player level with the player frozen in place, then checks objectives, the
 * exit, death, pausing, saving and the score screen through static GameStats, PlayerPrefs and the
 * index of the loaded scene. Manager adds an extra ObjectiveManager with its own text, so one fact
 * can compare several objective lists against the same game manager counters. Scene changes are
 * checked by playing the fade with PlayFade and reading LoadedScene two frames later.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Objectives, the exit, death, pause, saving and the score screen of the single-player game.
public class FlowTests : World
{
    readonly LevelScene level;

    public FlowTests()
    {
        level = LevelScene.Build(false);
        level.body.constraints = RigidbodyConstraints2D.FreezePosition | RigidbodyConstraints2D.FreezeRotation;
    }

    ObjectiveManager Manager(params Objective[] objectives)
    {
        var text = LevelScene.Text(LevelScene.Obj("Text").transform, "Objective");
        ObjectiveManager om = LevelScene.Add<ObjectiveManager>(LevelScene.Obj("Objectives"), o => { o.objectives = objectives; o.objectiveText = text; });
        LevelScene.Activate();
        return om;
    }

    [Fact]
    public void EachObjectiveIsMetByItsOwnCountAndAnImpossibleMegaKillIsReplaced()
    {
        // Each objective asks for a count of 2 and is named after its type, so its text reads like
        // "EnemyKills 0/2".
        Objective Make(ObjectiveTypes type) => LevelScene.Objective(type.ToString(), type, 2);
        Objective mega = Make(ObjectiveTypes.MegaEnemyKills);
        ObjectiveManager kills = Manager(Make(ObjectiveTypes.EnemyKills)), megas = Manager(mega, mega, mega, mega, mega);
        ObjectiveManager coins = Manager(Make(ObjectiveTypes.CoinsCollected)), chests = Manager(Make(ObjectiveTypes.ChestsOpened));
        // With no object tagged Mega, a mega-kill objective gives way to the fifth.
        ObjectiveManager replaced = Manager(mega, mega, mega, mega, Make(ObjectiveTypes.ChestsOpened));
        Engine.Run(0.6f);
        Assert.Equal(("EnemyKills 0/2", "MegaEnemyKills 0/2", "ChestsOpened 0/2"), (kills.objectiveText.text, megas.objectiveText.text, replaced.objectiveText.text));

        // Two kills meet EnemyKills, but one mega kill does not meet 2, and 2 coins meet
        // CoinsCollected. The chest count is set on the chests manager only, so the replaced
        // ChestsOpened objective stays unmet.
        level.gm.enemiesKilled = 2;
        level.gm.megaEnemiesKilled = 1;
        level.gm.moneyCollected = 2;
        chests.chestsOpened = 2;
        Engine.Frame();
        Assert.Equal((true, false, true, true, false), (kills.allowExit, megas.allowExit, coins.allowExit, chests.allowExit, replaced.allowExit));
        Assert.Equal("CoinsCollected 2/2", coins.objectiveText.text);
    }

    [Fact]
    public void TheExitAsksForTheObjectiveThenScoresSavesAndLeadsToTheScoreScreen()
    {
        level.om.objectives = new[] { LevelScene.Objective("Kill enemies", ObjectiveTypes.EnemyKills, 2) };
        GameObject exit = LevelScene.Obj("Exit", new Vector3(10, 0));
        LevelScene.Add<BoxCollider2D>(exit, c => c.isTrigger = true);
        LevelScene.Add<Exit>(exit, e => e.completeText = level.completeText);
        LevelScene.Activate();
        // This is the money carried into the level; it is set before the first frame.
        GameStats.Money = 100;
        Engine.Frame();
        Assert.Equal("Kill enemies 0/2", level.objectiveText.text);
        level.player.transform.position = exit.transform.position;
        // Reaching the exit with the objective unmet shows the complete text, and stepping away
        // hides it again.
        Engine.Frame();
        Assert.True(level.completeText.activeSelf);
        level.player.transform.position = Vector3.zero;
        Engine.Frame();
        Assert.False(level.completeText.activeSelf);

        level.gm.enemiesKilled = 2;
        level.gm.megaEnemiesKilled = 1;
        // Money is 100 carried + 30 − 50 = 80, which is saved under Money.
        level.gm.AddCoins(30);
        level.gm.AddCoins(-50);
        level.gm.health = 2;
        level.player.transform.position = exit.transform.position;
        Engine.Frame();
        Assert.Equal((2, 2), (GameStats.LevelNumber, PlayerPrefs.GetInt("LevelNumber")));
        // Two kills with one mega kill give 140, and health 2 gives 100, 50 a point. The time
        // score is near 300 for a quick finish, and Score is 140 + 100 + time.
        Assert.Equal((140, 100), (GameStats.EnemyKillsScore, GameStats.HealthLeftScore));
        Assert.InRange(GameStats.TimeTakenScore, 295, 300);
        Assert.Equal(240 + GameStats.TimeTakenScore, GameStats.Score);
        Assert.Equal((80, 2), (GameStats.Money, GameStats.Health));
        Assert.Equal((GameStats.Score, 80), (PlayerPrefs.GetInt("Score"), PlayerPrefs.GetInt("Money")));
        PlayFade(level.fadeAnim, level.fade);
        Frames(2);
        Assert.Equal(2, LoadedScene());
    }

    [Fact]
    public void AtZeroHealthThePlayerIsHiddenAndTheGameOverSceneFollows()
    {
        Engine.Frame();
        // Health is set to 0 only after the first frame.
        level.gm.health = 0;
        var errors = Errors();
        Frames(2);
        Assert.Equal("", errors.ToString());
        Assert.False(level.player.activeSelf);
        // The player is hidden, its particles are spawned and the timer stops.
        Assert.NotNull(GameObject.Find("PlayerParticles(Clone)"));
        Assert.False(level.gm.timer.IsRunning);
        PlayFade(level.fadeAnim, level.fade);
        Frames(2);
        Assert.Equal(3, LoadedScene());
    }

    [Fact]
    public void CancelPausesAndResumesAndChangeSceneLeavesThroughTheFade()
    {
        GameObject panel = LevelScene.Obj("PauseMenu", default, level.fade.transform.parent);
        panel.SetActive(false);
        PauseMenu pause = LevelScene.Add<PauseMenu>(LevelScene.Obj("Pause"), p => { p.pauseMenu = panel; p.fade = level.fade; p.fadeAnim = level.fadeAnim; });
        LevelScene.Activate();
        Engine.Frame();
        // The pause is checked twice: once resumed by a second Cancel and once by Continue.
        foreach (System.Action resume in new System.Action[] { () => Input.Press("Cancel"), pause.Continue })
        {
            Input.Press("Cancel");
            Engine.Frame();
            // While paused: the panel is shown, the time scale is 0, the timer is stopped, the
            // controller and movement are off, and the pause sound has played.
            Assert.Equal((true, 0f, false), (panel.activeSelf, Time.timeScale, level.gm.timer.IsRunning));
            Assert.False(level.controller.enabled || level.pm.enabled);
            Assert.True(GameStats.IsPaused && Played(level.audio, "Pause"));
            resume();
            Engine.Frame();
            Assert.Equal((false, 1f, true), (panel.activeSelf, Time.timeScale, level.gm.timer.IsRunning));
            Assert.True(level.controller.enabled && level.pm.enabled);
            Assert.False(GameStats.IsPaused);
        }

        Input.Press("Cancel");
        Engine.Frame();
        // ChangeScene from a paused game restores a time scale of 1 and plays a click before the
        // fade leads to scene 4.
        pause.ChangeScene(4);
        Assert.Equal((1f, true), (Time.timeScale, Played(level.audio, "Click")));
        PlayFade(level.fadeAnim, level.fade);
        Frames(2);
        Assert.Equal(4, LoadedScene());

        // The scene loaded next starts unpaused: its first Cancel pauses.
        LevelScene next = LevelScene.Build(false);
        GameObject nextPanel = LevelScene.Obj("PauseMenu");
        LevelScene.Add<PauseMenu>(LevelScene.Obj("Pause"), p => p.pauseMenu = nextPanel);
        LevelScene.Activate();
        Engine.Frame();
        Input.Press("Cancel");
        Engine.Frame();
        Assert.True(nextPanel.activeSelf && GameStats.IsPaused && !next.controller.enabled);
    }

    [Fact]
    public void SavedStatsLoadBackAndANewGameStartsFresh()
    {
        Engine.Frame();
        // Each saved stat differs from its reset value, so LoadStats can be told apart from
        // ResetStats.
        GameStats.LevelNumber = 4;
        GameStats.Score = 900;
        GameStats.Money = 77;
        GameStats.MaxMoney = 400;
        GameStats.Health = 2;
        GameStats.MaxHealth = 5;
        GameStats.Mana = 60;
        GameStats.MaxMana = 150;
        level.gm.SaveStats();
        GameStats.ResetStats();
        // ResetStats gives level 1, score 0, money 0, health 3 of 3, and mana 100 of 100.
        Assert.Equal((1, 0, 0, 3, 3, 100, 100), (GameStats.LevelNumber, GameStats.Score, GameStats.Money, GameStats.Health, GameStats.MaxHealth, GameStats.Mana, GameStats.MaxMana));
        level.gm.LoadStats();
        Assert.Equal((4, 900, 77, 400, 2, 5, 60, 150), (GameStats.LevelNumber, GameStats.Score, GameStats.Money, GameStats.MaxMoney, GameStats.Health, GameStats.MaxHealth, GameStats.Mana, GameStats.MaxMana));
    }

    [Fact]
    public void TheScoreScreenShowsThePartsThenTheScoreAndLeadsToTheNextLevel()
    {
        // The parts are shown first and total 60 + 150 + 200 = 410. About 2 seconds later the Hit
        // sound plays and the total switches to Score, 1000.
        GameStats.EnemyKillsScore = 60;
        GameStats.TimeTakenScore = 200;
        GameStats.HealthLeftScore = 150;
        GameStats.Score = 1000;
        Engine.Frame();
        // A saved LevelNumber of 3 shows as LEVEL 2 COMPLETED.
        PlayerPrefs.SetInt("LevelNumber", 3);
        Transform canvas = LevelScene.Obj("Scores").transform;
        UpdateScores scores = LevelScene.Add<UpdateScores>(LevelScene.Obj("ScoreScreen"), s =>
        {
            s.enemiesText = LevelScene.Text(canvas, "Enemies");
            s.healthText = LevelScene.Text(canvas, "Health");
            s.timeText = LevelScene.Text(canvas, "Time");
            s.totalText = LevelScene.Text(canvas, "Total");
            s.levelText = LevelScene.Text(canvas, "Level");
            s.fade = level.fade;
            s.fadeAnim = level.fadeAnim;
        });
        LevelScene.Activate();
        Engine.Frame();
        Assert.Equal(("60", "150", "200", "410", "LEVEL 2 COMPLETED"), (scores.enemiesText.text, scores.healthText.text, scores.timeText.text, scores.totalText.text, scores.levelText.text));
        Engine.Run(1.9f);
        Assert.Equal("410", scores.totalText.text);
        Assert.True(Engine.RunUntil(() => Played(level.audio, "Hit"), 0.2f));
        Assert.Equal("1000", scores.totalText.text);

        scores.NextLevel();
        PlayFade(level.fadeAnim, level.fade);
        Frames(2);
        Assert.Equal(1, LoadedScene());
    }
}
