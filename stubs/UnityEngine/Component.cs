// Stand-in for UnityEngine.Component: a part of a GameObject, with lookups that forward to it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectRef;

        public GameObject gameObject
        {
            get { return gameObjectRef; }
        }

        public Transform transform
        {
            get { return gameObjectRef == null ? null : gameObjectRef.transform; }
        }

        public string tag
        {
            get { return gameObjectRef.tag; }
            set { gameObjectRef.tag = value; }
        }

        internal override string GetObjectName()
        {
            return (object)gameObjectRef == null ? "" : gameObjectRef.name;
        }

        internal override void SetObjectName(string value)
        {
            if ((object)gameObjectRef != null)
            {
                gameObjectRef.name = value;
            }
        }

        public bool CompareTag(string tag)
        {
            return gameObjectRef.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return gameObjectRef.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObjectRef.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObjectRef.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return gameObjectRef.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObjectRef.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObjectRef.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return gameObjectRef.GetComponentInParent<T>(false);
        }

        public void SendMessage(string methodName, object value)
        {
            gameObjectRef.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            OnComponentDestroy();
            if (destroyed)
            {
                return;
            }
            destroyed = true;
            if ((object)gameObjectRef != null)
            {
                gameObjectRef.RemoveComponent(this);
            }
        }

        internal virtual void OnComponentDestroy()
        {
        }
    }
}
