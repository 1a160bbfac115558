/*
 * Calls ManualAwake and then ManualStart on every ManualActivatableMonoBehaviour beneath a root
 * object, so the caller controls when these components initialise. Each phase runs either in one
 * pass or one component per frame. The IEnumerator methods only run when passed to StartCoroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class ManualActivatableMonoBehaviour : MonoBehaviour
{
    public abstract void ManualStart();
    public abstract void ManualAwake();
}

public static class ManualGameObjectActivator
{
    public static IEnumerator StartSyncronousGameObjectsManualActivation(GameObject sceneObject, Action callback = null)
    {
        // GetComponentsInChildren includes the root itself and, by Unity's default, skips inactive
        // objects.
        ManualActivatableMonoBehaviour[] gameObjects = sceneObject.GetComponentsInChildren<ManualActivatableMonoBehaviour>();
        SyncronizedManualAwake(gameObjects);
        // Every ManualAwake finishes, and a frame's end passes, before any ManualStart runs.
        yield return new WaitForEndOfFrame();
        SyncronizedManualStart(gameObjects);

        if (callback != null)
            callback();
    }

    public static void SyncronizedManualAwake(ManualActivatableMonoBehaviour[] gameObjects)
    {
        for (int i = 0; i < gameObjects.Length; i++)
        {
            gameObjects[i].ManualAwake();
        }
    }

    public static void SyncronizedManualStart(ManualActivatableMonoBehaviour[] gameObjects)
    {
        for (int i = 0; i < gameObjects.Length; i++)
        {
            gameObjects[i].ManualStart();
        }
    }

    public static IEnumerator AsyncronizedManualAwake(ManualActivatableMonoBehaviour[] gameObjects)
    {
        for (int i = 0; i < gameObjects.Length; i++)
        {
            gameObjects[i].ManualAwake();
            // Spreads the calls out, so n components take n frames.
            yield return new WaitForEndOfFrame();
        }
    }

    public static IEnumerator AsyncronizedManualStart(ManualActivatableMonoBehaviour[] gameObjects)
    {
        for (int i = 0; i < gameObjects.Length; i++)
        {
            gameObjects[i].ManualStart();
            yield return new WaitForEndOfFrame();
        }
    }
}
