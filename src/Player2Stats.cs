using UnityEngine;

/// <summary>
/// Static values survive scene loads, which is how stats pass between levels. They are not saved to
/// disk on their own.
/// </summary>
public static class Player2Stats
{
    private static int levelNumber = 1;

    private static int enemyKills = 0;
    private static int timeTaken = 0;
    private static int healthLeft = 0;
    private static int score = 0;
    private static int money = 0;

    private static int health = 3;
    private static int maxHealth = 3;

    private static int mana = 100;
    private static int maxMana = 100;
    private static int maxMoney = 250;

    private static bool isPaused = false;

    public static int EnemyKillsScore
    {
        get { return enemyKills; }
        set { enemyKills = value; }
    }

    public static int MaxMoney
    {
        get { return maxMoney; }
        set { maxMoney = value; }
    }

    public static bool IsPaused
    {
        get { return isPaused; }
        set { isPaused = value; }
    }

    public static int TimeTakenScore
    {
        get { return timeTaken; }
        set { timeTaken = value; }
    }

    public static int LevelNumber
    {
        get { return levelNumber; }
        set { levelNumber = value; }
    }

    public static int HealthLeftScore
    {
        get { return healthLeft; }
        set { healthLeft = value; }
    }

    public static int Score
    {
        get { return score; }
        set { score = value; }
    }

    public static int Money
    {
        get
        {
            return money;
        }

        set
        {
            money = value;
        }
    }

    public static int Health
    {
        get
        {
            return health;
        }
        set
        {
            health = value;
        }
    }

    public static int MaxHealth
    {
        get { return maxHealth; }
        set { maxHealth = value; }
    }

    public static int Mana
    {
        get { return mana; }
        set { mana = value; }
    }

    public static int MaxMana
    {
        get { return maxMana; }
        set { maxMana = value; }
    }

    /// <summary>
    /// maxMoney and isPaused are not reset here.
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
