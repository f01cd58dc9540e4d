// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform (hierarchy and placement).
namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component
    {
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        internal virtual void CopyLocal(Transform src)
        {
            lp = src.lp;
            lr = src.lr;
            ls = src.ls;
        }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        /// <summary>
        /// Unlike Unity, where localEulerAngles can also be read, this property has only a setter,
        /// which turns degrees into a rotation with Quaternion.Euler.
        /// </summary>
        public Vector3 localEulerAngles { set => lr = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => _parent == null ? lp : _parent.localToWorldMatrix.MultiplyPoint3x4(lp);
            set => lp = _parent == null ? value : _parent.worldToLocalMatrix.MultiplyPoint3x4(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? lr : _parent.rotation * lr;
            set => lr = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        /// <summary>
        /// This property is read-only in this stub, while Unity's eulerAngles also has a setter.
        /// </summary>
        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 lossyScale => _parent == null ? ls : Vector3.Scale(_parent.lossyScale, ls);

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        /// <summary>
        /// Unity also lets up and right be set, but here both are read-only.
        /// </summary>
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(lp, lr, ls);
                return _parent == null ? m : _parent.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        /// <summary>
        /// relativeTo has no default here, whereas Unity's Translate uses Space.Self when it is
        /// left out.
        /// </summary>
        public void Translate(Vector3 translation, Space relativeTo) =>
            position += relativeTo == Space.World ? translation : rotation * translation;

        /// <summary>
        /// This overload also requires relativeTo, while Unity's Vector3 overload defaults it to
        /// Space.Self.
        /// </summary>
        public void Rotate(Vector3 eulers, Space relativeTo) => Turn(Quaternion.Euler(eulers), relativeTo);
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) => Turn(Quaternion.AngleAxis(angle, axis), relativeTo);
        void Turn(Quaternion q, Space relativeTo)
        {
            if (relativeTo == Space.Self) lr = lr * q;
            else rotation = q * rotation;
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        internal bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t._parent)
                if (t == parent) return true;
            return false;
        }

        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent || (p != null && p.IsChildOf(this))) return;
            var go = gameObject;
            bool was = go.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (p != null && p.gameObject.asset && !go.asset) MakeAsset(this);
            if (was != go.activeInHierarchy)
            {
                if (was) Lifecycle.Deactivate(go);
                else Lifecycle.Activate(go);
            }
        }
        static float Div(float a, float b) => b == 0f ? a : a / b;
        static void MakeAsset(Transform t)
        {
            t.gameObject.asset = true;
            GameObject.scene.Remove(t.gameObject);
            foreach (var c in t.children) MakeAsset(c);
        }

        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
            {
                t = part == ".." ? t._parent : t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void DetachChildren()
        {
            foreach (var c in children.ToArray()) c.SetParent(null, true);
        }

        List<Transform> Siblings => _parent?.children;
        public void SetSiblingIndex(int index)
        {
            var s = Siblings;
            if (s == null) return;
            s.Remove(this);
            s.Insert(Math.Clamp(index, 0, s.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        /// <summary>
        /// In this stub the value is stored apart from localPosition, so setting it moves nothing;
        /// in Unity, changing anchoredPosition also changes localPosition.
        /// </summary>
        public Vector2 anchoredPosition { get; set; }

        internal override void CopyLocal(Transform src)
        {
            base.CopyLocal(src);
            if (src is RectTransform r)
            {
                anchorMin = r.anchorMin;
                anchorMax = r.anchorMax;
                sizeDelta = r.sizeDelta;
                anchoredPosition = r.anchoredPosition;
            }
        }
    }
}
