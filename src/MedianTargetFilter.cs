/*
 * Target filter that writes the mean of the agent's own position and all candidate positions to
 * Position, and takes the first candidate as Target. It always succeeds. With no candidates, it
 * clears Target and sets Position to the agent's own position.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Belvaren")]
public class MedianTargetFilter : TargetFilter
{
    public SharedTargetInterface MyInterface;
    public SharedVector3 Position;

    public override void OnStart()
    {
        base.OnStart();
        // Forced off after the base start, overriding any value set on the task.
        AcceptNonEntity = false;
    }

    public override TaskStatus OnUpdate()
    {
        base.OnUpdate();

        if (AvailableTargets.Value.Count > 0)
        {
            Vector3 averagePos = MyInterface.Value.Position;
            for (int i = 0; i < AvailableTargets.Value.Count; ++i)
            {
                averagePos += AvailableTargets.Value[i].Position;
            }

            // The agent's own position counts as one more point. With self at (0,0,0) and
            // candidates at (3,0,0) and (6,0,0), the sum is (9,0,0) over 3, giving (3,0,0).
            Position.Value = averagePos / (AvailableTargets.Value.Count + 1);
            Target.Value = AvailableTargets.Value[0];
        }
        else
        {
            Target.Value = null;
            Position.Value = MyInterface.Value.Position;
        }

        return TaskStatus.Success;
    }
}
