// Stand-in for UnityEngine.LineRenderer: keeps its points; draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        private sealed class Points
        {
            public WeakReference<LineRenderer> owner;
            public readonly List<Vector3> list = new List<Vector3>();
        }

        // A copy made by Instantiate gets its own list with the same points.
        private Points points;

        private List<Vector3> List
        {
            get
            {
                LineRenderer owner;
                if (points == null || !points.owner.TryGetTarget(out owner) || !ReferenceEquals(owner, this))
                {
                    Points copy = new Points { owner = new WeakReference<LineRenderer>(this) };
                    if (points != null)
                    {
                        copy.list.AddRange(points.list);
                    }
                    else
                    {
                        // A new line renderer starts with the engine's two default points.
                        copy.list.Add(Vector3.zero);
                        copy.list.Add(new Vector3(0f, 0f, 1f));
                    }
                    points = copy;
                }
                return points.list;
            }
        }

        public int positionCount
        {
            get { return List.Count; }
            set
            {
                List<Vector3> list = List;
                int count = Math.Max(0, value);
                if (count < list.Count)
                {
                    list.RemoveRange(count, list.Count - count);
                }
                while (list.Count < count)
                {
                    list.Add(Vector3.zero);
                }
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            List<Vector3> list = List;
            if (index < 0 || index >= list.Count)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            list[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            List<Vector3> list = List;
            if (index < 0 || index >= list.Count)
            {
                Debug.LogError("LineRenderer.GetPosition index out of bounds!");
                return Vector3.zero;
            }
            return list[index];
        }

        // Like the engine, writes at most positionCount points; positionCount itself is not changed.
        public void SetPositions(Vector3[] positions)
        {
            List<Vector3> list = List;
            int count = Math.Min(list.Count, positions.Length);
            for (int i = 0; i < count; i++)
            {
                list[i] = positions[i];
            }
        }

        public int GetPositions(Vector3[] positions)
        {
            List<Vector3> list = List;
            int count = Math.Min(list.Count, positions.Length);
            for (int i = 0; i < count; i++)
            {
                positions[i] = list[i];
            }
            return count;
        }
    }
}
