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
        [SerializeField] private bool pauseWhenDisabled;
        [SerializeField] private bool restartWhenComplete;
        [SerializeField] private bool resetValuesOnRestart;
        [SerializeField] private ExternalBehavior externalBehavior;

        private ExternalBehavior _tree;
        private TreeRunner _runner;
        private State _state;
        private bool _startCalled;
        private Dictionary<string, object> _resetValues;
        private Dictionary<string, List<System.Action>> _events;

        public bool StartWhenEnabled { get { return startWhenEnabled; } set { startWhenEnabled = value; } }
        public bool PauseWhenDisabled { get { return pauseWhenDisabled; } set { pauseWhenDisabled = value; } }
        public bool RestartWhenComplete { get { return restartWhenComplete; } set { restartWhenComplete = value; } }
        public bool ResetValuesOnRestart { get { return resetValuesOnRestart; } set { resetValuesOnRestart = value; } }

        /// <summary>This agent's own copy of the external tree (its variables are the ones the tasks use).</summary>
        public ExternalBehavior ExternalBehavior { get { return Load() ? _tree : externalBehavior; } }

        /// <summary>Copies the external tree for this agent and binds its tasks, once.</summary>
        private bool Load()
        {
            if (_runner != null) return true;
            if (externalBehavior == null) return false;
            _tree = TreeRunner.Instantiate(externalBehavior);
            _runner = new TreeRunner(this, _tree);
            SaveResetValues();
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

        /// <summary>Remembers the current variable values; a restart with ResetValuesOnRestart puts them back.</summary>
        public void SaveResetValues()
        {
            if (!Load()) return;
            _resetValues = new Dictionary<string, object>();
            foreach (SharedVariable v in _tree.Variables)
                if (v != null && !string.IsNullOrEmpty(v.Name)) _resetValues[v.Name] = v.GetValue();
        }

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

        public void SendEvent(string name)
        {
            List<System.Action> handlers;
            if (_events == null || !_events.TryGetValue(name, out handlers)) return;
            foreach (System.Action h in handlers.ToArray()) h();
        }

        public void RegisterEvent(string name, System.Action handler)
        {
            if (_events == null) _events = new Dictionary<string, List<System.Action>>();
            List<System.Action> handlers;
            if (!_events.TryGetValue(name, out handlers)) _events[name] = handlers = new List<System.Action>();
            handlers.Add(handler);
        }

        public void UnregisterEvent(string name, System.Action handler)
        {
            List<System.Action> handlers;
            if (_events != null && _events.TryGetValue(name, out handlers)) handlers.Remove(handler);
        }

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
            DisableBehavior(pauseWhenDisabled);
        }

        public void OnDestroy()
        {
            DisableBehavior();
            if (_tree != null) Destroy(_tree);
        }

        /// <summary>One step of the tree per frame; a finished tree restarts or completes.</summary>
        private void Update()
        {
            if (_state != State.Running) return;
            TaskStatus status = _runner.Tick();
            if (status == TaskStatus.Running || _state != State.Running) return;
            if (restartWhenComplete)
            {
                if (resetValuesOnRestart && _resetValues != null)
                    foreach (KeyValuePair<string, object> kv in _resetValues)
                    {
                        SharedVariable v = _tree.GetVariable(kv.Key);
                        if (v != null) v.SetValue(kv.Value);
                    }
                _runner.Restart();
            }
            else
            {
                _state = State.Inactive;
                _runner.Complete();
            }
        }
    }

    public class BehaviorTree : Behavior { }
}
