/*
 * Tracks both players' coins, health and mana during a co-op level, and drives their text, heart
 * rows and mana bars. Start copies the Player1Stats and Player2Stats statics into the per-player
 * fields and saves them to PlayerPrefs. After that, Update clamps and redraws mana and the clock
 * each frame and reacts when a player's health reaches zero. Other scripts change state through
 * AddP1Coins, UpdateP1ManaBar, UpdateP1Health and their Player 2 twins. ExitLevel writes scores
 * and stats back into the statics before fading to the next scene, whose Start reads them again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class CoOpGameManager : MonoBehaviour
{
    // Player 1
    public bool isPlayer1;

    // Coins
    public int p1money;
    /// <summary>
    /// Coins gathered in this level, counted toward the per-level cap p1maxMoney; AddP1Coins never
    /// lets it pass the cap, and spending lowers it.
    /// </summary>
    public int p1moneyThisLevel;
    /// <summary>
    /// Rises only on positive gains; once the cap is hit it is set straight to p1maxMoney.
    /// </summary>
    public int p1moneyCollected;
    public TextMeshProUGUI p1coinText;
    public int p1maxMoney = 250;
    public TextMeshProUGUI p1maxCoinText;

    // Health
    public int p1health = 3;
    public int p1maxHealth = 3;

    // Mana
    public TextMeshProUGUI p1manaText;
    public float p1mana;
    public int p1maxMana = 100;

    // Health
    public Transform p1healthParent;

    // Manabar
    public RectTransform p1manaFill;

    /// <summary>
    /// Heart prefabs shared by both players' rows: a full heart per remaining point and a grey one
    /// per lost point.
    /// </summary>
    public GameObject healthSprite;
    public GameObject healthGreySprite;

    // Player 2

    // Coins
    public int p2money;
    public int p2moneyThisLevel;
    public int p2moneyCollected;
    public TextMeshProUGUI p2coinText;
    public int p2maxMoney = 250;
    public TextMeshProUGUI p2maxCoinText;

    // Health
    public int p2health = 3;
    public int p2maxHealth = 3;

    // Mana
    public TextMeshProUGUI p2manaText;
    public float p2mana;
    public int p2maxMana = 100;

    // Health
    public Transform p2healthParent;

    // Manabar
    public RectTransform p2manaFill;
    public GameObject playerParticles;

    public int enemiesKilled;
    public int megaEnemiesKilled;
    public int score;

    public Animator fadeAnim;

    public Image fade;

    /// <summary>
    /// Level clock, read by Update for timerText and by UpdateValues for the time score; either
    /// player's death stops it.
    /// </summary>
    public Stopwatch timer = new Stopwatch();
    public TextMeshProUGUI timerText;

    void Start()
    {
        // Must come first, because the coin texts and heart rows below read the fields it fills.
        Initialise();

        p1coinText.text = p1money.ToString();
        p1maxCoinText.text = p1maxMoney.ToString();

        p2coinText.text = p2money.ToString();
        p2maxCoinText.text = p2maxMoney.ToString();

        AddHealthSprites();

        timer.Start();
    }

    /// <summary>
    /// Loads each player's money, health and mana and their caps from the statics, then writes the
    /// statics to PlayerPrefs so the saved values match the level's starting state.
    /// </summary>
    void Initialise()
    {
        p1money = Player1Stats.Money;
        p1maxMoney = Player1Stats.MaxMoney;

        p1health = Player1Stats.Health;
        p1maxHealth = Player1Stats.MaxHealth;
        
        p1mana = Player1Stats.Mana;
        p1maxMana = Player1Stats.MaxMana;

        p2money = Player2Stats.Money;
        p2maxMoney = Player2Stats.MaxMoney;

        p2health = Player2Stats.Health;
        p2maxHealth = Player2Stats.MaxHealth;

        p2mana = Player2Stats.Mana;
        p2maxMana = Player2Stats.MaxMana;

        SaveStats();
    }

    /// <summary>
    /// Rebuilds both heart rows from scratch; Destroy removes the old children only at the end of
    /// the frame, so the loops still visit each one. With p1maxHealth 3 and p1health 2, i = 1 and 2
    /// give full hearts and i = 3 gives a grey one.
    /// </summary>
    void AddHealthSprites()
    {
        for (int i = 0; i < p1healthParent.childCount; i++)
            Destroy(p1healthParent.GetChild(i).gameObject);

        for (int i = 0; i < p2healthParent.childCount; i++)
            Destroy(p2healthParent.GetChild(i).gameObject);

        for (int i = 1; i < p1maxHealth + 1; i++)
        {
            if (i <= p1health)
                Instantiate(healthSprite, p1healthParent);
            else
                Instantiate(healthGreySprite, p1healthParent);
        }

        for (int i = 1; i < p2maxHealth + 1; i++)
        {
            if (i <= p2health)
                Instantiate(healthSprite, p2healthParent);
            else
                Instantiate(healthGreySprite, p2healthParent);
        }
    }

    void Update()
    {
        // UpdateP1ManaBar can push mana out of range between frames; clamping before drawing keeps
        // the text and bar within 0 to p1maxMana.
        p1mana = Mathf.Clamp(p1mana, 0, p1maxMana);

        p1manaText.text = p1mana + "/" + p1maxMana;
        // The fill's right edge runs from -133 when empty to 0 when full; 50 of 100 mana gives
        // -133 + 0.5 * 133 = -66.5. p1mana is a float, so the ratio is not integer division.
        p1manaFill.offsetMax = new Vector2(-133f + (p1mana / p1maxMana) * 133, p1manaFill.offsetMax.y);
        p1maxCoinText.text = p1maxMoney.ToString();

        // Runs once for each player: the dead player is found only while still active.
        if (p1health <= 0 && GameObject.Find("Player1") != null)
        {
            // Either player's death freezes the shared clock.
            timer.Stop();

            GameObject deadPlayer = GameObject.Find("Player1");
            deadPlayer.SetActive(false);

            GameObject playerParticlesGroup1 = Instantiate(playerParticles, deadPlayer.transform.position, Quaternion.identity);
            playerParticlesGroup1.transform.SetParent(null);
            Destroy(playerParticlesGroup1, 5f);

            // Loads build index 9 once the fade image becomes fully opaque.
            StartCoroutine(Fading(9));
        }

        // Minutes and Seconds are components of the span, so 75 seconds shows as 01:15 and whole
        // hours are not shown.
        string FormattedMinutes = Mathf.Floor(timer.Elapsed.Minutes).ToString("00");
        string FormattedSeconds = timer.Elapsed.Seconds.ToString("00");
        timerText.text = FormattedMinutes + ":" + FormattedSeconds;

        // Player 2

        p2mana = Mathf.Clamp(p2mana, 0, p2maxMana);

        p2manaText.text = p2mana + "/" + p2maxMana;
        p2manaFill.offsetMax = new Vector2(-133f + (p2mana / p2maxMana) * 133, p2manaFill.offsetMax.y);
        p2maxCoinText.text = p2maxMoney.ToString();

        // Same death handling as above, keyed to the object named Player2.
        if (p2health <= 0 && GameObject.Find("Player2") != null)
        {
            timer.Stop();

            GameObject deadPlayer = GameObject.Find("Player2");
            deadPlayer.SetActive(false);

            GameObject playerParticlesGroup2 = Instantiate(playerParticles, deadPlayer.transform.position, Quaternion.identity);
            playerParticlesGroup2.transform.SetParent(null);
            Destroy(playerParticlesGroup2, 5f);

            StartCoroutine(Fading(9));
        }
    }

    /// <summary>
    /// Turns the level result into score parts for each player and carries current values into the
    /// statics; both players get the same kill score from the shared counters.
    /// </summary>
    void UpdateValues()
    {
        // Player 1

        Player1Stats.EnemyKillsScore = enemiesKilled * 20 + (megaEnemiesKilled * 100);
        // Five minutes minus the elapsed seconds: finishing at 02:30 gives 300 - 150 = 150, and
        // anything past 05:00 gives a negative part that lowers Score.
        Player1Stats.TimeTakenScore = 300 - ((timer.Elapsed.Minutes * 60) + timer.Elapsed.Seconds);
        Player1Stats.HealthLeftScore = p1health * 50;
        // Adds to the total from earlier levels rather than replacing it.
        Player1Stats.Score += Player1Stats.EnemyKillsScore + Player1Stats.TimeTakenScore + Player1Stats.HealthLeftScore;

        // The total carried between levels is the coins held now, spending included.
        Player1Stats.Money = p1money;
        Player1Stats.Health = p1health;
        Player1Stats.MaxHealth = p1maxHealth;
        // The cast to int drops any fractional mana.
        Player1Stats.Mana = (int)p1mana;
        Player1Stats.MaxMana = p1maxMana;
        Player1Stats.MaxMoney = p1maxMoney;

        // Player 2
        Player2Stats.EnemyKillsScore = enemiesKilled * 20 + (megaEnemiesKilled * 100);
        Player2Stats.TimeTakenScore = 300 - ((timer.Elapsed.Minutes * 60) + timer.Elapsed.Seconds);
        Player2Stats.HealthLeftScore = p2health * 50;
        Player2Stats.Score += Player2Stats.EnemyKillsScore + Player2Stats.TimeTakenScore + Player2Stats.HealthLeftScore;

        Player2Stats.Money = p2money;
        Player2Stats.Health = p2health;
        Player2Stats.MaxHealth = p2maxHealth;
        Player2Stats.Mana = (int)p2mana;
        Player2Stats.MaxMana = p2maxMana;
        Player2Stats.MaxMoney = p2maxMoney;
    }

    /// <summary>
    /// UpdateValues must run before the fade, since the coroutine loads scene 8 and that scene
    /// reads the statics.
    /// </summary>
    public void ExitLevel()
    {
        UpdateValues();

        StartCoroutine(Fading(8));
    }

    IEnumerator Fading(int sceneIndex)
    {
        fadeAnim.SetBool("Fade", true);

        // Wait until the screen is faded out
        yield return new WaitUntil(() => fade.color.a == 1);

        // WaitUntil polls once per frame for an alpha of exactly 1, so the load waits until the
        // animation drives the image fully opaque.
        SceneManager.LoadScene(sceneIndex);
    }

    /// <summary>
    /// A result below zero stays until Update clamps it on the next frame.
    /// </summary>
    public void UpdateP1ManaBar(int manaChange)
    {
        p1mana -= manaChange;
    }

    // Player 2

    public void UpdateP2ManaBar(int manaChange)
    {
        p2mana -= manaChange;
    }

    /// <summary>
    /// With a cap of 250 and 240 already gathered, 20 coins add only 10 to p1money and set
    /// p1moneyThisLevel to 250. A purchase passes a negative amount, which lowers both p1money and
    /// p1moneyThisLevel. The clamps then keep them at zero or more.
    /// </summary>
    public void AddP1Coins(int coins)
    {
        if (p1moneyThisLevel + coins > p1maxMoney)
        {
            p1money += p1maxMoney - p1moneyThisLevel;
            p1moneyThisLevel = p1maxMoney;

            if (coins > 0) p1moneyCollected = p1maxMoney;
        }
        else
        {
            p1moneyThisLevel += coins;
            p1money += coins;

            if (coins > 0) p1moneyCollected += coins;
        }
        // Clamp so the coin amounts don't excess the amount checker
        p1money = Mathf.Clamp(p1money, 0, 9999);
        p1moneyThisLevel = Mathf.Clamp(p1moneyThisLevel, 0, 9999);
        p1moneyCollected = Mathf.Clamp(p1moneyCollected, 0, 9999);

        p1coinText.text = p1money.ToString(); // Update the UI
    }

    // Player 2

    public void AddP2Coins(int coins)
    {
        // Same cap rules as AddP1Coins, applied to Player 2's fields.
        if (p2moneyThisLevel + coins > p2maxMoney)
        {
            p2money += p2maxMoney - p2moneyThisLevel;
            p2moneyThisLevel = p2maxMoney;
            if (coins > 0) p2moneyCollected = p2maxMoney;
        }
        else
        {
            p2moneyThisLevel += coins;
            p2money += coins;
            if (coins > 0) p2moneyCollected += coins;
        }

        // Clamp so the coin amounts don't excess the amount checker
        p2money = Mathf.Clamp(p2money, 0, 9999);
        p2moneyThisLevel = Mathf.Clamp(p2moneyThisLevel, 0, 9999);
        p2moneyCollected = Mathf.Clamp(p2moneyCollected, 0, 9999);

        p2coinText.text = p2money.ToString(); // Update the UI
    }

    /// <summary>
    /// The caller changes p1health first; this clamps it, shakes the camera, blinks the sprite and
    /// redraws the hearts of both players.
    /// </summary>
    public void UpdateP1Health()
    {
        // Clamp so the health value doesn't exceed the amount the character has
        p1health = Mathf.Clamp(p1health, 0, p1maxHealth);

        EZCameraShake.CameraShaker.Instance.ShakeOnce(0.5f, 1f, 0.2f, 0.2f);

        StartCoroutine(FlashP1());

        // Destroy the heart sprites when the player takes damage and add se sprites back in
        for (int i = 0; i < p1healthParent.childCount; i++)
            Destroy(p1healthParent.GetChild(i).gameObject);

        AddHealthSprites();
    }

    // Player 2

    public void UpdateP2Health()
    {
        // Clamp so the health value doesn't exceed the amount the character has
        p2health = Mathf.Clamp(p2health, 0, p2maxHealth);

        // Play camerashake effect
        EZCameraShake.CameraShaker.Instance.ShakeOnce(0.5f, 1f, 0.2f, 0.2f);

        StartCoroutine(FlashP2());

        // Destroy the heart sprites when the player takes damage and add se sprites back in
        for (int i = 0; i < p2healthParent.childCount; i++)
            Destroy(p2healthParent.GetChild(i).gameObject);

        AddHealthSprites();
    }

    /// <summary>
    /// Blinks Player 1's sprite over ten steps of 0.2 seconds, about two seconds in all. Odd steps
    /// hide it and even steps show it, so step 10 leaves it visible.
    /// </summary>
    IEnumerator FlashP1()
    {
        bool onOff = false;

        for (int i = 1; i < 11; i++)
        {
            if (onOff == true)
            {
                GameObject.Find("Player1").GetComponent<SpriteRenderer>().enabled = onOff;
                onOff = false;
            }
            else
            {
                GameObject.Find("Player1").GetComponent<SpriteRenderer>().enabled = onOff;
                onOff = true;
            }

            yield return new WaitForSeconds(0.2f);
        }
    }

    // Player 2

    IEnumerator FlashP2()
    {
        bool onOff = false;

        for (int i = 1; i < 11; i++)
        {
            if (onOff == true)
            {
                GameObject.Find("Player2").GetComponent<SpriteRenderer>().enabled = onOff;
                onOff = false;
            }
            else
            {
                GameObject.Find("Player2").GetComponent<SpriteRenderer>().enabled = onOff;
                onOff = true;
            }

            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Both players write the shared key "LevelNumber"; their level numbers are equal.
    /// </summary>
    public void SaveStats()
    {
        // Player 1

        PlayerPrefs.SetInt("LevelNumber", Player1Stats.LevelNumber);
        // Per-player keys carry a P1 or P2 prefix, so the two players' values sit side by side.
        PlayerPrefs.SetInt("P1Score", Player1Stats.Score);

        PlayerPrefs.SetInt("P1Money", Player1Stats.Money);
        PlayerPrefs.SetInt("P1MaxMoney", Player1Stats.MaxMoney);

        PlayerPrefs.SetInt("P1Health", Player1Stats.Health);
        PlayerPrefs.SetInt("P1MaxHealth", Player1Stats.MaxHealth);

        PlayerPrefs.SetInt("P1Mana", Player1Stats.Mana);
        PlayerPrefs.SetInt("P1MaxMana", Player1Stats.MaxMana);

        // Player 2

        PlayerPrefs.SetInt("LevelNumber", Player2Stats.LevelNumber);
        PlayerPrefs.SetInt("P2Score", Player2Stats.Score);

        PlayerPrefs.SetInt("P2Money", Player2Stats.Money);
        PlayerPrefs.SetInt("P2MaxMoney", Player2Stats.MaxMoney);

        PlayerPrefs.SetInt("P2Health", Player2Stats.Health);
        PlayerPrefs.SetInt("P2MaxHealth", Player2Stats.MaxHealth);

        PlayerPrefs.SetInt("P2Mana", Player2Stats.Mana);
        PlayerPrefs.SetInt("P2MaxMana", Player2Stats.MaxMana);
    }

    /// <summary>
    /// Reads the saved values back into the statics. GetInt returns 0 for a key never written, so
    /// loading before any save sets health and the caps to 0.
    /// </summary>
    public void LoadStats()
    {
        // Player 1

        Player1Stats.LevelNumber = PlayerPrefs.GetInt("LevelNumber");
        Player1Stats.Score = PlayerPrefs.GetInt("P1Score");

        Player1Stats.Money = PlayerPrefs.GetInt("P1Money");
        Player1Stats.MaxMoney = PlayerPrefs.GetInt("P1MaxMoney");

        Player1Stats.Health = PlayerPrefs.GetInt("P1Health");
        Player1Stats.MaxHealth = PlayerPrefs.GetInt("P1MaxHealth");

        Player1Stats.Mana = PlayerPrefs.GetInt("P1Mana");
        Player1Stats.MaxMana = PlayerPrefs.GetInt("P1MaxMana");

        // Player 2

        Player2Stats.LevelNumber = PlayerPrefs.GetInt("LevelNumber");
        Player2Stats.Score = PlayerPrefs.GetInt("P2Score");

        Player2Stats.Money = PlayerPrefs.GetInt("P2Money");
        Player2Stats.MaxMoney = PlayerPrefs.GetInt("P2MaxMoney");

        Player2Stats.Health = PlayerPrefs.GetInt("P2Health");
        Player2Stats.MaxHealth = PlayerPrefs.GetInt("P2MaxHealth");

        Player2Stats.Mana = PlayerPrefs.GetInt("P2Mana");
        Player2Stats.MaxMana = PlayerPrefs.GetInt("P2MaxMana");
    }
}
