/*
 * Pans the backdrop texture in two 9 second iTween phases. First the X offset goes from 0 to 0.33;
 * then the Y offset goes from 0.33 to 0 while the enemy moves linearly to y 7.4. iTween reports
 * values through the named onupdate and onComplete methods, and a call repeating every 0.1 seconds
 * copies the current offsets to the material.
 */
using System.Collections;
using UnityEngine;

public class backdropscript : MonoBehaviour
{
    private Hashtable verticalScroll;
    private Hashtable horizontalScroll;
    private Hashtable enemyMove;
    public GameObject enemy;
    private float Yoffset = 0.33f;
    private float Xoffset = 0.01f;

    private void Start()
    {
        this.horizontalScroll = new Hashtable();
        this.horizontalScroll.Add("from", 0f);
        this.horizontalScroll.Add("to", 0.33f);
        this.horizontalScroll.Add("time", 9f);
        // iTween calls these methods by name, so startVerticalScroll and updateXoffset must keep
        // their names.
        this.horizontalScroll.Add("onComplete", "startVerticalScroll");
        this.horizontalScroll.Add("onupdate", "updateXoffset");
        this.verticalScroll = new Hashtable();
        this.verticalScroll.Add("from", 0.33f);
        this.verticalScroll.Add("to", 0f);
        this.verticalScroll.Add("time", 9f);
        this.verticalScroll.Add("onupdate", "updateYoffset");
        this.enemyMove = new Hashtable();
        this.enemyMove.Add("y", 7.4f);
        this.enemyMove.Add("easetype", "linear");
        this.enemyMove.Add("time", 9f);
        iTween.ValueTo(base.gameObject, this.horizontalScroll);
        base.InvokeRepeating("setEnemyBackground", 0f, 0.1f);
    }

    public void startVerticalScroll()
    {
        iTween.ValueTo(base.gameObject, this.verticalScroll);
        iTween.MoveTo(this.enemy, this.enemyMove);
    }

    public void updateXoffset(float newValue)
    {
        this.Xoffset = newValue;
    }

    public void updateYoffset(float newValue)
    {
        this.Yoffset = newValue;
    }

    private void setEnemyBackground()
    {
        // Once the vertical tween reaches 0 the material is no longer updated, so the last applied
        // offset stays.
        if (this.Yoffset > 0f)
        {
            this.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(this.Xoffset, this.Yoffset);
        }
    }
}
