/*
 * Fills the single-player level score screen from GameStats and the stored level number, then
 * after two seconds replaces the total with GameStats.Score. NextLevel fades the screen to black
 * and loads scene 1 once the fade image is fully opaque.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UpdateScores : MonoBehaviour
{
    public TextMeshProUGUI enemiesText;
    public TextMeshProUGUI healthText;
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI totalText;
    public TextMeshProUGUI levelText;

    public Image fade;
    public Animator fadeAnim;
    private void Start()
    {
        //sets the end level score and level number in the score screen
        enemiesText.text = (GameStats.EnemyKillsScore).ToString();
        healthText.text = (GameStats.HealthLeftScore).ToString();
        timeText.text = (GameStats.TimeTakenScore).ToString();
        // The first total shown is the sum of the three category scores, later replaced by
        // GameStats.Score.
        totalText.text = (GameStats.EnemyKillsScore + GameStats.TimeTakenScore + GameStats.HealthLeftScore).ToString();
        // The stored LevelNumber minus one is shown, e.g. 5 gives LEVEL 4 COMPLETED.
        levelText.text = "LEVEL " + (PlayerPrefs.GetInt("LevelNumber") - 1) + " COMPLETED";
        StartCoroutine(UpdateTotalScore());
        
    }
    public void NextLevel()
    {
        StartCoroutine(Fading());
    }
    IEnumerator Fading()
    {
        //uses co-routines for fading effect
        Time.timeScale = 1f;
        fadeAnim.SetBool("Fade", true);
        // Loading waits until the fade image's alpha is exactly 1.
        yield return new WaitUntil(() => fade.color.a == 1);
        SceneManager.LoadScene(1);
    }
    IEnumerator UpdateTotalScore()
    {
        yield return new WaitForSeconds(2f);
        FindObjectOfType<AudioManager>().Play("Hit");
        totalText.text = (GameStats.Score).ToString();
    }
}
