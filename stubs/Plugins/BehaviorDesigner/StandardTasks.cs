// Stand-in for Behavior Designer's standard tasks that trees are built from: Sequence, Parallel, Repeater, Wait, Idle.
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("Runs its children in order until one fails: fails then, succeeds when all succeed.")]
    public class Sequence : Composite
    {
        private int currentChildIndex;
        private TaskStatus executionStatus = TaskStatus.Inactive;

        public override int CurrentChildIndex() { return currentChildIndex; }
        public override bool CanExecute() { return currentChildIndex < Children.Count && executionStatus != TaskStatus.Failure; }
        public override void OnChildExecuted(TaskStatus childStatus) { currentChildIndex++; executionStatus = childStatus; }
        public override void OnConditionalAbort(int childIndex) { currentChildIndex = childIndex; executionStatus = TaskStatus.Inactive; }
        public override void OnEnd() { currentChildIndex = 0; executionStatus = TaskStatus.Inactive; }
    }

    [TaskDescription("Runs all children at once: fails (ending the others) as soon as one fails, succeeds when all succeed.")]
    public class Parallel : Composite
    {
        private int currentChildIndex;
        private TaskStatus[] executionStatus = new TaskStatus[0];

        public override bool CanRunParallelChildren() { return true; }
        public override int CurrentChildIndex() { return currentChildIndex; }
        public override bool CanExecute() { return currentChildIndex < Children.Count; }

        public override void OnChildStarted(int childIndex)
        {
            if (executionStatus.Length != Children.Count) executionStatus = new TaskStatus[Children.Count];
            currentChildIndex++;
            executionStatus[childIndex] = TaskStatus.Running;
        }

        public override void OnChildExecuted(int childIndex, TaskStatus childStatus) { executionStatus[childIndex] = childStatus; }

        public override TaskStatus OverrideStatus(TaskStatus status)
        {
            bool complete = true;
            for (int i = 0; i < executionStatus.Length; i++)
            {
                if (executionStatus[i] == TaskStatus.Failure) return TaskStatus.Failure;
                if (executionStatus[i] == TaskStatus.Running) complete = false;
            }
            return complete ? TaskStatus.Success : TaskStatus.Running;
        }

        public override void OnEnd()
        {
            currentChildIndex = 0;
            for (int i = 0; i < executionStatus.Length; i++) executionStatus[i] = TaskStatus.Inactive;
        }
    }

    [TaskDescription("Runs its child count times (or forever), once per frame at most; with endOnFailure it stops when the child fails.")]
    public class Repeater : Decorator
    {
        public SharedInt count = 1;
        public SharedBool repeatForever;
        public SharedBool endOnFailure;
        private int executionCount;
        private TaskStatus executionStatus = TaskStatus.Inactive;

        public override bool CanExecute()
        {
            return (repeatForever.Value || executionCount < count.Value) && (!endOnFailure.Value || executionStatus != TaskStatus.Failure);
        }

        public override void OnChildExecuted(TaskStatus childStatus) { executionCount++; executionStatus = childStatus; }
        public override void OnEnd() { executionCount = 0; executionStatus = TaskStatus.Inactive; }
    }

    [TaskDescription("Runs for waitTime seconds (game time), then succeeds. Paused time does not count.")]
    public class Wait : Action
    {
        /// <summary>
        /// Unlike the library's Wait, this stub has no random wait range (randomWait,
        /// randomWaitMin, randomWaitMax), so it always waits exactly waitTime.
        /// </summary>
        public SharedFloat waitTime = 1f;
        private float startTime;
        private float pauseTime = -1f;

        public override void OnStart() { startTime = Time.time; }
        public override TaskStatus OnUpdate() { return Time.time - startTime >= waitTime.Value ? TaskStatus.Success : TaskStatus.Running; }

        public override void OnPause(bool paused)
        {
            if (paused) pauseTime = Time.time;
            else if (pauseTime >= 0f) { startTime += Time.time - pauseTime; pauseTime = -1f; }
        }
    }

    [TaskDescription("Runs forever.")]
    public class Idle : Action
    {
        public override TaskStatus OnUpdate() { return TaskStatus.Running; }
    }
}
