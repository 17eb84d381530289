// Stand-in for the A* Pathfinding Project's Path, ABPath and MonoModifier.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public abstract class Path
    {
        /// <summary>Called once when the path has been calculated (or failed).</summary>
        public OnPathDelegate callback;
        /// <summary>The nodes the path goes through.</summary>
        public List<GraphNode> path = new List<GraphNode>();
        /// <summary>The points to follow, in world space.</summary>
        public List<Vector3> vectorPath = new List<Vector3>();

        private readonly List<object> _claimed = new List<object>();

        public PathCompleteState CompleteState { get; internal set; }
        public string errorLog { get; private set; } = "";

        internal void Fail(string message)
        {
            errorLog += message;
            CompleteState = PathCompleteState.Error;
        }

        /// <summary>Marks the path as in use by o (paths are not pooled here; claims are only tracked).</summary>
        public void Claim(object o)
        {
            if (o == null) throw new ArgumentNullException("o");
            if (_claimed.Contains(o)) Debug.LogError("You have already claimed the path with that object (" + o + "). Are you claiming the path with the same object twice?");
            else _claimed.Add(o);
        }

        public void Release(object o, bool silent = false)
        {
            if (o == null) throw new ArgumentNullException("o");
            if (!_claimed.Remove(o) && !silent) Debug.LogError("You are releasing a path with an object that has not claimed it (" + o + ").");
        }
    }

    /// <summary>A path from a start point to an end point.</summary>
    public class ABPath : Path
    {
        public GraphNode startNode;
        public GraphNode endNode;
        public Vector3 originalStartPoint;
        public Vector3 originalEndPoint;
        /// <summary>The start and end nodes' positions once the path has been searched.</summary>
        public Vector3 startPoint;
        public Vector3 endPoint;

        public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback = null)
        {
            return new ABPath { originalStartPoint = start, startPoint = start, originalEndPoint = end, endPoint = end, callback = callback };
        }
    }

    /// <summary>A component that post-processes calculated paths.</summary>
    public abstract class MonoModifier : MonoBehaviour, IPathModifier
    {
        public abstract int Order { get; }
        public virtual void PreProcess(Path p) { }
        public abstract void Apply(Path p);
    }
}
