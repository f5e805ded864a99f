using UnityEngine;

/// <summary>
/// Keeps this object on the ImageTarget's pose, at the scale ARSCALE that Vup sets.
/// </summary>
public class linktoimagetarget : MonoBehaviour {

    public float ARSCALE = 1.0f;
    private GameObject imagetarget = null;

    // Use this for initialization
    void Start () {
        imagetarget = GameObject.Find("ImageTarget");
    }

    // Update is called once per frame
    void Update () {
        if (imagetarget)
        {
            transform.position = imagetarget.transform.position;
            transform.rotation = imagetarget.transform.rotation;
            transform.localScale = new Vector3(ARSCALE, ARSCALE, ARSCALE);
        }
    }
}
