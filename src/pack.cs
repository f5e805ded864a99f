using UnityEngine;

/// <summary>
/// Both lifecycle methods are empty, so this component does no work.
/// </summary>
public class pack : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {
    }
}
