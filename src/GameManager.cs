/*
 * Runs the single-player state for a level. Start copies the carried values in from GameStats,
 * Update keeps the coin, mana and timer displays current, and the results are copied back out when
 * the level ends. ExitLevel scores the level, writes GameStats and fades to scene 2; running out
 * of health fades to scene 3 instead. Enemies and the exit call UpdateHealth, AddCoins and
 * SaveStats, and the player is reached by the name "Player".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using System.Diagnostics;

public class GameManager : MonoBehaviour
{
    public int money;
    public int maxMoney = 250;
    public int moneyThisLevel;
    public int moneyCollected;
    public TextMeshProUGUI coinText;
    public TextMeshProUGUI maxCoinText;
    public TextMeshProUGUI manaText;

    public int health = 3;
    public int maxHealth = 3;
    public Transform healthParent;
    public GameObject healthSprite;
    public GameObject healthGreySprite;

    public int maxMana = 100;
    public float mana;
    public RectTransform manaFill;

    public GameObject playerParticles;

    public Animator fadeAnim;
    public Image fade;

    public System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
    public int enemiesKilled;
    public int megaEnemiesKilled;
    public int score;

    public TextMeshProUGUI timerText;

    private void Start()
    {
        Initialise();
        coinText.text = money.ToString();
        maxCoinText.text = maxMoney.ToString();
        AddHealthSprites();
        timer.Start();
    }

    private void Initialise()
    {
        money = GameStats.Money;
        maxMoney = GameStats.MaxMoney;
        health = GameStats.Health;
        maxHealth = GameStats.MaxHealth;
        mana = GameStats.Mana;
        maxMana = GameStats.MaxMana;
        // Writes the loaded values straight back to PlayerPrefs, so the save matches the level's
        // starting state.
        SaveStats();   
    }

    private void AddHealthSprites()
    {
        // One icon is made per point of maxHealth: health 2 of 3 gives full, full, grey.
        for (int i = 1; i < maxHealth + 1; i++)
        {
            if(i <= health)
            {
                Instantiate(healthSprite, healthParent);
            }
            else
            {
                Instantiate(healthGreySprite, healthParent);
            }
        }
    }

    private void Update()
    {
        mana = Mathf.Clamp(mana, 0, maxMana);
        manaText.text = mana + "/" + maxMana;
        // The fill's right edge runs from -133 when empty to 0 when full; mana 50 of 100 gives
        // -66.5.
        manaFill.offsetMax = new Vector2(-133 + (mana / maxMana) * 133, manaFill.offsetMax.y);

        maxCoinText.text = maxMoney.ToString();

        string minutes = Mathf.Floor(timer.Elapsed.Minutes).ToString("00");
        string seconds = timer.Elapsed.Seconds.ToString("00");
        timerText.text = minutes + ":" + seconds;

        // Runs once: the player is found only while still active.
        if (health <= 0 && GameObject.Find("Player") != null)
        {
            timer.Stop();
            GameObject player = GameObject.Find("Player");
            player.SetActive(false);

            GameObject particleObj = Instantiate(playerParticles, player.transform.position, Quaternion.identity);
            particleObj.transform.SetParent(null);
            Destroy(particleObj, 5f);

            StartCoroutine(Fading(3));
        }
    }

    private void UpdateValues()
    {
        GameStats.EnemyKillsScore = enemiesKilled * 20 + megaEnemiesKilled * 100;
        // This is 300 minus the elapsed seconds, so finishing in 2:30 scores 150, and past five
        // minutes the value is negative. With 4 kills, 1 mega kill, that time and 2 health, Score
        // grows by 180 + 150 + 100 = 430.
        GameStats.TimeTakenScore = 300 - (timer.Elapsed.Minutes * 60 + timer.Elapsed.Seconds);
        GameStats.HealthLeftScore = health * 50;
        GameStats.Score += GameStats.EnemyKillsScore + GameStats.TimeTakenScore + GameStats.HealthLeftScore;

        // The carried-over total is the coins held now, spending included.
        GameStats.Money = money;
        GameStats.Health = health;
        GameStats.MaxHealth = maxHealth;
        GameStats.Mana = (int)mana;
        GameStats.MaxMana = maxMana;
        GameStats.MaxMoney = maxMoney;
    }

    public void ExitLevel()
    {
        UpdateValues();
        StartCoroutine(Fading(2));
    }

    IEnumerator Fading(int sceneIndex)
    {
        fadeAnim.SetBool("Fade", true);

        // Waits until the fade animation makes the image fully opaque before switching scene.
        yield return new WaitUntil(() => fade.color.a == 1);

        SceneManager.LoadScene(sceneIndex);
    }

    /// <summary>
    /// Positive values spend mana; Update clamps the result to 0..maxMana on the next frame.
    /// </summary>
    public void UpdateManaBar(int manaChange)
    {
        mana -= manaChange;
    }

    public void AddCoins(int coins)
    {
        // moneyThisLevel caps what one level can add at maxMoney. With 240 gained, a max of 250
        // and 20 more coins, money rises by 10 and both moneyThisLevel and moneyCollected become
        // 250. Negative coins also lower moneyThisLevel, and moneyCollected counts only gains.
        if(moneyThisLevel + coins > maxMoney)
        {
            money += maxMoney - moneyThisLevel;
            moneyThisLevel = maxMoney;
            if(coins > 0)
            {
                moneyCollected = maxMoney;
            }           
        }
        else
        {
            moneyThisLevel += coins;
            money += coins;
            if(coins > 0)
            {
                moneyCollected += coins;
            }
        }
        money = Mathf.Clamp(money, 0, 9999);
        moneyThisLevel = Mathf.Clamp(moneyThisLevel, 0, 9999);
        moneyCollected = Mathf.Clamp(moneyCollected, 0, 9999);
        coinText.text = money.ToString();       
    }

    public void UpdateHealth()
    {
        health = Mathf.Clamp(health, 0, maxHealth);
        EZCameraShake.CameraShaker.Instance.ShakeOnce(0.5f, 1f, 0.2f, 0.2f);
        StartCoroutine(Flash());

        // Destroy takes effect at frame end, so childCount stays steady through this loop and the
        // icons added after it are kept.
        for (int i = 0; i < healthParent.childCount; i++)
        {
            Destroy(healthParent.GetChild(i).gameObject);
        }
        AddHealthSprites();
    }

    IEnumerator Flash()
    {
        bool onOff = false;
        // Ten steps of 0.2 seconds take about two seconds, starting hidden and ending visible.
        for (int i = 1; i < 11; i++)
        {
            if (onOff == true)
            {
                GameObject.Find("Player").GetComponent<SpriteRenderer>().enabled = onOff;
                onOff = false;
            }
            else
            {
                GameObject.Find("Player").GetComponent<SpriteRenderer>().enabled = onOff;
                onOff = true;
            }
            yield return new WaitForSeconds(0.2f);
        }
    }

    public void SaveStats()
    {
        // These keys match LoadStats; a key that was never set reads back as 0.
        PlayerPrefs.SetInt("LevelNumber", GameStats.LevelNumber);
        PlayerPrefs.SetInt("Score", GameStats.Score);
        PlayerPrefs.SetInt("Money", GameStats.Money);
        PlayerPrefs.SetInt("MaxMoney", GameStats.MaxMoney);
        PlayerPrefs.SetInt("Health", GameStats.Health);
        PlayerPrefs.SetInt("MaxHealth", GameStats.MaxHealth);
        PlayerPrefs.SetInt("Mana", GameStats.Mana);
        PlayerPrefs.SetInt("MaxMana", GameStats.MaxMana);
    }

    public void LoadStats()
    {
        GameStats.LevelNumber = PlayerPrefs.GetInt("LevelNumber");
        GameStats.Score = PlayerPrefs.GetInt("Score");
        GameStats.Money = PlayerPrefs.GetInt("Money");
        GameStats.MaxMoney = PlayerPrefs.GetInt("MaxMoney");
        GameStats.Health = PlayerPrefs.GetInt("Health");
        GameStats.MaxHealth = PlayerPrefs.GetInt("MaxHealth");
        GameStats.Mana = PlayerPrefs.GetInt("Mana");
        GameStats.MaxMana = PlayerPrefs.GetInt("MaxMana");
    }
}
