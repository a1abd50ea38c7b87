/*
 * Shows either the static background or all the dynamic ones according to the shared
 * bgDynamic.dynamicBGs flag, both on enable and whenever bgDynamic calls UpdateBG.
 */
using UnityEngine;

public class dynamicOrstaticBG : MonoBehaviour
{
    public GameObject staticBG;
    public GameObject[] dynamicBG;

    private void OnEnable()
    {
        this.UpdateBG();
    }

    public void UpdateBG()
    {
        if (bgDynamic.dynamicBGs)
        {
            this.staticBG.SetActive(false);
            for (int a = 0; a < this.dynamicBG.Length; a++)
            {
                this.dynamicBG[a].SetActive(true);
            }
        }
        else
        {
            this.staticBG.SetActive(true);
            for (int b = 0; b < this.dynamicBG.Length; b++)
            {
                this.dynamicBG[b].SetActive(false);
            }
        }
    }
}
