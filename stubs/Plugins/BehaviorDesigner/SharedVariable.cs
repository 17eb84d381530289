// Stand-in for Behavior Designer's shared variables (BehaviorDesigner.Runtime): SharedVariable, SharedVariable<T> and SharedRotation.
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// A value a task reads or writes. A task field whose variable has a Name (or IsShared) is
    /// bound, when its tree loads, to the tree's variable of that name.
    /// </summary>
    [Serializable]
    public abstract class SharedVariable
    {
        public string Name;
        public bool IsShared;

        public abstract object GetValue();
        public abstract void SetValue(object value);
    }

    [Serializable]
    public abstract class SharedVariable<T> : SharedVariable
    {
        [SerializeField] protected T mValue;

        public T Value
        {
            get { return mValue; }
            set { mValue = value; }
        }

        public override object GetValue() { return mValue; }
        public override void SetValue(object value) { mValue = value == null ? default(T) : (T)value; }
        public override string ToString() { return mValue == null ? "(null)" : mValue.ToString(); }
    }

    [Serializable]
    public class SharedRotation : SharedVariable<Quaternion> { }
}
