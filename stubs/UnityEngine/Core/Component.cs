// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal bool awoken, started, enableCalled;
        GameObject _go;

        /// <summary>
        /// Here a component takes whatever GameObject.pendingOwner holds at the moment it is built,
        /// while Unity warns against creating a MonoBehaviour with new and leaves such an instance
        /// without a game object.
        /// </summary>
        public Component() { _go = GameObject.pendingOwner; }

        public GameObject gameObject { get => _go; internal set => _go = value; }
        public Transform transform => _go?.transform;
        public override string name { get => _go?.name; set { if (_go != null) _go.name = value; } }

        public T GetComponent<T>() => _go.GetComponent<T>();
        public T[] GetComponents<T>() => _go.GetComponents<T>();
        public T GetComponentInChildren<T>() => _go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => _go.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (destroyed || gameObject == null || !gameObject.activeInHierarchy || !awoken) return;
                if (value) Lifecycle.Enable(this);
                else Lifecycle.Disable(this);
            }
        }
        public bool isActiveAndEnabled => _enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Scheduler.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, value == null ? 0 : 1) ?? Messages.Find(GetType(), methodName, 0);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var e = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
            return e == null ? null : Scheduler.Start(this, e, methodName);
        }
        public void StopCoroutine(string methodName) => Scheduler.Stop(c => c.owner == this && c.method == methodName);
        public void StopAllCoroutines() => Scheduler.Stop(c => c.owner == this);

        public void Invoke(string methodName, float time) => Scheduler.invokes.Add(new Scheduler.Timer { owner = this, method = methodName, due = Time.time + time });
        public void CancelInvoke(string methodName) => Scheduler.invokes.RemoveAll(t => t.owner == this && t.method == methodName);
    }
}
