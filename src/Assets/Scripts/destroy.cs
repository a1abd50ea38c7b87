/*
 * Destroys its GameObject destroyTime seconds (default 2) after Start.
 */
using System;
using UnityEngine;

public class destroy : MonoBehaviour
{
    public int destroyTime = 2;

    private void Start()
    {
        UnityEngine.Object.Destroy(base.gameObject, destroyTime);
    }
}
