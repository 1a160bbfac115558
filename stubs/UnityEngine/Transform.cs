// Stand-in for UnityEngine.Transform: hierarchy and local/world position, rotation and scale.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos = Vector3.zero;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;

        internal Transform()
        {
        }

        internal virtual Vector3 GetLocalPosition()
        {
            return localPos;
        }

        internal virtual void SetLocalPosition(Vector3 value)
        {
            localPos = value;
        }

        internal virtual void CopyLocalStateFrom(Transform source)
        {
            SetLocalPosition(source.GetLocalPosition());
            localRot = source.localRot;
            localScl = source.localScl;
        }

        // ---- local values ----

        public Vector3 localPosition
        {
            get { return GetLocalPosition(); }
            set { SetLocalPosition(value); }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRot.eulerAngles; }
            set { localRot = Quaternion.Euler(value); }
        }

        // ---- world values ----

        public Vector3 position
        {
            get { return (object)parentRef == null ? GetLocalPosition() : parentRef.TransformPoint(GetLocalPosition()); }
            set { SetLocalPosition((object)parentRef == null ? value : parentRef.InverseTransformPoint(value)); }
        }

        public Quaternion rotation
        {
            get { return (object)parentRef == null ? localRot : parentRef.rotation * localRot; }
            set { localRot = (object)parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// This property is internal here, while Unity's lossyScale is public and read-only.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return (object)parentRef == null ? localScl : Vector3.Scale(parentRef.lossyScale, localScl); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = GetLocalPosition() + localRot * Vector3.Scale(localScl, point);
            return (object)parentRef == null ? inParent : parentRef.TransformPoint(inParent);
        }

        /// <summary>
        /// This method is internal here, while Unity's InverseTransformPoint is public.
        /// </summary>
        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = (object)parentRef == null ? point : parentRef.InverseTransformPoint(point);
            Vector3 v = Quaternion.Inverse(localRot) * (inParent - GetLocalPosition());
            return new Vector3(SafeDivide(v.x, localScl.x), SafeDivide(v.y, localScl.y), SafeDivide(v.z, localScl.z));
        }

        private static float SafeDivide(float value, float divisor)
        {
            return divisor == 0f ? 0f : value / divisor;
        }

        // ---- movement ----

        public void Rotate(Vector3 axis, float angle)
        {
            localRot = Quaternion.Normalize(localRot * Quaternion.AngleAxis(angle, axis));
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            Vector3 offset = position - point;
            position = point + q * offset;
            rotation = Quaternion.Normalize(q * rotation);
        }

        // ---- hierarchy ----

        public Transform parent
        {
            get { return parentRef; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while ((object)t.parentRef != null)
                {
                    t = t.parentRef;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
            {
                // This stub throws ArgumentOutOfRangeException, where Unity throws UnityException
                // with the same message.
                throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
            }
            return children[index];
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; (object)t != null; t = t.parentRef)
            {
                if ((object)t == (object)parent)
                {
                    return true;
                }
            }
            return false;
        }

        public Transform Find(string n)
        {
            if (n == null)
            {
                return null;
            }
            string[] parts = n.Split('/');
            Transform current = this;
            for (int p = 0; p < parts.Length; p++)
            {
                if (parts[p].Length == 0)
                {
                    continue;
                }
                Transform next = null;
                for (int i = 0; i < current.children.Count; i++)
                {
                    Transform child = current.children[i];
                    if (!child.destroyed && child.gameObjectRef.name == parts[p])
                    {
                        next = child;
                        break;
                    }
                }
                if ((object)next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (destroyed || (object)p == (object)parentRef)
            {
                return;
            }
            if ((object)p != null && p.IsChildOf(this))
            {
                Debug.LogError("Cannot make a transform a child of itself or of one of its children.");
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            GameObject go = gameObjectRef;
            bool wasActive = go.activeInHierarchy;
            List<GameObject> activeBefore = wasActive ? go.CollectActiveSubtree() : null;
            SceneData scene = root.gameObjectRef.sceneData;

            DetachRaw();
            if ((object)p == null)
            {
                go.sceneData = scene;
                scene.roots.Add(go);
            }
            else
            {
                parentRef = p;
                p.children.Add(this);
            }

            if (worldPositionStays)
            {
                rotation = worldRotation;
                if ((object)parentRef != null)
                {
                    Vector3 parentScale = parentRef.lossyScale;
                    localScl = new Vector3(SafeDivide(worldScale.x, parentScale.x), SafeDivide(worldScale.y, parentScale.y),
                        SafeDivide(worldScale.z, parentScale.z));
                }
                else
                {
                    localScl = worldScale;
                }
                position = worldPosition;
            }

            bool nowActive = go.activeInHierarchy;
            if (wasActive && !nowActive)
            {
                GameObject.RunDeactivation(activeBefore);
            }
            else if (!wasActive && nowActive)
            {
                go.RunActivation();
            }
        }

        internal void SetParentRaw(Transform p)
        {
            DetachRaw();
            parentRef = p;
            p.children.Add(this);
        }

        internal void DetachRaw()
        {
            if ((object)parentRef != null)
            {
                parentRef.children.Remove(this);
                parentRef = null;
            }
            else if (gameObjectRef.sceneData != null)
            {
                gameObjectRef.sceneData.roots.Remove(gameObjectRef);
            }
        }
    }
}
