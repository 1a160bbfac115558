// Host side: stands in for the engine's player loop (frames, time, scenes, input). No game script calls it.
using System;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static void Frame(float deltaTime = 1f / 60f)
        {
            if (deltaTime < 0f)
            {
                deltaTime = 0f;
            }
            SceneManager.BeginFrame();
            Input.HostBeginFrame();

            Time.unscaledFrameDelta = deltaTime;
            Time.unscaledTimeD += deltaTime;
            Time.realtimeD += deltaTime;
            Time.frameDelta = deltaTime * Time.timeScale;
            Time.timeD += (double)deltaTime * Time.timeScale;

            SceneManager.ProcessPendingLoads();
            MonoBehaviour.RunStarts();

            double step = Time.fixedDeltaTime;
            while (Time.fixedTimeD + step <= Time.timeD + 1e-7)
            {
                Time.fixedTimeD += step;
                Time.inFixedStep = true;
                try
                {
                    MonoBehaviour.RunFixedUpdate();
                    Physics2D.Simulate(Time.fixedDeltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                finally
                {
                    Time.inFixedStep = false;
                }
                step = Time.fixedDeltaTime;
            }

            MonoBehaviour.RunStarts();
            MonoBehaviour.RunUpdate();
            MonoBehaviour.RunInvokes();
            Coroutine.RunUpdatePhase();
            SceneManager.ProcessAsync();
            MonoBehaviour.RunLateUpdate();
            Coroutine.RunEndOfFramePhase();
            Object.ProcessPendingDestroys();
            Time.frameCount++;
        }

        public static void Frames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++)
            {
                Frame(deltaTime);
            }
        }

        public static void RunFor(float seconds, float deltaTime = 1f / 60f)
        {
            if (deltaTime <= 0f)
            {
                return;
            }
            int count = (int)Math.Ceiling(seconds / deltaTime - 1e-6);
            Frames(count, deltaTime);
        }

        public static void RegisterScene(string sceneName, Action build)
        {
            SceneManager.Register(sceneName, build);
        }

        public static void LoadScene(string sceneName)
        {
            SceneManager.LoadNow(sceneName, LoadSceneMode.Single);
        }

        public static void Reset()
        {
            foreach (GameObject go in GameObject.AllLive)
            {
                if (!go.destroyed)
                {
                    go.MarkDestroyedSilently();
                }
            }
            GameObject.ResetAll();
            MonoBehaviour.ResetAll();
            Coroutine.ResetAll();
            Object.ResetPending();
            SceneManager.ResetAll();
            Time.Reset();
            Input.HostReset();
            Physics2D.Reset();
            CallOtherHostResets();
        }

        private static void CallOtherHostResets()
        {
            foreach (Type type in typeof(EngineHost).Assembly.GetTypes())
            {
                if (type == typeof(Input) || type.IsGenericTypeDefinition)
                {
                    continue;
                }
                MethodInfo method = type.GetMethod("HostReset", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
                    null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(null, null);
                }
            }
        }

        public static void SetKey(KeyCode key, bool pressed)
        {
            Input.HostSetKey(key, pressed);
        }

        public static void SetAxis(string axis, float value)
        {
            Input.HostSetAxis(axis, value);
        }

        public static void SetTouches(params Touch[] touches)
        {
            Input.HostSetTouches(touches ?? new Touch[0]);
        }

        public static void SetMouse(Vector3 position, bool leftButtonPressed)
        {
            Input.HostSetMouse(position, leftButtonPressed);
        }
    }
}
