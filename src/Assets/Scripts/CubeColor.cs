namespace GameEnums
{
    // The face each colour turns to the front: cubeScript.SetCubeColor and mainScript.fixPlaneRotation
    public enum CubeColor
    {
        Green = 0,
        Orange = 1,
        Purple = 2,
        Blue = 3,
        Red = 4,
        Yellow = 5
    }
}
