using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("The until failure task will keep executing its child task until the child task returns failure.")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=41")]
    [TaskIcon("{SkinColor}UntilFailureIcon.png")]
    public class UntilFailure : Decorator
    {
        /// <summary>
        /// Starts as Inactive so the child runs at least once. Each Success lets it run again, and
        /// the first Failure stops the loop.
        /// </summary>
        private TaskStatus executionStatus = TaskStatus.Inactive;

        // Overrides the standard CanExecute. Will be able to execute if the previous execution status is inactive or success.
        public override bool CanExecute()
        {
            // Continue to execute as long as the child isn't returning failure.
            return executionStatus == TaskStatus.Success || executionStatus == TaskStatus.Inactive;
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
