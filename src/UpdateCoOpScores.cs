/*
 * Fills the co-op level score screen, showing each score category summed over both players, along
 * with each player's total. After two seconds the totals are replaced with each player's Score
 * value and a sound plays. NextLevel fades to black and then loads scene 7.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UpdateCoOpScores : MonoBehaviour
{
    public TextMeshProUGUI enemiesText;
    public TextMeshProUGUI healthText;
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI totalText;

    public TextMeshProUGUI p1totalText;
    public TextMeshProUGUI p2totalText;

    public TextMeshProUGUI levelText;

    public Image fade;
    public Animator fadeAnim;
    private void Start()
    {
        //same as single player, sets the score and total score based on both players
        enemiesText.text = (Player1Stats.EnemyKillsScore + Player2Stats.EnemyKillsScore).ToString();
        healthText.text = (Player1Stats.HealthLeftScore + Player2Stats.HealthLeftScore).ToString();
        timeText.text = (Player1Stats.TimeTakenScore + Player2Stats.TimeTakenScore).ToString();
        // The first total adds all six category scores, while the p1 and p2 totals each add that
        // player's three.
        totalText.text = ((Player1Stats.EnemyKillsScore + Player1Stats.TimeTakenScore + Player1Stats.HealthLeftScore) + (Player2Stats.EnemyKillsScore + Player2Stats.TimeTakenScore + Player2Stats.HealthLeftScore)).ToString();
        p1totalText.text = (Player1Stats.EnemyKillsScore + Player1Stats.TimeTakenScore + Player1Stats.HealthLeftScore).ToString();
        p2totalText.text = (Player2Stats.EnemyKillsScore + Player2Stats.TimeTakenScore + Player2Stats.HealthLeftScore).ToString();
        // The level shown is the stored LevelNumber minus one, e.g. a stored 3 shows LEVEL 2
        // COMPLETED.
        levelText.text = "LEVEL " + (PlayerPrefs.GetInt("LevelNumber") - 1) + " COMPLETED";
        StartCoroutine(UpdateTotalScore());
    }
    public void NextLevel()
    {
        StartCoroutine(Fading());
    }
    IEnumerator Fading()
    {
        // The time scale is reset so the fade animation runs even if play was paused.
        Time.timeScale = 1f;
        fadeAnim.SetBool("Fade", true);
        yield return new WaitUntil(() => fade.color.a == 1);
        //goes to co-op victory screen
        SceneManager.LoadScene(7);
    }
    IEnumerator UpdateTotalScore()
    {
        // Waits in scaled time, so the totals change two seconds of game time after the screen
        // opens.
        yield return new WaitForSeconds(2f);
        FindObjectOfType<AudioManager>().Play("Hit");
        totalText.text = (Player1Stats.Score + Player2Stats.Score).ToString();
        p1totalText.text = (Player1Stats.Score).ToString();
        p2totalText.text = (Player2Stats.Score).ToString();
    }
}
