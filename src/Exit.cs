/*
 * Ends a level when players reach it and ObjectiveManager allows exit; otherwise it shows
 * completeText until they leave the trigger. In single-player, GameStats.LevelNumber is raised
 * before GameManager writes and saves the stats. In co-op, each entering object is hidden and
 * counted, and the level ends when the count reaches two.
 */
using UnityEngine;

public class Exit : MonoBehaviour
{
    public GameObject completeText;

    private bool isCoOp;
    private GameManager gm;
    private CoOpGameManager cgm;

    private int numberOfPlayersExited = 0;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The mode is detected again on every entry, in the same way the enemies do it in Start.
        if (GameObject.Find("Main Camera") != null)
        {
            gm = GameObject.Find("Main Camera").GetComponent<GameManager>();
            isCoOp = false;
        }
        else
        {
            isCoOp = true;
            cgm = FindObjectOfType<CoOpGameManager>();
        }

        ObjectiveManager om = FindObjectOfType<ObjectiveManager>();

        om.CheckObjectives();
        if (om.allowExit == true)
        {
            if(isCoOp == true)
            {
                collision.gameObject.SetActive(false);
                numberOfPlayersExited += 1;
                if(numberOfPlayersExited == 2)
                {
                    Player1Stats.LevelNumber++;
                    Player2Stats.LevelNumber++;
                    cgm.ExitLevel();
                    cgm.SaveStats();
                }
            }
            else
            {
                GameStats.LevelNumber++;
                if(gm != null)
                {
                    gm.ExitLevel();
                    gm.SaveStats();
                }               
            }
        }
        else
        {
            completeText.SetActive(true);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        completeText.SetActive(false);
    }
}
