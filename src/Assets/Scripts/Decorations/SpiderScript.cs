/*
 * Runs four UI spiders that climb in short hops and return to their spawn spots. Each index has
 * two coroutines: moveSpider tweens the image and raises its flag in animateSpiderBool during each
 * hop, and animateSpider polls that flag to flip through seven sprite frames. Start records the
 * spawn spots, and moveSpider first reads them at least 20 s later.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SpiderScript : MonoBehaviour {
    public Sprite[] spiderSprites;
    public Image[] spiderImages;
    private Vector3[] spiderSpawnSpots = new Vector3[4];
    private bool[] animateSpiderBool = new bool[4];

    void Start() {
        spiderSpawnSpots[0] = spiderImages[0].transform.position;
        spiderSpawnSpots[1] = spiderImages[1].transform.position;
        spiderSpawnSpots[2] = spiderImages[2].transform.position;
        spiderSpawnSpots[3] = spiderImages[3].transform.position;
    }

    void OnEnable() {
        StartCoroutine(animateSpider(0));
        StartCoroutine(animateSpider(1));
        StartCoroutine(animateSpider(2));
        StartCoroutine(animateSpider(3));

        // Spawn all spiders initially
        StartCoroutine(moveSpider(0));
        StartCoroutine(moveSpider(1));
        StartCoroutine(moveSpider(2));
        StartCoroutine(moveSpider(3));
    }

    void OnDisable() {
        StopSpiders();
    }

    /// <summary>
    /// The flag is checked every 0.5 s and only between full cycles, so a started seven-frame cycle
    /// finishes even after the hop ends; spiderSprites needs at least seven entries.
    /// </summary>
    IEnumerator animateSpider(int spiderIndex) {
        while(true) {
            yield return new WaitForSeconds(0.5f);
            while (animateSpiderBool[spiderIndex]) {
                for (int i = 0; i < 7; i++) {
                    spiderImages[spiderIndex].sprite = spiderSprites[i];
                    yield return new WaitForSeconds(0.15f);
                }
            }
        }
    }

    IEnumerator moveSpider(int spiderIndex) {
        int distance = 0;
        int randDist = 0;
        GameObject spider = spiderImages[spiderIndex].gameObject;

        yield return new WaitForSeconds(UnityEngine.Random.Range(20, 100));

        // Hops of 2–8 units repeat until their total reaches 15, e.g. 5 + 4 + 7 = 16 ends after
        // three hops.
        while (distance < 15) {
            // Move spider to open position
            randDist = UnityEngine.Random.Range(2, 9);
            distance += randDist;

            iTween.MoveBy(spider, iTween.Hash("y", randDist, "speed", 0.2f, "easeType", iTween.EaseType.linear));
            animateSpiderBool[spiderIndex] = true;

            // Wait for spider open animation to complete
            while (iTween.Count(spider) > 0) {
                yield return new WaitForSeconds(0.15f);
            }
            // Stop spider animation from playing
            animateSpiderBool[spiderIndex] = false;

            // Wait random amount of time to spawn new spider
            yield return new WaitForSeconds(UnityEngine.Random.Range(0, 30));
        }
        // Reset back to original spawn point
        spider.transform.position = spiderSpawnSpots[spiderIndex];
        StartCoroutine(moveSpider(spiderIndex));
    }

    /// <summary>
    /// Clears every flag and stops the tweens on each spider image; the flag array holds four
    /// entries.
    /// </summary>
    void StopSpiders() {
        for (int i = 0; i < spiderImages.Length; i++) {
            animateSpiderBool[i] = false;
            iTween.Stop(spiderImages[i].gameObject);
        }
    }
}
