/// <summary>
/// What an objective counts; ObjectiveManager reads the matching tally for each.
/// </summary>
public enum ObjectiveTypes
{
    EnemyKills,
    MegaEnemyKills,
    CoinsCollected,
    ChestsOpened
}
