/*
 * Chooses one level objective at random and, every frame, measures progress toward it, showing the
 * count on screen and opening the exit once the target is met. Start picks the objective and finds
 * either the single-player or the co-op game manager. A short coroutine then swaps a mega-kill
 * objective for a fixed entry when no mega enemy has appeared. CheckObjectives, driven from
 * Update, copies the counters from whichever manager was found and compares them with the target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ObjectiveManager : MonoBehaviour
{
    /// <summary>
    /// The active objective, chosen from objectives in Start and possibly replaced by
    /// WaitTillSpawned half a second later.
    /// </summary>
    private Objective objective;
    public Objective[] objectives;

    public TextMeshProUGUI objectiveText;

    /// <summary>
    /// Set to true once the target is reached; nothing in this class sets it back to false.
    /// </summary>
    public bool allowExit;

    public int enemiesKilled;
    public int megaEnemiesKilled;
    public int coinsCollected;
    public int chestsOpened;

    GameManager gm;
    CoOpGameManager cgm;

    private void Start()
    {
        //sets the correct game manager script
        if(FindObjectOfType<GameManager>() != null)
        {
            gm = FindObjectOfType<GameManager>();
        }
        else
        {
            cgm = FindObjectOfType<CoOpGameManager>();
        }

        // The integer Random.Range excludes its upper bound, so every index from 0 to Length - 1
        // can be picked.
        int randomIndex = Random.Range(0, objectives.Length);
        objective = objectives[randomIndex];

        StartCoroutine(WaitTillSpawned());
    }
    private IEnumerator WaitTillSpawned()
    {
        //waits for the mega enemy to spawn in (if it does)
        yield return new WaitForSeconds(0.5f);
        Random.Range(0, objectives.Length);
        GameObject[] megas = GameObject.FindGameObjectsWithTag("Mega");
        // With no object tagged Mega in the scene, a mega-kill objective is replaced by the entry
        // at index 4.
        if(objective.objectiveType == ObjectiveTypes.MegaEnemyKills && megas.Length == 0)
        {
            objective = objectives[4];
        }
    }
    public void CheckObjectives()
    {
        //sets the correct kill amounts based on if its single player or co-op
        if(gm != null)
        {
            enemiesKilled = gm.enemiesKilled;
            megaEnemiesKilled = gm.megaEnemiesKilled;
            coinsCollected = gm.moneyCollected;
        }
        else
        {
            // Co-op shares kill counts but keeps money per player, so coins collected are the sum
            // of both players.
            enemiesKilled = cgm.enemiesKilled;
            megaEnemiesKilled = cgm.megaEnemiesKilled;
            coinsCollected = cgm.p1moneyCollected + cgm.p2moneyCollected;
        }
        switch (objective.objectiveType)
        {
            case ObjectiveTypes.EnemyKills:
                // Reaching or passing the target counts, e.g. a target of 10 with 10 kills sets
                // allowExit.
                if( objective.target <= enemiesKilled)
                {
                    allowExit = true;
                }
                // Shows the objective text followed by count slash target, e.g. "... 3/10".
                objectiveText.text = objective.objectiveText + " " + enemiesKilled + "/" + objective.target;
                break;

            case ObjectiveTypes.MegaEnemyKills:
                if (objective.target <= megaEnemiesKilled)
                {
                    allowExit = true;
                }
                objectiveText.text = objective.objectiveText + " " + megaEnemiesKilled + "/" + objective.target;
                break;

            case ObjectiveTypes.CoinsCollected:
                if (objective.target <= coinsCollected)
                {
                    allowExit = true;
                }
                objectiveText.text = objective.objectiveText + " " + coinsCollected + "/" + objective.target;
                break;

            case ObjectiveTypes.ChestsOpened:
                if (objective.target <= chestsOpened)
                {
                    allowExit = true;
                }
                objectiveText.text = objective.objectiveText + " " + chestsOpened + "/" + objective.target;
                break;
        }
    }
    private void Update()
    {
        CheckObjectives();
    }
}
