// Stand-in for the chest kit (FCMain, FCProp): a chest that opens and closes, showing a copy of its prop's
// m_Prefab while open.
using UnityEngine;

public class FCProp : MonoBehaviour
{
    public GameObject m_Prefab;
}

public class FCMain : MonoBehaviour
{
    GameObject shown;

    public bool IsOpen { get; private set; }

    public void ToggleOpen()
    {
        if (IsOpen) Close();
        else Open();
    }

    void Open()
    {
        IsOpen = true;
        FCProp prop = GetComponentInChildren<FCProp>();
        if (prop == null || prop.m_Prefab == null) return;
        shown = (GameObject)Instantiate(prop.m_Prefab, prop.transform.position, prop.transform.rotation);
        shown.transform.SetParent(prop.transform, true);
        shown.SetActive(true);
    }

    public void Close()
    {
        IsOpen = false;
        if (shown != null) Destroy(shown);
        shown = null;
    }
}
