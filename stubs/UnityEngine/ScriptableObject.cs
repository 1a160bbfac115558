// Stand-in for UnityEngine.ScriptableObject: a data object made with CreateInstance.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        /// <summary>
        /// This overload is internal here, but Unity's CreateInstance(Type) is public, so code
        /// outside this assembly can only use the generic form.
        /// </summary>
        internal static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = CreateInstanceRaw(type);
            if (instance != null)
            {
                instance.SendCreationMessages();
            }
            return instance;
        }

        internal static ScriptableObject CreateInstanceRaw(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Instance of " + (type == null ? "null" : type.Name) + " couldn't be created.");
                return null;
            }
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            InitializeSerializedFields(instance);
            return instance;
        }

        internal void SendCreationMessages()
        {
            CallMessage("Awake");
            CallMessage("OnEnable");
        }

        private void CallMessage(string methodName)
        {
            for (Type t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
                    | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null)
                {
                    continue;
                }
                try
                {
                    method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                return;
            }
        }
    }
}
