/*
 * Steps a boss through an ordered list of states, each with its own active objects, health bar
 * entity and stat-based transition condition. Start initializes every condition, enters the boss
 * fight substate once normal play is current, and activates only the starting state. Update picks
 * a later state whose condition holds and runs a delayed transition that swaps the active objects.
 * Reaching the last state reports the boss as done and unbinds the health bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class BossStateManager : PoolSpawnedMonoBehaviour
{
    [Serializable]
    public abstract class Condition
    {
        public abstract void Initialize();

        public abstract void Destroy();

        public abstract bool Check();
    }

    [Serializable]
    public class StatCondition : Condition
    {
        public StatType Stat;
        public float TargetAmount;
        public StatSystem.StatEntity TargetEntity;
        /// <summary>
        /// Stays true once set, so the condition keeps holding even if the stat moves back across
        /// the target.
        /// </summary>
        public bool IsSatisfied = false;

        /// <summary>
        /// Lets a state opt out of ever being reached, even when no entity is assigned.
        /// </summary>
        public bool CanBeSatisfied = true;

        public override void Initialize()
        {
            if(TargetEntity == null)
            {
                // Without an entity the condition counts as met at once, and Check returns
                // CanBeSatisfied.
                IsSatisfied = true;
                return;
            }
            var stat = TargetEntity.GetStatOfType(Stat) as StatSystem.ConsumableStat;
            stat.OnCurrentValueChanged.AddListener(OnStatValueChanges);
        }

        public override void Destroy()
        {
            if(TargetEntity == null)
            {
                return;
            }
            var stat = TargetEntity.GetStatOfType(Stat) as StatSystem.ConsumableStat;
            stat.OnCurrentValueChanged.RemoveListener(OnStatValueChanges);
        }

        private void OnStatValueChanges(StatSystem.ConsumableStat stat, float oldValue, float newValue)
        {
            // The condition is met on an exact hit or when the value crosses TargetAmount: with
            // TargetAmount 500, old 520 and new 480, the signs of -20 and 20 differ.
            if (newValue == TargetAmount || Mathf.Sign(TargetAmount - oldValue) != Mathf.Sign(TargetAmount - newValue))
            {
                IsSatisfied = true;
            }
        }

        public override bool Check()
        {
            if (TargetEntity == null)
            {
                return CanBeSatisfied;
            }

            return IsSatisfied && CanBeSatisfied;
        }
    }

    [Serializable]
    public class BossState
    {
        public string StateName;
        public StatSystem.DestroyableStatEntity ProgressEntity;
        public UnityEngine.GameObject[] ActiveObjects;
        public StatCondition TransitionCondition;
        public UnityEngine.Events.UnityEvent OnStateEnterUnityEvent = new UnityEngine.Events.UnityEvent();
        public SafeEvent OnStateEnter = new SafeEvent();
        public SafeEvent OnStateExit = new SafeEvent();
        public float TransitionTime;

        /// <summary>
        /// Objects in except are left untouched, so objects shared by the outgoing and incoming
        /// states stay on during a transition.
        /// </summary>
        public void SetActive(bool value, HashSet<GameObject> except = null)
        {
            if (value)
            {
                //trigger on state enter
                OnStateEnter.Invoke();
                
                //register boss bar ui
                if (BossStatDisplayDataManager.Instance != null)
                {
                    if (ProgressEntity != null)
                    {
                        BossStatDisplayDataManager.Instance.Bind(ProgressEntity);
                    }
                    else
                    {
                        // A state without a progress entity hides the boss bar canvas instead of
                        // binding it.
                        BossStatDisplayDataManager.Instance.Unbind();
                        BossStatDisplayDataManager.Instance.MainCanvas.enabled = false;
                    }
                }
            }
            else
            {
                //triger on state exit
                OnStateExit.Invoke();
                
                //unregister boss bar ui
                if (ProgressEntity != null && BossStatDisplayDataManager.Instance != null)
                {
                    BossStatDisplayDataManager.Instance.Unbind();
                }
            }

            if(ActiveObjects != null)
            for (int a = 0; a < ActiveObjects.Length; a++)
            {
                if(except != null && except.Contains(ActiveObjects[a]))
                {
                    continue;
                }

                ActiveObjects[a].SetActive(value);
            }

            if (value)
            {
                // This UnityEvent fires after the state's objects are active, whereas OnStateEnter
                // fires before.
                OnStateEnterUnityEvent.Invoke();
            }
        }
    }

    public List<BossState> States = new List<BossState>();
    public int ActiveStateIndex;
    private int _nextStateIndex = -2;
    private bool _isDone = false;

    public SafeEvent OnStateChange = new SafeEvent();

    private BossStatDisplayDataManager _uiDataManager;

    [Header("Post-Defeat Data")]
    public List<CommonUIPartDataSerializable> CommonUIDataToSetup = new List<CommonUIPartDataSerializable>();

    private Coroutine _transitionCoroutine;

    private bool _isQuit = false;

    private void Start()
    {
        for (int a = 0; a < States.Count; a++)
        {
            States[a].TransitionCondition.Initialize();
        }

        var gameStatePlaying = GameLogic.Instance.GetState<GameStatePlaying>();
        // If normal play is already current, the fight starts now; otherwise SetupBossState waits
        // for it.
        if(gameStatePlaying.CurrentState is NormalPlayingSubstate)
        {
            gameStatePlaying.ChangeState(typeof(BossFightPlayingSubstate));
            BindHealthUI();
        }
        else
        {
            gameStatePlaying.OnSubstateChanged.AddListener(SetupBossState);
        }

        // Turns the other states off from the last one down, then the active state is set last so
        // its bar binding is the one that stays.
        for (int a = States.Count - 1; a >= 0; a--)
        {
            if (a != ActiveStateIndex)
            {
                States[a].SetActive(false);
            }
        }
        States[ActiveStateIndex].SetActive(true);
    }

    private void SetupBossState(BaseGameSubstate arg1, BaseGameSubstate arg2)
    {
        // A disabled boss keeps its listeners and waits for a change after it is enabled again.
        if(!isActiveAndEnabled) return;
        var gameStatePlaying = GameLogic.Instance.CurrentState as GameStatePlaying;
        if(gameStatePlaying == null)
        {
            // If the game is not in the playing state yet, SetupBossStatePlaying takes over on the
            // next game state change, while this listener stays registered.
            GameLogic.Instance.OnStateChanged.AddListener(SetupBossStatePlaying);
            return;
        }

        if(arg2 is NormalPlayingSubstate)
        {
            gameStatePlaying.OnSubstateChanged.RemoveListener(SetupBossState);
            gameStatePlaying.ChangeState(typeof(BossFightPlayingSubstate));
            BindHealthUI();
        }
    }

    private void SetupBossStatePlaying(AbstractMachineState arg1, AbstractMachineState arg2)
    {
        if(!isActiveAndEnabled) return;
        var gameStatePlaying = GameLogic.Instance.CurrentState as GameStatePlaying;
        if(gameStatePlaying != null)
        {
            // Both listeners are removed so the boss fight substate is entered only once.
            GameLogic.Instance.OnStateChanged.RemoveListener(SetupBossStatePlaying);
            gameStatePlaying.OnSubstateChanged.RemoveListener(SetupBossState);
            gameStatePlaying.ChangeState(typeof(BossFightPlayingSubstate));
            BindHealthUI();
        }
    }

    protected void UnbindHealthUI()
    {
        if(_uiDataManager != null)
        {
            _uiDataManager.Unbind();
        }
    }

    protected void BindHealthUI()
    {
        _uiDataManager = CommonUIManager.Instance.Get<BossStatDisplayDataManager>();
        // Binds the bar to the progress entity of whichever state is active when the fight starts.
        _uiDataManager.Bind(States[ActiveStateIndex].ProgressEntity);
    }

    private void Update()
    {
        if(_isDone)
        {
            return;
        }

        //go over all states after this one. if state is okay. change states
        for (int a = States.Count - 1; a > ActiveStateIndex; a--)
        {
            // The scan runs from the last state down, so the furthest satisfied state wins: with
            // ActiveStateIndex 0 and states 1 and 2 both met, the boss goes straight to 2.
            if (States[a].TransitionCondition.Check())
            {
                // This is called every frame while the condition holds; a request for the index
                // already pending is ignored below.
                StartStateTransitionTo(a);
                break;
            }
        }
    }

    private void StartStateTransitionTo(int index, bool withDelay = true)
    {
        if(index == -1)
        {
        }
        else if (index < 0 || ActiveStateIndex >= States.Count)
        {
            return;
        }

        // A request for a different index stops the pending transition and restarts the delay for
        // the new target.
        if(_transitionCoroutine != null)
        {
            if(_nextStateIndex == index)
            {
                return;
            }

            StopCoroutine(_transitionCoroutine);
        }

        _nextStateIndex = index;
        _transitionCoroutine = StartCoroutine(GoToState(index, withDelay));
    }

    private IEnumerator GoToState(int index, bool withDelay=true)
    {
        Debug.Log("state transition to " + index);

        // The delay is the TransitionTime of the state being left, not the one being entered.
        if(withDelay)
            yield return new WaitForSeconds(States[ActiveStateIndex].TransitionTime);

        HashSet<GameObject> newActives = new HashSet<GameObject>(States[index].ActiveObjects);

        // BossRingPartController listens here and starts detaching its ring parts before the old
        // state's objects are switched off.
        OnStateChange.Invoke();

        // The new state's objects are excluded so they are never deactivated between the two
        // states.
        States[ActiveStateIndex].SetActive(false, newActives);

        ActiveStateIndex = index;
        States[ActiveStateIndex].SetActive(true);

        //final state reached
        if(index == States.Count-1)
        {
            // Stops Update from scanning for further transitions.
            _isDone = true;

            BossFightPlayingSubstate.OnBossDone(transform.position);

            if(CommonUIDataToSetup.Count > 0)
            {
                CommonUIManager.Instance.Setup(CommonUIDataToSetup);
            }
            Exit();
        }
    }

    private void Exit()
    {
        UnbindHealthUI();
    }


    private void OnApplicationQuit()
    {
        _isQuit = true;
    }

    protected override void OnEachDisable()
    {
        base.OnEachDisable();
        // Listeners are left in place while the application quits.
        if(_isQuit)
        {
            return;
        }

        //destroy all listeners
        for (int a = 0; a < States.Count; a++)
        {
            States[a].TransitionCondition.Destroy();
        }

        // If the fight already ended, Exit has already unbound the health bar.
        if(!_isDone)
        {
            Exit();
        }
    }
}
