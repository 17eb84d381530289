using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("The return success task will always return success except when the child task is running.")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=39")]
    [TaskIcon("{SkinColor}ReturnSuccessIcon.png")]
    public class ReturnSuccess : Decorator
    {
        /// <summary>
        /// Last status the child reported. It stays Inactive until the child first finishes, which
        /// lets CanExecute start the child once.
        /// </summary>
        private TaskStatus executionStatus = TaskStatus.Inactive;

        // Overrides the standard CanExecute. Can execute while inactive or while its child task is running.
        public override bool CanExecute()
        {
            // If the task is inactive or the child is still running then it can execute.
            return executionStatus == TaskStatus.Inactive || executionStatus == TaskStatus.Running;
        }

        // Store the execution status so it can be used to determine if the task can execute.
        public override void OnChildExecuted(TaskStatus childStatus)
        {
            executionStatus = childStatus;
        }

        // Turns a failure of the child into success, any other status is passed on.
        public override TaskStatus Decorate(TaskStatus status) {
            // Only Failure is rewritten. Running and Success pass through, so a running child
            // keeps this decorator running.
            if (status == TaskStatus.Failure) {
                return TaskStatus.Success;
            }
            return status;
        }

        // Reset the decorator.
        public override void OnEnd() {
            // Without this reset, a Success or Failure left over from the previous run would block
            // the child on the next run.
            executionStatus = TaskStatus.Inactive;
        }
    }
}
