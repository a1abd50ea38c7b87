using System;
using UnityEngine;

public class destroy : MonoBehavior
{
    public int destroyTime = 2;

    private void Start()
    {
        UnityEngine.Object.Destroy(base.gameObject, (float)destroyTime);
    }
}
