/*
 * Names four kinds of bonus: time, moves, Cubos and XP.
 */
namespace GameEnums
{
    public enum BonusType
    {
        Time,
        Moves,
        Cubos,
        XP
    }
}
