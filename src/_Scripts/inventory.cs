/*
 * Shows the Bomb and Nuke balances from the store inventory and spends them on cubes in play. A
 * nuke puts every cube in mainScript.cubiArray into its destroyList and starts destroyer(2) at
 * once. A bomb is first armed by UseBomb; Update then raycasts the next click, and Detonate queues
 * the hit cube with its neighbours for destroyer(1). Before taking one item from the store, each
 * action rechecks the item balance and CanUse.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;

// The bomb and nuke bar shown in play. The buttons call UseBomb / UseNuke;
// an armed bomb goes off on the next cube the player touches.
public class inventory : MonoBehaviour {

    public static inventory instance;

    public Image bombImage, nukeImage;
    // [0] none in stock, [1] in stock
    public Sprite[] bombSprites, nukeSprites;
    public Text bombAmountText, nukeAmountText;

    private bool bombArmed;
    private float shownY;

    void Awake() {
        instance = this;
        shownY = transform.position.y;
    }

    void Start() {
        UpdateSprites();
    }

    public void MoveIn() {
        bombArmed = false;
        UpdateSprites();
        // The bar starts 3 units below the resting height saved in Awake and bounces up into
        // place.
        transform.position = transform.position.SetY(shownY - 3f);
        iTween.MoveTo(gameObject, iTween.Hash("y", shownY, "time", 1.5f, "easetype", "easeOutBounce"));
    }

    public void UpdateSprites() {
        UpdateBombAmount();
        UpdateNukeAmount();
    }

    public void UpdateBombAmount() {
        int bombs = StoreInventory.GetItemBalance("Bomb");
        bombAmountText.text = bombs.ToString();
        bombImage.sprite = bombSprites[bombs > 0 ? 1 : 0];
    }

    public void UpdateNukeAmount() {
        int nukes = StoreInventory.GetItemBalance("Nuke");
        nukeAmountText.text = nukes.ToString();
        nukeImage.sprite = nukeSprites[nukes > 0 ? 1 : 0];
    }

    // play runs and the cubes can be touched
    private bool CanUse() {
        mainScript main = mainScript.instance;
        return main.canPlay && main.canInteract && !main.beingDestroyed && !main.roundComplete && !main.gameOver;
    }

    public void UseBomb() {
        // Pressing the button again disarms the bomb; with no bombs, or when play does not allow
        // it, the bomb always ends up disarmed.
        if (StoreInventory.GetItemBalance("Bomb") < 1 || !CanUse()) {
            bombArmed = false;
        } else {
            bombArmed = !bombArmed;
        }
        UpdateBombAmount();
    }

    public void UseNuke() {
        if (StoreInventory.GetItemBalance("Nuke") < 1 || !CanUse()) {
            return;
        }
        mainScript main = mainScript.instance;
        // destroyList is cleared first so that it holds exactly the cubes this item picked.
        main.destroyList.Clear();
        main.destroyList.AddRange(main.cubiArray);
        StoreInventory.TakeItem("Nuke", 1);
        StatTracker.nukesUsed++;
        Achievements.IncrementCheevo("Nuclear_Option", (int)StatTracker.nukesUsed);
        main.StartCoroutine(main.destroyer(2));
    }

    void Update() {
        // Only a click made while armed is handled; a click that misses every cube keeps the bomb
        // armed.
        if (!bombArmed || !Input.GetMouseButtonDown(0) || !CanUse()) {
            return;
        }
        RaycastHit hit;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit) && hit.collider.gameObject.tag == "cubi") {
            Detonate(hit.collider.gameObject);
        }
    }

    // the chosen cube and the cubes around it
    private void Detonate(GameObject chosen) {
        bombArmed = false;
        // The balance is checked again because it may have dropped since arming; if so, the bomb
        // just disarms.
        if (StoreInventory.GetItemBalance("Bomb") < 1) {
            UpdateBombAmount();
            return;
        }
        mainScript main = mainScript.instance;
        Vector3 center = chosen.transform.position;
        // The grid spacing is taken as the distance to the nearest other cube, so the blast
        // follows the board's scale.
        float spacing = float.MaxValue;
        foreach (GameObject cubi in main.cubiArray) {
            float distance = Vector3.Distance(cubi.transform.position, center);
            if (cubi != chosen && distance < spacing) {
                spacing = distance;
            }
        }
        main.destroyList.Clear();
        main.destroyList.Add(chosen);
        foreach (GameObject cubi in main.cubiArray) {
            Vector3 offset = cubi.transform.position - center;
            // A box of ±1.5 spacings takes up to the 8 cubes around the chosen one: with spacing
            // 1, a cube at offset (1, 1) is inside and one at (2, 0) is not.
            if (cubi != chosen && Mathf.Abs(offset.x) < spacing * 1.5f && Mathf.Abs(offset.y) < spacing * 1.5f) {
                main.destroyList.Add(cubi);
            }
        }
        Debug.Log("Bomb on " + chosen.name + ": " + main.destroyList.Count + " cubes");
        StoreInventory.TakeItem("Bomb", 1);
        StatTracker.bombsUsed++;
        Achievements.IncrementCheevo("Bomber_Man", (int)StatTracker.bombsUsed);
        main.StartCoroutine(main.destroyer(1));
    }
}
