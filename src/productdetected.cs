using UnityEngine;
using Vuforia;

/// <summary>
/// Sits on the product's object target. Vuforia calls it when the target's tracking changes; once the
/// product is tracked it hides the scan prompt, which newmenu.Update takes as the product recognised.
/// </summary>
public class productdetected : MonoBehaviour, ITrackableEventHandler {

    public GameObject pleasescantargettext;

    // Use this for initialization
    void Start () {
        TrackableBehaviour trackable = GetComponent<TrackableBehaviour>();
        if (trackable)
            trackable.RegisterTrackableEventHandler(this);
    }

    public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus) {
        if (newStatus == TrackableBehaviour.Status.TRACKED)
            pleasescantargettext.SetActive(false);
    }
}
