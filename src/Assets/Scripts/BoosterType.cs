namespace GameEnums
{
    // Index of the booster button in boosterSelect
    public enum BoosterType
    {
        XP = 0,
        Moves = 1,
        Time = 2,
        Cubos = 3
    }
}
