/*
 * Serializable ExternalBehavior subclass that adds no members of its own.
 */
namespace BehaviorDesigner.Runtime
{
    #region Serialized behavior tree class

    [System.Serializable]
    public class ExternalBehaviorTree : ExternalBehavior { }

    #endregion
}
