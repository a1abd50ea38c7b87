/*
 * Sets a cube's rotation from a color, using one fixed set of euler angles per CubeColor, then
 * passes the object to mainScript.fixPlaneRotation. The int overload treats a negative value as
 * the cube's stored colorFacing.
 */
using UnityEngine;
using GameEnums;

public class cubeScript : MonoBehaviour
{
    public int cubiNumber;
    public int column;
    public int colorFacing;

    public void SetCubeColor(int color = -1)
    {
        if (color < 0)
        {
            color = colorFacing;
        }
        SetCubeColor((CubeColor)color);
    }

    public void SetCubeColor(CubeColor color)
    {
        // A color not matched below keeps zero rotation, the same as Yellow.
        Vector3 euler = Vector3.zero;
        if (color == CubeColor.Green)
        {
            euler = new Vector3(0, 270, 0);
        }
        else if (color == CubeColor.Orange)
        {
            euler = new Vector3(0, 90, 0);
        }
        else if (color == CubeColor.Purple)
        {
            euler = new Vector3(0, 180, 180);
        }
        else if (color == CubeColor.Blue)
        {
            euler = new Vector3(0, 90, 270);
        }
        else if (color == CubeColor.Red)
        {
            euler = new Vector3(0, 90, 90);
        }
        else if (color == CubeColor.Yellow)
        {
            euler = new Vector3(0, 0, 0);
        }
        transform.eulerAngles = euler;
        mainScript.instance.fixPlaneRotation(gameObject);
    }
}   
