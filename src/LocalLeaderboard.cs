/*
 * Keeps a five-place high-score table in PlayerPrefs under the keys Score1 to Score5 and Name1 to
 * Name5, with slot 1 the highest. Start loads the five scores into fields on every screen and,
 * where the name texts are assigned, also fills the on-screen table. SetScore takes the current
 * GameStats.Score and the typed name and finds the first slot the score strictly beats. It shifts
 * that slot and every lower one down by one and writes the new entry in, so the old slot-5 entry
 * is lost. Comparisons use the scores as cached by Start, not the stored values at call time.
 */
using UnityEngine;
using TMPro;

public class LocalLeaderboard : MonoBehaviour
{
    //Access to the texts on screen
    public TextMeshProUGUI scoreText;
    public TMP_InputField nameText;
    public TextMeshProUGUI score1Text;
    public TextMeshProUGUI score2Text;
    public TextMeshProUGUI score3Text;
    public TextMeshProUGUI score4Text;
    public TextMeshProUGUI score5Text;
    public TextMeshProUGUI name1Text;
    public TextMeshProUGUI name2Text;
    public TextMeshProUGUI name3Text;
    public TextMeshProUGUI name4Text;
    public TextMeshProUGUI name5Text;

    //Allows for comparing scores
    private string name1;
    private string name2;
    private string name3;
    private string name4;
    private string name5;
    private int score1;
    private int score2;
    private int score3;
    private int score4;
    private int score5;

    // Start is called before the first frame update
    void Start()
    {
        // SetScore compares against the stored scores on every screen; only the leaderboard
        // screen assigns the texts.
        score1 = PlayerPrefs.GetInt("Score1", 0);
        score2 = PlayerPrefs.GetInt("Score2", 0);
        score3 = PlayerPrefs.GetInt("Score3", 0);
        score4 = PlayerPrefs.GetInt("Score4", 0);
        score5 = PlayerPrefs.GetInt("Score5", 0);

        if (name1Text != null)
        {
            // The rank prefix is added only for display; the stored name itself carries no number.
            name1 = "1. " +  PlayerPrefs.GetString("Name1", "N/A");
            name2 = "2. " +  PlayerPrefs.GetString("Name2", "N/A");
            name3 = "3. " +  PlayerPrefs.GetString("Name3", "N/A");
            name4 = "4. " +  PlayerPrefs.GetString("Name4", "N/A");
            name5 = "5. " +  PlayerPrefs.GetString("Name5", "N/A");

            name1Text.text = name1;
            name2Text.text = name2;
            name3Text.text = name3;
            name4Text.text = name4;
            name5Text.text = name5;

            // Slots never written show 0 here because of the defaults read above.
            score1Text.text = ": " + score1.ToString();
            score2Text.text = ": " + score2.ToString();
            score3Text.text = ": " + score3.ToString();
            score4Text.text = ": " + score4.ToString();
            score5Text.text = ": " + score5.ToString();
        }
    }

    /// <summary>
    /// Must run after Start, since it compares against score1 to score5 as loaded there. A tie
    /// never enters, because every test is a strict greater-than, and a score of 0 never enters
    /// even an empty table, where unset slots read as 0.
    /// </summary>
    public void SetScore()
    {
        int curScore = GameStats.Score;
        string curName = nameText.text;
        //Copare scores
        if (curScore > score1)
        {
            //Copy up all values
            PlayerPrefs.SetInt("Score5", PlayerPrefs.GetInt("Score4"));
            // Shifts run from the bottom up, so each slot is copied down before it is overwritten:
            // Score4 and Name4 move to slot 5 first, then slot 3 to slot 4, and so on.
            PlayerPrefs.SetString("Name5", PlayerPrefs.GetString("Name4"));
            PlayerPrefs.SetInt("Score4", PlayerPrefs.GetInt("Score3"));
            PlayerPrefs.SetString("Name4", PlayerPrefs.GetString("Name3"));
            PlayerPrefs.SetInt("Score3", PlayerPrefs.GetInt("Score2"));
            PlayerPrefs.SetString("Name3", PlayerPrefs.GetString("Name2"));
            PlayerPrefs.SetInt("Score2", PlayerPrefs.GetInt("Score1"));
            PlayerPrefs.SetString("Name2", PlayerPrefs.GetString("Name1"));
            PlayerPrefs.SetInt("Score1", curScore);
            PlayerPrefs.SetString("Name1", curName);
        }
        else if (curScore > score2)
        {
            //Copy values down by 1
            PlayerPrefs.SetInt("Score5", PlayerPrefs.GetInt("Score4"));
            PlayerPrefs.SetString("Name5", PlayerPrefs.GetString("Name4"));
            PlayerPrefs.SetInt("Score4", PlayerPrefs.GetInt("Score3"));
            PlayerPrefs.SetString("Name4", PlayerPrefs.GetString("Name3"));
            PlayerPrefs.SetInt("Score3", PlayerPrefs.GetInt("Score2"));
            PlayerPrefs.SetString("Name3", PlayerPrefs.GetString("Name2"));
            PlayerPrefs.SetInt("Score2", curScore);
            PlayerPrefs.SetString("Name2", curName);
        }
        else if (curScore > score3)
        {
            //Copy values down by 2
            PlayerPrefs.SetInt("Score5", PlayerPrefs.GetInt("Score4"));
            PlayerPrefs.SetString("Name5", PlayerPrefs.GetString("Name4"));
            PlayerPrefs.SetInt("Score4", PlayerPrefs.GetInt("Score3"));
            PlayerPrefs.SetString("Name4", PlayerPrefs.GetString("Name3"));
            // Example: with stored scores 50, 40, 30, 20, 10 and a current score of 35, the first
            // two tests fail and this branch runs, giving 50, 40, 35, 30, 20 after the shift.
            PlayerPrefs.SetInt("Score3", curScore);
            PlayerPrefs.SetString("Name3", curName);
        }
        else if (curScore > score4)
        {
            //Copy values down by 3
            PlayerPrefs.SetInt("Score5", PlayerPrefs.GetInt("Score4"));
            PlayerPrefs.SetString("Name5", PlayerPrefs.GetString("Name4"));
            PlayerPrefs.SetInt("Score4", curScore);
            PlayerPrefs.SetString("Name4", curName);
        }
        else if (curScore > score5)
        {
            //Jsut add to top
            PlayerPrefs.SetInt("Score5", curScore);
            PlayerPrefs.SetString("Name5", curName);
        }

    }
}
