// Stand-in for the Unity engine: Transform and RectTransform, with parent/child maths
// (position, rotation, scale, TransformPoint, SetParent with worldPositionStays).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform _Parent;
        internal readonly List<Transform> _Children = new List<Transform>();
        internal Vector3 _LocalPosition = Vector3.zero;
        internal Quaternion _LocalRotation = Quaternion.identity;
        internal Vector3 _LocalScale = Vector3.one;

        public Vector3 localPosition { get { return _LocalPosition; } set { _LocalPosition = value; } }
        public Quaternion localRotation { get { return _LocalRotation; } set { _LocalRotation = value; } }
        public Vector3 localScale { get { return _LocalScale; } set { _LocalScale = value; } }

        public Vector3 position
        {
            get { return _Parent == null ? _LocalPosition : _Parent.TransformPoint(_LocalPosition); }
            set { _LocalPosition = _Parent == null ? value : _Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _Parent == null ? _LocalRotation : _Parent.rotation * _LocalRotation; }
            set { _LocalRotation = _Parent == null ? value : Quaternion.Inverse(_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return _LocalRotation.eulerAngles; } set { _LocalRotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale { get { return _Parent == null ? _LocalScale : Vector3.Scale(_Parent.lossyScale, _LocalScale); } }

        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Transform parent { get { return _Parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t._Parent != null) t = t._Parent; return t; } }
        public int childCount { get { return _Children.Count; } }
        public Transform GetChild(int index) { return _Children[index]; }
        public IEnumerator GetEnumerator() { return _Children.ToArray().GetEnumerator(); }

        /// <summary>
        /// Only direct children are matched by name here, unlike Unity, which also accepts a
        /// slash-separated path such as "a/b" to reach deeper descendants.
        /// </summary>
        public Transform Find(string name)
        {
            foreach (Transform child in _Children) if (child.name == name) return child;
            return null;
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 v = _LocalRotation * Vector3.Scale(_LocalScale, point) + _LocalPosition;
            return _Parent == null ? v : _Parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 v = _Parent == null ? point : _Parent.InverseTransformPoint(point);
            v = Quaternion.Inverse(_LocalRotation) * (v - _LocalPosition);
            return new Vector3(Divide(v.x, _LocalScale.x), Divide(v.y, _LocalScale.y), Divide(v.z, _LocalScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
        public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Translate(float x, float y, float z, Space relativeTo = Space.Self) { Translate(new Vector3(x, y, z), relativeTo); }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) _LocalRotation = _LocalRotation * q;
            else rotation = q * rotation;
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (newParent == _Parent) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            Engine.ChangeActive(gameObject, () =>
            {
                if (_Parent != null) _Parent._Children.Remove(this);
                _Parent = newParent;
                if (newParent != null) newParent._Children.Add(this);
            });
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                _LocalScale = new Vector3(Divide(scale.x, parentScale.x), Divide(scale.y, parentScale.y), Divide(scale.z, parentScale.z));
            }
        }

        /// <summary>
        /// A transform with no parent is left where it is in this stub, unlike Unity, which moves a
        /// root object to the end of its scene's root list.
        /// </summary>
        public void SetAsLastSibling()
        {
            if (_Parent == null) return;
            _Parent._Children.Remove(this);
            _Parent._Children.Add(this);
        }

        static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }
    }

    /// <summary>
    /// sizeDelta is a plain field and anchoredPosition maps straight onto localPosition, unlike
    /// Unity, which places a RectTransform from its anchors and pivot.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get { return new Vector2(_LocalPosition.x, _LocalPosition.y); }
            set { _LocalPosition = new Vector3(value.x, value.y, _LocalPosition.z); }
        }
    }
}
