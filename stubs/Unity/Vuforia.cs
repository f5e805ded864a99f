// Stand-in for Vuforia: the object tracker, the VuMark manager and trackable behaviours. There is no camera
// here, so the host says what the camera sees (CameraView); a target counts as tracked only while the
// object tracker, which finds it, runs.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Vuforia
{
    /// <summary>The host's side: what the camera sees.</summary>
    public static class CameraView
    {
        /// <summary>Ids of the VuMarks in view.</summary>
        public static readonly List<string> VuMarks = new List<string>();
        /// <summary>Names of the object targets in view.</summary>
        public static readonly HashSet<string> Targets = new HashSet<string>();
    }

    public abstract class Tracker
    {
        public bool IsActive { get; private set; }
        public bool Start() => IsActive = true;
        public void Stop() => IsActive = false;
    }

    public class ObjectTracker : Tracker { }

    public class TrackerManager
    {
        readonly ObjectTracker objectTracker = new ObjectTracker();
        readonly StateManager stateManager = new StateManager();

        public static TrackerManager Instance { get; } = new TrackerManager();
        public T GetTracker<T>() where T : Tracker => objectTracker as T;
        public StateManager GetStateManager() => stateManager;
    }

    public class StateManager
    {
        readonly VuMarkManager vuMarkManager = new VuMarkManager();
        public VuMarkManager GetVuMarkManager() => vuMarkManager;
    }

    public class VuMarkManager
    {
        public IEnumerable<VuMarkBehaviour> GetActiveBehaviours()
        {
            if (!TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive)
                return new VuMarkBehaviour[0];
            return CameraView.VuMarks.Select(id => new VuMarkBehaviour { VuMarkTarget = new VuMarkTarget { InstanceId = new InstanceId { StringValue = id } } }).ToArray();
        }
    }

    public class VuMarkBehaviour
    {
        public VuMarkTarget VuMarkTarget;
    }

    public class VuMarkTarget
    {
        public InstanceId InstanceId;
    }

    public class InstanceId
    {
        public string StringValue;
    }

    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NO_POSE, TRACKED }

        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();
        public string TrackableName = "";
        public Status CurrentStatus { get; private set; }

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) => handlers.Add(handler);

        // Each frame, as Vuforia does, tells the handlers when the target is found or lost.
        void Update()
        {
            Status now = CameraView.Targets.Contains(TrackableName) && TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive ? Status.TRACKED : Status.NO_POSE;
            if (now == CurrentStatus)
                return;
            Status previous = CurrentStatus;
            CurrentStatus = now;
            foreach (ITrackableEventHandler h in handlers.ToArray())
                h.OnTrackableStateChanged(previous, now);
        }
    }

    public class ObjectTargetBehaviour : TrackableBehaviour { }
}
