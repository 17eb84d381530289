/*
 * Parent task whose MaxChildren returns 1, so it can hold at most one child task.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks
{
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=23")]
    [TaskIcon("{SkinColor}EntryIcon.png")]
    public class EntryTask : ParentTask
    {
        public override int MaxChildren() { return 1; }
    }
}
