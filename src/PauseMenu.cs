/*
 * Pauses and resumes play from the Cancel button or the menu buttons, and fades out before loading
 * another scene. Toggling flips paused, mirrors it into GameStats, shows the menu and calls
 * PauseObjects. PauseObjects freezes time, stops or starts the active manager's timer and disables
 * or enables the player controls. ChangeScene marks all stat holders paused, then Fading restores
 * the time scale and loads the scene once the fade image is fully opaque.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
    public GameObject pauseMenu;

    public bool paused;

    public Image fade;
    public Animator fadeAnim;

    GameManager gm;
    CoOpGameManager cgm;

    private void Start()
    {
        // A scene starts unpaused; ChangeScene's pause only lasts until the fade ends.
        GameStats.IsPaused = false;
        paused = GameStats.IsPaused;
    }
    void Update()
    {
        //same pause script as normal
        if (Input.GetButtonDown("Cancel"))
        {
            FindObjectOfType<AudioManager>().Play("Pause");
            paused = !paused;
            GameStats.IsPaused = paused;
            pauseMenu.SetActive(paused);
            PauseObjects();
        }
        
    }
    /// <summary>
    /// Looks the managers up again on each call; an object named Main Camera means single player,
    /// otherwise the co-op manager is used.
    /// </summary>
    void PauseObjects()
    {
        //sets the correct game manager script
        if (GameObject.Find("Main Camera") != null)
        {
            gm = GameObject.Find("Main Camera").GetComponent<GameManager>();
        }
        else
        {
            cgm = FindObjectOfType<CoOpGameManager>();
        }

        if (paused)
        {
            // A zero time scale halts physics and scaled time, but the game timers are stopped
            // here by hand.
            Time.timeScale = 0f;
            //stops timer for single player and co-op
            if (gm != null)
            {
                gm.timer.Stop();
            }
            else
            {
                cgm.timer.Stop();
            }
        }
        else
        {
            Time.timeScale = 1f;
            //starts timer for single player and co-op
            if (gm != null)
            {
                gm.timer.Start();
            }
            else
            {
                cgm.timer.Start();
            }
        }
        // A Player1 object means co-op, so both players' controller and movement scripts are
        // toggled; otherwise only the lone Player's are.
        if (GameObject.Find("Player1") != null)
        {
            GameObject player1 = GameObject.Find("Player1");
            player1.GetComponent<CharacterController2D>().enabled = !paused;
            player1.GetComponent<Player1Movement>().enabled = !paused;

            GameObject player2 = GameObject.Find("Player2");
            player2.GetComponent<CharacterController2D>().enabled = !paused;
            player2.GetComponent<Player2Movement>().enabled = !paused;
        }
        else
        {
            GameObject player = GameObject.Find("Player");
            player.GetComponent<CharacterController2D>().enabled = !paused;
            player.GetComponent<PlayerMovement>().enabled = !paused;
        }
        
    }

    public void Continue()
    {
        //continues the game
        FindObjectOfType<AudioManager>().Play("Click");
        // Resumes through the same PauseObjects path as the Cancel button, and also clears both
        // players' pause flags.
        paused = false;
        pauseMenu.SetActive(paused);
        PauseObjects();

        GameStats.IsPaused = paused;
        Player1Stats.IsPaused = paused;
        Player2Stats.IsPaused = paused;
    }

    public void ChangeScene(int sceneId)
    {
        //changes the scene to the main menu or restarts the current level
        FindObjectOfType<AudioManager>().Play("Click");
        GameStats.IsPaused = true;
        Player1Stats.IsPaused = true;
        Player2Stats.IsPaused = true;
        StartCoroutine(Fading(sceneId));
    }
    IEnumerator Fading(int sceneIndex)
    {
        //fades to black using co-routines
        Time.timeScale = 1f;
        // The time scale is reset first, because an Animator on scaled time would not advance the
        // fade while the game is paused.
        fadeAnim.SetBool("Fade", true);
        // Loading waits until the fade image's alpha is exactly 1.
        yield return new WaitUntil(() => fade.color.a == 1);
        SceneManager.LoadScene(sceneIndex);
    }
}
