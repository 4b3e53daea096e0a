using UnityEngine;
using Vuforia;

/// <summary>
/// Shows what hangs under a trackable while its target is seen: found activates the direct
/// children (so their OnEnable runs), lost deactivates them.
/// </summary>
public class SendMessageTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
{
    private TrackableBehaviour m_TrackableBehaviour;

    void Start()
    {
        m_TrackableBehaviour = GetComponent<TrackableBehaviour>();
        if (m_TrackableBehaviour != null)
        {
            m_TrackableBehaviour.RegisterTrackableEventHandler(this);
        }
    }

    public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
    {
        bool found = newStatus == TrackableBehaviour.Status.DETECTED ||
                     newStatus == TrackableBehaviour.Status.TRACKED ||
                     newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(found);
        }
    }
}
