/*
 * Builds a rectangular frame of light objects in local space around the screen edge. It sizes the
 * frame from the screen aspect, places alternating copies of two prefabs up both sides and along
 * top and bottom, and keeps every copy in lightList so Blink, DestroyLight and Vanish can act on
 * them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LorvelinSkillGambleLightCtrl : MonoBehaviour {

    private const float height_size = 9.6f;
    private const float margin = 0.5f;

    [SerializeField] private Vector2 offset = new Vector2(1.4f, 1.4f);
    public GameObject gamebleLight1;
    public GameObject gamebleLight2;

    float horizontalNum = 0f;

    float width_size = 0f;
    float width_pos = 0f;
    float height_pos = 0f;

    List<GameObject> lightList = new List<GameObject>();

    void Start()
    {      
        GenerateLight();
    }

    public void GenerateLight() {
        CalculateWidth();
        GenerateVertical();
        GenerateHorizontal();
    }

    void CalculateWidth()
    {
        // Worked case at 1920x1080: aspect 1.778, width_size 17.07, width_pos 16.57, 33.13 / 1.4
        // rounds to 24. That is cut to 23, and offset.x becomes 33.13 / 24 = 1.381. Positive
        // counts are forced odd, and the count + 1 gaps span the full width. Because offset.x is
        // overwritten, a second GenerateLight starts from the adjusted spacing.
        float aspect = (float)Screen.width / (float)Screen.height;
        width_size = height_size * aspect;
        width_pos = width_size - margin;
        height_pos = 9.1f;
        horizontalNum = Mathf.Round(2 * width_pos / offset.x);
        horizontalNum = ((horizontalNum - 1) % 2) == 1? horizontalNum - 1:horizontalNum;
        offset.x = 2 * width_pos / (horizontalNum + 1);
    }

    void GenerateVertical()
    {
        // Each side column starts at the bottom edge, y = -9.1, and steps up by offset.y. With 1.4
        // that gives -9.1, -7.7 and so on, while i * offset.y + 1 stays below 19.2. Even indices
        // use gamebleLight1 and odd ones use gamebleLight2.
        for (int i = 0; i * offset.y + 1 < height_size * 2; i++)
        {
            GameObject go = (i % 2 == 0)? GameObject.Instantiate(gamebleLight1) : GameObject.Instantiate(gamebleLight2);
            go.transform.SetParent(transform);
            go.transform.localPosition = new Vector3(-width_pos, i*offset.y - height_pos  , 0);
            lightList.Add(go);
        }

        for (int i = 0; i * offset.y + 1 < height_size * 2; i++)
        {
            GameObject go = (i % 2 == 0)? GameObject.Instantiate(gamebleLight1) : GameObject.Instantiate(gamebleLight2);
            go.transform.SetParent(transform);
            go.transform.localPosition = new Vector3(width_pos, i*offset.y - height_pos  , 0);
            lightList.Add(go);
        }
    }

    void GenerateHorizontal()
    {
        // Row lights sit at (i + 1) * offset.x - width_pos, so x = -width_pos and x = width_pos
        // are skipped. Those corner spots belong to the side columns. The bottom row starts with
        // gamebleLight2 and the top row with gamebleLight1.
        for (int i = 0; i < horizontalNum; i++)
        {
            GameObject go = (i % 2 == 0)? GameObject.Instantiate(gamebleLight2) : GameObject.Instantiate(gamebleLight1);
            go.transform.SetParent(transform);
            go.transform.localPosition = new Vector3((i + 1) * offset.x - width_pos, -height_pos  , 0);
            lightList.Add(go);
        }

        for (int i = 0; i < horizontalNum; i++)
        {
            GameObject go = (i % 2 == 0)? GameObject.Instantiate(gamebleLight1) : GameObject.Instantiate(gamebleLight2);
            go.transform.SetParent(transform);
            go.transform.localPosition = new Vector3((i+1)*offset.x - width_pos, height_pos  , 0);
            lightList.Add(go);
        }
    }

    public void DestroyLight()
    {
        foreach (GameObject go in lightList) {
            // Stops emission on every light and forgets them. The whole object, lights included,
            // is destroyed a second later so live particles can fade. If the object is inactive
            // the coroutine cannot start, so nothing is destroyed here.
            go.GetComponent<ParticleSystem>().Stop(true);
        }
        lightList.Clear();
        if (gameObject.activeSelf) {
            StartCoroutine (DelayDestroyLight());
        }
    }


    IEnumerator DelayDestroyLight()
    {
        yield return new WaitForSeconds (1f);
        GameObject.Destroy (gameObject);
    }

    public void Blink() {
        foreach (GameObject go in lightList) {
            ParticleSystem ps = go.GetComponent<ParticleSystem>();
            // Makes each light flash by dropping its start delay, cutting particle lifetime to 0.1
            // seconds and setting emission to 5 per second.
            ps.startDelay = 0.0f;
            ps.startLifetime = 0.1f;
            ps.emissionRate = 5;
        }
    }

    public void Vanish() {
        foreach (GameObject go in lightList) {
            // Destroys the lights at once but keeps this object, so GenerateLight can build a new
            // frame.
            GameObject.Destroy(go);
        }
        this.lightList.Clear();
    }

}
