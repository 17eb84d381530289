// Stand-in for Behavior Designer's Behavior, BehaviorTree and ExternalBehavior (BehaviorDesigner.Runtime): a tree component that loads its own copy of an external tree and runs it each frame.
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// A tree asset: { "$type": "ExternalBehaviorTree", "Variables": [ { "$type": "SharedFloat",
    /// "Name": "Speed", "mValue": 2 } ], "Root": { "$type": "Sequence", "Children": [ ... ] } }.
    /// </summary>
    public abstract class ExternalBehavior : ScriptableObject
    {
        public Task Root;
        public List<SharedVariable> Variables = new List<SharedVariable>();

        public SharedVariable GetVariable(string name)
        {
            if (Variables == null) return null;
            foreach (SharedVariable v in Variables)
                if (v != null && v.Name == name) return v;
            return null;
        }

        /// <summary>Sets the named variable; a missing one is added, typed after the value.</summary>
        public void SetVariableValue(string name, object value)
        {
            SharedVariable v = GetVariable(name);
            if (v == null)
            {
                v = TreeRunner.NewVariable(value);
                if (v == null)
                {
                    Debug.LogWarning("Behavior tree " + this.name + " has no variable " + name);
                    return;
                }
                v.Name = name;
                v.IsShared = true;
                if (Variables == null) Variables = new List<SharedVariable>();
                Variables.Add(v);
            }
            v.SetValue(value);
        }
    }

    public abstract class Behavior : MonoBehaviour
    {
        private enum State { Inactive, Running, Paused }

        [SerializeField] private bool startWhenEnabled = true;
        [SerializeField] private ExternalBehavior externalBehavior;

        private ExternalBehavior _tree;
        private TreeRunner _runner;
        private State _state;
        private bool _startCalled;

        public bool StartWhenEnabled { get { return startWhenEnabled; } set { startWhenEnabled = value; } }

        /// <summary>This agent's own copy of the external tree (its variables are the ones the tasks use).</summary>
        public ExternalBehavior ExternalBehavior { get { return Load() ? _tree : externalBehavior; } }

        /// <summary>Copies the external tree for this agent and binds its tasks, once.</summary>
        private bool Load()
        {
            if (_runner != null) return true;
            if (externalBehavior == null) return false;
            _tree = TreeRunner.Instantiate(externalBehavior);
            _runner = new TreeRunner(this, _tree);
            return true;
        }

        public SharedVariable GetVariable(string name)
        {
            return Load() ? _tree.GetVariable(name) : null;
        }

        public void SetVariableValue(string name, object value)
        {
            if (!Load()) return;
            bool existed = _tree.GetVariable(name) != null;
            _tree.SetVariableValue(name, value);
            if (!existed) _runner.Bind();
        }

        /// <summary>Loads the tree; no tree restarts when complete, so no values are kept to put back.</summary>
        public void SaveResetValues() { Load(); }

        public void EnableBehavior()
        {
            if (!Load() || _tree.Root == null) return;
            if (_state == State.Paused)
            {
                _state = State.Running;
                _runner.Pause(false);
            }
            else if (_state == State.Inactive)
            {
                _state = State.Running;
                _runner.Awake();
            }
        }

        public void DisableBehavior() { DisableBehavior(false); }

        public void DisableBehavior(bool pause)
        {
            if (_state == State.Inactive) return;
            if (pause)
            {
                if (_state != State.Running) return;
                _state = State.Paused;
                _runner.Pause(true);
                return;
            }
            _state = State.Inactive;
            _runner.Stop();
        }

        /// <summary>No task of the trees listens for events, so an event reaches nothing.</summary>
        public void SendEvent(string name) { }

        public void Start()
        {
            _startCalled = true;
            if (startWhenEnabled) EnableBehavior();
        }

        public void OnEnable()
        {
            if (_state == State.Paused) EnableBehavior();
            else if (_startCalled && startWhenEnabled) EnableBehavior();
        }

        public void OnDisable()
        {
            DisableBehavior();
        }

        public void OnDestroy()
        {
            DisableBehavior();
            if (_tree != null) Destroy(_tree);
        }

        /// <summary>One step of the tree per frame; a finished tree completes.</summary>
        private void Update()
        {
            if (_state != State.Running) return;
            TaskStatus status = _runner.Tick();
            if (status == TaskStatus.Running || _state != State.Running) return;
            _state = State.Inactive;
            _runner.Complete();
        }
    }

    public class BehaviorTree : Behavior { }
}
