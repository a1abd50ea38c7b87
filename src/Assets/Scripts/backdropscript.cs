using System.Collections;
using UnityEngine;

public class backdropscript : MonoBehaviour
{
    private Hashtable bdV;
    private Hashtable bdH;
    private Hashtable eV;
    public GameObject enemy;
    private float Yoffset = 0.33f;
    private float Xoffset = 0.01f;

    private void Start()
    {
        this.bdH = new Hashtable();
        this.bdH.Add("from", 0f);
        this.bdH.Add("to", 0.33f);
        this.bdH.Add("time", 9f);
        this.bdH.Add("onComplete", "startV");
        this.bdH.Add("onupdate", "updateFromValue1");
        this.bdV = new Hashtable();
        this.bdV.Add("from", 0.33f);
        this.bdV.Add("to", 0f);
        this.bdV.Add("time", 9f);
        this.bdV.Add("onupdate", "updateFromValue2");
        this.eV = new Hashtable();
        this.eV.Add("y", 7.4f);
        this.eV.Add("easetype", "linear");
        this.eV.Add("time", 9f);
        iTween.ValueTo(base.gameObject, this.bdH);
        base.InvokeRepeating("setEnemyBackground", 0f, 0.1f);
    }

    public void startV()
    {
        iTween.ValueTo(base.gameObject, this.bdV);
        iTween.MoveTo(this.enemy, this.eV);
    }

    public void updateFromValue1(float newValue)
    {
        this.Xoffset = newValue;
    }

    public void updateFromValue2(float newValue)
    {
        this.Yoffset = newValue;
    }

    private void setEnemyBackground()
    {
        if (this.Yoffset > 0f)
        {
            this.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(this.Xoffset, this.Yoffset);
        }
    }
}
