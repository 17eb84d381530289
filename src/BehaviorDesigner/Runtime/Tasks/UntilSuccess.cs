using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("The until success task will keep executing its child task until the child task returns success.")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=42")]
    [TaskIcon("{SkinColor}UntilSuccessIcon.png")]
    public class UntilSuccess : Decorator
    {
        /// <summary>
        /// Starts as Inactive so the child runs at least once. Each Failure lets it run again, and
        /// the first Success stops the loop.
        /// </summary>
        private TaskStatus executionStatus = TaskStatus.Inactive;

        // Overrides the standard CanExecute. Will be able to execute if the previous execution status is inactive or failure.
        public override bool CanExecute()
        {
            // Continue to execute as long as the child isn't returning success.
            return executionStatus == TaskStatus.Failure || executionStatus == TaskStatus.Inactive;
        }

        // Store the execution status so it can be used to determine if the task can execute.
        public override void OnChildExecuted(TaskStatus childStatus)
        {
            // CanExecute reads this on the next tick. A Running status also stops re-entry until
            // the child completes.
            executionStatus = childStatus;
        }

        // Reset the decorator.
        public override void OnEnd() {
            executionStatus = TaskStatus.Inactive;
        }
    }
}
