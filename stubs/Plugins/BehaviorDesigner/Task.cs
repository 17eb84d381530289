// Stand-in for Behavior Designer's task base classes (BehaviorDesigner.Runtime.Tasks): Task, Action, Conditional, ParentTask, Composite, Decorator, TaskStatus and the task attributes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }

    /// <summary>Conditional aborts of a composite: which running branches its conditionals may interrupt.</summary>
    public enum AbortType { None, Self, LowerPriority, Both }

    [Serializable]
    public abstract class Task
    {
        protected GameObject gameObject;
        protected Transform transform;
        private Behavior owner;

        // Run state kept by the tree runner.
        [NonSerialized] internal bool runActive;
        [NonSerialized] internal int runStartTick = -1, runEndTick = -1;
        [NonSerialized] internal TaskStatus runLastStatus = TaskStatus.Inactive;

        public Behavior Owner
        {
            get { return owner; }
            set
            {
                owner = value;
                gameObject = value == null ? null : value.gameObject;
                transform = value == null ? null : value.transform;
            }
        }

        /// <summary>
        /// This stub's Task lacks the library's other Unity callbacks, such as OnFixedUpdate,
        /// OnLateUpdate and the collision and trigger methods. A task that overrides one of them
        /// will not build against it.
        /// </summary>
        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }
        public virtual void OnEnd() { }
        public virtual void OnPause(bool paused) { }
        public virtual void OnBehaviorComplete() { }
        public virtual void OnReset() { }
        public virtual void OnDrawGizmos() { }
    }

    [Serializable] public abstract class Action : Task { }

    [Serializable] public abstract class Conditional : Task { }

    [Serializable]
    public abstract class ParentTask : Task
    {
        /// <summary>The child tasks, run in order (an asset lists them as "Children").</summary>
        public List<Task> Children = new List<Task>();

        [NonSerialized] internal int runChild = -1;
        [NonSerialized] internal TaskStatus runChildStatus = TaskStatus.Success;
        [NonSerialized] internal List<int> runParallel = new List<int>();

        public virtual int MaxChildren() { return int.MaxValue; }
        public virtual bool CanRunParallelChildren() { return false; }
        public virtual int CurrentChildIndex() { return 0; }
        public virtual bool CanExecute() { return true; }
        public virtual TaskStatus Decorate(TaskStatus status) { return status; }
        public virtual TaskStatus OverrideStatus(TaskStatus status) { return status; }
        /// <summary>
        /// Only the indexed form exists here. The library's ParentTask also has a parameterless
        /// OnChildStarted.
        /// </summary>
        public virtual void OnChildStarted(int childIndex) { }
        public virtual void OnChildExecuted(TaskStatus childStatus) { }
        public virtual void OnChildExecuted(int childIndex, TaskStatus childStatus) { }
        public virtual void OnConditionalAbort(int childIndex) { }
    }

    [Serializable]
    public abstract class Composite : ParentTask
    {
        [SerializeField] protected AbortType abortType = AbortType.None;
        public AbortType AbortType { get { return abortType; } }
    }

    [Serializable]
    public abstract class Decorator : ParentTask
    {
        public override int MaxChildren() { return 1; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TaskCategoryAttribute : Attribute
    {
        public readonly string Category;
        public TaskCategoryAttribute(string category) { Category = category; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TaskDescriptionAttribute : Attribute
    {
        public readonly string Description;
        public TaskDescriptionAttribute(string description) { Description = description; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TaskIconAttribute : Attribute
    {
        public readonly string IconPath;
        public TaskIconAttribute(string iconPath) { IconPath = iconPath; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public readonly string Tooltip;
        public TooltipAttribute(string tooltip) { Tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class HelpURLAttribute : Attribute
    {
        public readonly string URL;
        public HelpURLAttribute(string url) { URL = url; }
    }
}
