/*
 * Sets the object's world rotation to _fixedEulerAngles once, at Start.
 */
using UnityEngine;

public class fixRotation : MonoBehaviour
{
    public Vector3 _fixedEulerAngles = new Vector3(0f, 0f, 0f);

    private void Start()
    {
        base.transform.eulerAngles = this._fixedEulerAngles;
    }
}
