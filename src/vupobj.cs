using UnityEngine;

/// <summary>
/// Public fields are serialized by Unity, so renaming them loses the values set in the Inspector.
/// </summary>
public class vupobj : MonoBehaviour {

    public int num;
    public int aorb;
    public int dyntex;
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
