/*
 * Base for conditional tasks, giving each one a MyInterface slot that holds the agent's target
 * interface.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
    public class BaseConditionalTask : Conditional
    {
        [Tooltip("The agent's TargetInterface, usually shared")]
        public SharedTargetInterface MyInterface;
    }
}
