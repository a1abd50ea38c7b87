/*
 * On every enable, destroys the previous clone and spawns a new active copy of the wizard as this
 * object's sibling.
 */
using UnityEngine;

public class WizSpawner : MonoBehaviour {
    public GameObject wizard;
	private GameObject ourWiz;

    void OnEnable() {
		if(ourWiz){
			Destroy(ourWiz);
		}
		ourWiz = Instantiate(wizard, wizard.transform.position, wizard.transform.rotation);
		ourWiz.transform.parent = transform.parent;

		ourWiz.SetActive(true);
    }
}
