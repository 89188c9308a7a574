/*
 * Holds run-wide values in static fields so they survive scene loads. GameManager reads them on
 * Start, writes them back in UpdateValues when a level ends, and moves them to and from
 * PlayerPrefs with SaveStats and LoadStats. The three *Score properties hold the last level's
 * score parts, while Score is the running total.
 */
using UnityEngine;

public static class GameStats
{
    static int enemyKills;
    public static int EnemyKillsScore {
        get { return enemyKills; }
        set { enemyKills = value; }
    }

    static int timeTaken;
    public static int TimeTakenScore
    {
        get { return timeTaken; }
        set { timeTaken = value; }
    }

    /// <summary>
    /// Starts at 1, and Exit raises it each time a level is finished.
    /// </summary>
    static int levelNumber = 1;
    public static int LevelNumber
    {
        get { return levelNumber; }
        set { levelNumber = value; }
    }

    static int healthLeft;
    public static int HealthLeftScore
    {
        get { return healthLeft; }
        set { healthLeft = value; }
    }

    static int score;
    public static int Score
    {
        get { return score; }
        set { score = value; }
    }

    static int money;
    public static int Money
    {
        get { return money; }
        set { money = value; }
    }

    static int health = 3;
    public static int Health
    {
        get { return health; }
        set { health = value; }
    }

    static int maxHealth = 3;
    public static int MaxHealth
    {
        get { return maxHealth; }
        set { maxHealth = value; }
    }

    static int mana = 100;
    public static int Mana
    {
        get { return mana; }
        set { mana = value; }
    }

    static int maxMana = 100;
    public static int MaxMana
    {
        get { return maxMana; }
        set { maxMana = value; }
    }

    static int maxMoney = 250;
    public static int MaxMoney
    {
        get { return maxMoney; }
        set { maxMoney = value; }
    }

    static bool isPaused = false;
    public static bool IsPaused
    {
        get { return isPaused; }
        set { isPaused = value; }
    }

    /// <summary>
    /// Restores the same starting values as the field initialisers, except that maxMoney and
    /// isPaused are left as they are.
    /// </summary>
    public static void ResetStats()
    {
        enemyKills = 0;
        timeTaken = 0;
        levelNumber = 1;
        healthLeft = 0;
        score = 0;
        money = 0;
        health = 3;
        maxHealth = 3;
        mana = 100;
        maxMana = 100;
    }
}
