/*
 * Tests for the menu screens: scene loading behind a fade, quitting, the settings menu and the
 * start-up settings loader, the five-row local leaderboard, the name filter, and the audio manager
 * with its persistent music object. Every test starts from the constructor's AudioManager, because
 * clicks and other sounds are checked through it. Components are added with LevelScene.Add and
 * take effect only after LevelScene.Activate and a frame, so each test keeps that order before
 * asserting. Saved values go through PlayerPrefs, and the expected defaults are 0.75 volume,
 * fullscreen on, quality 2 and the 1920 x 1080 resolution.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

// The menus, settings, leaderboard, name filter and sounds.
public class MenuTests : World
{
    /// <summary>
    /// Created fresh for each test, because xUnit builds a new class instance for every test.
    /// </summary>
    readonly AudioManager audio;

    public MenuTests()
    {
        audio = LevelScene.Audio();
        LevelScene.Activate();
    }

    [Fact]
    public void TheMainMenuLoadsASceneOnceTheFadeIsFullAndQuits()
    {
        // The fade starts fully transparent; LoadScene must wait for it to become opaque.
        Image fade = LevelScene.Add<Image>(LevelScene.Obj("Fade"), i => i.color = new Color(0, 0, 0, 0));
        Animator anim = LevelScene.Add<Animator>(fade.gameObject);
        MenuManager menu = LevelScene.Add<MenuManager>(LevelScene.Obj("Menu"), m => { m.fade = fade; m.fadeAnim = anim; });
        LevelScene.Activate();
        Engine.Frame();
        // The click plays at once, but after three frames the scene index is still 0 because the
        // fade has not finished.
        menu.LoadScene(5);
        Assert.True(Played(audio, "Click"));
        Frames(3);
        Assert.Equal(0, LoadedScene());
        // Only after the fade animation runs to full colour does the requested scene 5 load.
        PlayFade(anim, fade);
        Frames(2);
        Assert.Equal(5, LoadedScene());

        bool quit = false;
        System.Action onQuit = () => quit = true;
        // The handler is removed straight after Quit so it cannot affect other tests.
        Application.quitting += onQuit;
        menu.Quit();
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    (Settings settings, AudioMixer music, AudioMixer sfx) SettingsMenu()
    {
        // Builds a settings menu with two fresh mixers and its sliders, toggle and dropdowns, then
        // activates it and runs a frame so its start-up code fills the controls from the saved
        // values.
        AudioMixer music = new AudioMixer(), sfx = new AudioMixer();
        Transform canvas = LevelScene.Obj("Settings").transform;
        Settings settings = LevelScene.Add<Settings>(LevelScene.Obj("SettingsMenu"), s =>
        {
            s.musicMixer = music;
            s.sfxMixer = sfx;
            s.musicSlider = LevelScene.Add<Slider>(LevelScene.Obj("Music", default, canvas));
            s.sfxSlider = LevelScene.Add<Slider>(LevelScene.Obj("SFX", default, canvas));
            s.fullscreenToggle = LevelScene.Add<Toggle>(LevelScene.Obj("Fullscreen", default, canvas));
            s.graphicsDropdown = LevelScene.Add<TMP_Dropdown>(LevelScene.Obj("Graphics", default, canvas));
            // Four quality names, so the saved quality index of 2 selects "High".
            s.graphicsDropdown.AddOptions(new System.Collections.Generic.List<string> { "Low", "Medium", "High", "Ultra" });
            s.resolutionDropdown = LevelScene.Add<TMP_Dropdown>(LevelScene.Obj("Resolution", default, canvas));
        });
        LevelScene.Activate();
        Engine.Frame();
        return (settings, music, sfx);
    }

    [Fact]
    public void TheSettingsMenuShowsTheSavedValuesWithinTheDisplaysResolutions()
    {
        var (settings, _, _) = SettingsMenu();
        Assert.Equal((0.75f, 0.75f, true, 2), (settings.musicSlider.value, settings.sfxSlider.value, settings.fullscreenToggle.isOn, settings.graphicsDropdown.value));
        // Only the three resolutions listed here are offered, and with nothing saved the last one,
        // index 2, is selected and shown as the caption.
        Assert.Equal(new[] { "1280 x 720", "1600 x 900", "1920 x 1080" }, settings.resolutionDropdown.options.ConvertAll(o => o.text));
        Assert.Equal((2, "1920 x 1080"), (settings.resolutionDropdown.value, settings.resolutionDropdown.captionText));

        // After a reset the saved values are written before the menu is rebuilt, so the menu must
        // read them: resolution 1, windowed and music at 0.2.
        Engine.Reset();
        PlayerPrefs.SetInt("ResolutionIndex", 1);
        PlayerPrefs.SetInt("Fullscreen", 0);
        PlayerPrefs.SetFloat("MusicVolume", 0.2f);
        // The audio manager is rebuilt because Reset cleared it.
        LevelScene.Audio();
        (settings, _, _) = SettingsMenu();
        Assert.Equal((1, false, 0.2f), (settings.resolutionDropdown.value, settings.fullscreenToggle.isOn, settings.musicSlider.value));
    }

    [Fact]
    public void SettingsChangesAreSavedAndApplied()
    {
        var (settings, music, sfx) = SettingsMenu();
        settings.SetMusicVolume(0.5f);
        settings.SetSFXVolume(1f);
        music.GetFloat("MusicVolume", out float db);
        sfx.GetFloat("SFXVolume", out float sfxDb);
        // Volume is stored as decibels, 20 * log10(v): 0.5 gives -6.0206 dB and 1 gives 0 dB,
        // while PlayerPrefs keeps the slider value itself.
        Assert.Equal(-6.0206f, db, 3);
        Assert.Equal(0f, sfxDb, 3);
        Assert.Equal((0.5f, 1f), (PlayerPrefs.GetFloat("MusicVolume"), PlayerPrefs.GetFloat("SFXVolume")));

        // Quality is both saved and applied, and the change plays a click.
        settings.SetQuality(1);
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("QualityLevel"), QualitySettings.GetQualityLevel()));
        Assert.True(Played(audio, "Click"));
        settings.SetFullScreen(false);
        // Index 0 applies 1280 x 720 and is saved; the windowed flag is saved as 0.
        settings.SetResolution(0);
        Assert.Equal((0, false, 0), (PlayerPrefs.GetInt("Fullscreen"), Screen.fullScreen, PlayerPrefs.GetInt("ResolutionIndex")));
        Assert.Equal((1280, 720), (Screen.currentResolution.width, Screen.currentResolution.height));
        settings.SetFullScreen(true);
        Assert.True(Screen.fullScreen && PlayerPrefs.GetInt("Fullscreen") == 1);
    }

    [Fact]
    public void SavedSettingsAreAppliedAtStart()
    {
        // SetSettings has no controls and only applies saved values when it starts.
        AudioMixer music = new AudioMixer(), sfx = new AudioMixer();
        LevelScene.Add<SetSettings>(LevelScene.Obj("Settings"), s => { s.musicMixer = music; s.sfxMixer = sfx; });
        Screen.fullScreen = false;
        LevelScene.Activate();
        Engine.Frame();
        music.GetFloat("MusicVolume", out float db);
        // With nothing saved, the music mixer gets the default 0.75 converted to decibels, and
        // fullscreen, quality 2 and 1920 width are applied.
        Assert.Equal(20 * Mathf.Log10(0.75f), db, 4);
        Assert.Equal((true, 2, 1920), (Screen.fullScreen, QualitySettings.GetQualityLevel(), Screen.currentResolution.width));

        // A second loader reads the new saves: SFX 0.1 becomes 20 * log10(0.1) = -20 dB, and
        // resolution index 1 gives a height of 900.
        PlayerPrefs.SetFloat("SFXVolume", 0.1f);
        PlayerPrefs.SetInt("QualityLevel", 0);
        PlayerPrefs.SetInt("Fullscreen", 0);
        PlayerPrefs.SetInt("ResolutionIndex", 1);
        LevelScene.Add<SetSettings>(LevelScene.Obj("Settings"), s => { s.musicMixer = music; s.sfxMixer = sfx; });
        LevelScene.Activate();
        Engine.Frame();
        sfx.GetFloat("SFXVolume", out db);
        Assert.Equal((-20f, false, 0, 900), (db, Screen.fullScreen, QualitySettings.GetQualityLevel(), Screen.currentResolution.height));
    }

    [Fact]
    public void TheLeaderboardShowsFiveRowsAndRanksANewScore()
    {
        // Three saved entries in descending order: 500, 400 and 300.
        string[] names = { "Ann", "Bob", "Cat" };
        for (int i = 0; i < names.Length; i++)
        {
            PlayerPrefs.SetString("Name" + (i + 1), names[i]);
            PlayerPrefs.SetInt("Score" + (i + 1), 500 - 100 * i);
        }
        Transform canvas = LevelScene.Obj("Board").transform;
        TextMeshProUGUI Text(string n) => LevelScene.Text(canvas, n);
        LocalLeaderboard board = LevelScene.Add<LocalLeaderboard>(LevelScene.Obj("Leaderboard"), b =>
        {
            b.nameText = LevelScene.Add<TMP_InputField>(LevelScene.Obj("Name", default, canvas));
            (b.name1Text, b.name2Text, b.name3Text, b.name4Text, b.name5Text) = (Text("N1"), Text("N2"), Text("N3"), Text("N4"), Text("N5"));
            (b.score1Text, b.score2Text, b.score3Text, b.score4Text, b.score5Text) = (Text("S1"), Text("S2"), Text("S3"), Text("S4"), Text("S5"));
        });
        LevelScene.Activate();
        Engine.Frame();
        // Rows are numbered from 1; slots with no saved entry show "N/A" and a score of 0.
        Assert.Equal(("1. Ann", "3. Cat", "4. N/A", "5. N/A"), (board.name1Text.text, board.name3Text.text, board.name4Text.text, board.name5Text.text));
        Assert.Equal((": 500", ": 300", ": 0"), (board.score1Text.text, board.score3Text.text, board.score5Text.text));

        PlayerPrefs.SetString("Name4", "Dan");
        PlayerPrefs.SetInt("Score4", 200);
        PlayerPrefs.SetString("Name5", "Eve");
        PlayerPrefs.SetInt("Score5", 100);
        // With all five rows full, 450 ranks second, so Bob, Cat and Dan move down one place and
        // Eve's 100 falls off the board.
        GameStats.Score = 450;
        board.nameText.text = "Zed";
        board.SetScore();
        Assert.Equal(("Ann", "Zed", "Bob", "Cat", "Dan"), (PlayerPrefs.GetString("Name1"), PlayerPrefs.GetString("Name2"), PlayerPrefs.GetString("Name3"), PlayerPrefs.GetString("Name4"), PlayerPrefs.GetString("Name5")));
        Assert.Equal((450, 400, 200), (PlayerPrefs.GetInt("Score2"), PlayerPrefs.GetInt("Score3"), PlayerPrefs.GetInt("Score5")));

        // The name-entry screen has the name field alone.
        LocalLeaderboard entry = LevelScene.Add<LocalLeaderboard>(LevelScene.Obj("Entry"), b => b.nameText = board.nameText);
        LevelScene.Activate();
        Engine.Frame();
        // 420 falls between 450 and 400, so Dan is pushed off.
        GameStats.Score = 420;
        board.nameText.text = "Yan";
        entry.SetScore();
        Assert.Equal(("Ann", "Zed", "Yan", "Bob", "Cat"), (PlayerPrefs.GetString("Name1"), PlayerPrefs.GetString("Name2"), PlayerPrefs.GetString("Name3"), PlayerPrefs.GetString("Name4"), PlayerPrefs.GetString("Name5")));
    }

    [Fact]
    public void TheNameFilterClearsSwearWordsAndKeepsOtherNames()
    {
        GameObject field = LevelScene.Obj("NameField");
        TMP_InputField input = LevelScene.Add<TMP_InputField>(field);
        Censor censor = LevelScene.Add<Censor>(field);
        LevelScene.Activate();
        input.text = "Mario";
        // CheckIfBad leaves an allowed name alone and clears the field to empty for a listed word.
        censor.CheckIfBad(input.text);
        Assert.Equal("Mario", input.text);
        input.text = "bastard";
        censor.CheckIfBad(input.text);
        Assert.Equal("", input.text);
    }

    [Fact]
    public void EachSoundPlaysThroughItsOwnSourceAndTheMusicSurvivesSceneLoads()
    {
        Engine.Frame();
        // An unknown sound name plays nothing, so only the coin's source ends up playing.
        audio.Play("Coin");
        audio.Play("NoSuchSound");
        Sound coin = System.Array.Find(audio.sounds, x => x.name == "Coin");
        Assert.True(coin.source.isPlaying);
        // Each sound gets its own source with that sound's volume, pitch and clip, routed to the
        // "SFX" mixer group.
        Assert.Equal((0.8f, 1f, "SFX", coin.clip), (coin.source.volume, coin.source.pitch, coin.source.outputAudioMixerGroup.name, coin.source.clip));
        Assert.Single(System.Array.FindAll(audio.sounds, x => x.source.isPlaying));

        BGSoundScript music = LevelScene.Add<BGSoundScript>(LevelScene.Obj("Music"));
        LevelScene.Activate();
        // Loading a scene destroys the audio manager but keeps the music object.
        UnityEngine.SceneManagement.SceneManager.LoadScene(2);
        Engine.Frame();
        Assert.True(music != null && audio == null);
        // A second music object is destroyed in its first frame, so the first one remains the
        // Instance.
        BGSoundScript copy = LevelScene.Add<BGSoundScript>(LevelScene.Obj("Music"));
        LevelScene.Activate();
        Engine.Frame();
        Assert.True(copy == null && music != null);
        Assert.Equal(music, BGSoundScript.Instance);
    }
}
