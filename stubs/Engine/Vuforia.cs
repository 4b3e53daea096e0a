// Stand-in for the Vuforia AR SDK, which can't be had here: datasets read from the downloaded xml,
// one ImageTargetBehaviour per target, and tracking states that the host sets in place of a camera.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Vuforia
{
    public static class VuforiaUnity
    {
        public enum StorageType { STORAGE_APP, STORAGE_APPRESOURCE, STORAGE_ABSOLUTE }
    }

    public class TrackerManager
    {
        static TrackerManager s_Instance;
        readonly ObjectTracker m_ObjectTracker = new ObjectTracker();
        readonly StateManager m_StateManager = new StateManager();

        public static TrackerManager Instance { get { return s_Instance ?? (s_Instance = new TrackerManager()); } }
        internal static void Reset() { s_Instance = null; CameraDevice.Instance.Start(); }

        public T GetTracker<T>() where T : Tracker { return m_ObjectTracker as T; }
        public StateManager GetStateManager() { return m_StateManager; }
    }

    public abstract class Tracker
    {
        public bool IsActive { get; private set; }
        public bool Start() { return IsActive = true; }
        public void Stop() { IsActive = false; }
    }

    public class ObjectTracker : Tracker
    {
        readonly List<DataSet> m_DataSets = new List<DataSet>();

        public DataSet CreateDataSet()
        {
            var set = new DataSet();
            m_DataSets.Add(set);
            return set;
        }

        public IEnumerable<DataSet> GetDataSets() { return m_DataSets.ToList(); }

        /// <summary>Creates one scene object with an ImageTargetBehaviour for each target of the set.</summary>
        public bool ActivateDataSet(DataSet dataSet)
        {
            if (dataSet.m_Targets.Count == 0 || dataSet.m_Behaviours.Count > 0)
                return false;
            foreach (var target in dataSet.m_Targets)
            {
                var go = new GameObject("ImageTarget");
                var behaviour = go.AddComponent<ImageTargetBehaviour>();
                behaviour.m_Name = target.Key;
                behaviour.m_Size = target.Value;
                dataSet.m_Behaviours.Add(behaviour);
            }
            return true;
        }

        public bool DeactivateDataSet(DataSet dataSet)
        {
            foreach (var behaviour in dataSet.m_Behaviours)
                if (behaviour != null)
                    Object.Destroy(behaviour.gameObject);
            dataSet.m_Behaviours.Clear();
            return true;
        }
    }

    public class DataSet
    {
        internal readonly List<KeyValuePair<string, Vector2>> m_Targets = new List<KeyValuePair<string, Vector2>>();
        internal readonly List<ImageTargetBehaviour> m_Behaviours = new List<ImageTargetBehaviour>();

        /// <summary>Reads the targets of the dataset xml; the .dat of the same name must lie beside it.</summary>
        public bool Load(string path, VuforiaUnity.StorageType storageType)
        {
            // The storage type is ignored and the path is used as given. Vuforia resolves the path
            // against the storage type and takes it as-is only for STORAGE_ABSOLUTE.
            if (!File.Exists(path) || !File.Exists(Path.ChangeExtension(path, ".dat")))
                return false;
            try
            {
                m_Targets.Clear();
                foreach (var target in XDocument.Load(path).Descendants("ImageTarget"))
                {
                    var size = ((string)target.Attribute("size") ?? "0 0").Split(' ')
                        .Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                    m_Targets.Add(new KeyValuePair<string, Vector2>((string)target.Attribute("name"), new Vector2(size[0], size[1])));
                }
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                m_Targets.Clear();
            }
            return m_Targets.Count > 0;
        }
    }

    public class StateManager
    {
        public IEnumerable<TrackableBehaviour> GetTrackableBehaviours() { return Object.FindObjectsOfType<TrackableBehaviour>(); }

        /// <summary>The trackables now detected or tracked.</summary>
        public IEnumerable<TrackableBehaviour> GetActiveTrackableBehaviours()
        {
            return GetTrackableBehaviours().Where(t => t.CurrentStatus == TrackableBehaviour.Status.DETECTED
                || t.CurrentStatus == TrackableBehaviour.Status.TRACKED || t.CurrentStatus == TrackableBehaviour.Status.EXTENDED_TRACKED);
        }
    }

    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NOT_FOUND = -1, UNKNOWN = 0, UNDEFINED = 1, DETECTED = 2, TRACKED = 3, EXTENDED_TRACKED = 4 }

        internal string m_Name;
        readonly List<ITrackableEventHandler> m_Handlers = new List<ITrackableEventHandler>();
        bool m_InView;

        public string TrackableName { get { return m_Name; } }
        public Status CurrentStatus { get; private set; } = Status.NOT_FOUND;

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { m_Handlers.Add(handler); }

        /// <summary>Host call in place of the camera: the target is now in view, or not. It is
        /// tracked while in view, enabled, and the camera and tracker run.</summary>
        public void SetInCameraView(bool inView) { m_InView = inView; }

        internal void UpdateStatus()
        {
            bool tracked = m_InView && enabled && CameraDevice.Instance.m_Started
                && TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive;
            // Only TRACKED and NOT_FOUND are ever set here. Vuforia itself also reports the other
            // states, such as DETECTED and EXTENDED_TRACKED.
            var status = tracked ? Status.TRACKED : Status.NOT_FOUND;
            if (status == CurrentStatus)
                return;
            var previous = CurrentStatus;
            CurrentStatus = status;
            foreach (var handler in m_Handlers.ToList())
                handler.OnTrackableStateChanged(previous, status);
        }
    }

    public class ImageTargetBehaviour : TrackableBehaviour
    {
        internal Vector2 m_Size;
        public Vector2 GetSize() { return m_Size; }
    }

    /// <summary>Hides its object's renderer, as Vuforia does for the target's own mesh.</summary>
    public class TurnOffBehaviour : MonoBehaviour
    {
        void Awake()
        {
            // This stub only disables the renderer. Vuforia's TurnOffBehaviour destroys the
            // object's mesh renderer and mesh filter.
            var r = GetComponent<Renderer>();
            if (r != null)
                r.enabled = false;
        }
    }

    public class CameraDevice
    {
        public static readonly CameraDevice Instance = new CameraDevice();
        internal bool m_Started = true;
        public bool Start() { return m_Started = true; }
        public bool Stop() { m_Started = false; return true; }
    }

    /// <summary>On the AR camera; each frame it brings the trackables' states up to date.</summary>
    public class VuforiaBehaviour : MonoBehaviour
    {
        public static VuforiaBehaviour Instance { get; private set; }

        void Awake() { Instance = this; }

        void Update()
        {
            foreach (var trackable in TrackerManager.Instance.GetStateManager().GetTrackableBehaviours())
                trackable.UpdateStatus();
        }
    }

    public class VuforiaRenderer
    {
        public enum RendererAPI { GL_20, GL_30, METAL, DIRECT3D11 }
        public static readonly VuforiaRenderer Instance = new VuforiaRenderer();
        /// <summary>
        /// This is a fixed answer whatever the device uses. Vuforia reports the graphics API
        /// actually in use.
        /// </summary>
        public RendererAPI GetRendererAPI() { return RendererAPI.GL_30; }
    }
}
