/// <summary>
/// The stat a HealthPotion refills (Health, Mana) or raises the cap of (the Max ones).
/// </summary>
public enum Stats
{
    Health,
    Mana,
    MaxHealth,
    MaxMana,
    MaxMoney
}
