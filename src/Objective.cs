using UnityEngine;

/// <summary>
/// Asset describing one objective; objectiveType decides what advances progress toward target.
/// </summary>
[CreateAssetMenu(fileName = "Objective", menuName = "Objects/Objective", order = 1)]
public class Objective : ScriptableObject
{
    //Text that will be shown to the player
    public string objectiveText;
    //Type of objective which will determin how much to increment targetText by
    public ObjectiveTypes objectiveType;
    //The amount needed to complete the objective
    public int target;
}
