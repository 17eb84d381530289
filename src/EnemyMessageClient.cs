/*
 * Lets enemies pass messages to nearby enemies. Send builds a Message, asks CommunicationScanner
 * for receivers and hands the message to each receiver's client, whose Recieve files it in a
 * per-type FIFO queue unless an equal message is already queued. Callers then poll by type with
 * ContainsUnreadMessageOfType, Peek and ReadMessage. OnEnable can hook death, hit and stat-change
 * events of the owning EnemyEntity to send configured messages, and OnDisable undoes those hooks
 * and clears the inbox.
 */
using StatSystem;
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemyMessageClient : MonoBehaviour
{
    private EnemyInterface _enemyInterface;

    public EnemyScanner CommunicationScanner;

    [Header("Special broadcast")]
    #region Special Broadcast Fields

    public bool BroadcastOnDeath;
    public MessageTypeId OnDeathMessageTypeID;

    public bool BroadcastOnHit;
    public bool IgnoreIfShielded;
    public MessageTypeId OnHitMessageTypeID;

    [Serializable]
    public struct StatChangeBroadcast
    {
        public enum ChangeType
        {
            AnyChange,
            GoesBelowValue,
            GoesAboveValue
        }

        /// <summary>
        /// Private and set only in OnEnable, so copies of the struct taken before then have no
        /// parent client.
        /// </summary>
        private EnemyMessageClient _parentClient;

        public MessageTypeId MessageTypeID;
        public StatType StatToMonitor;
        public ChangeType Type;
        public float Value;
        public bool ValueIsPercentage;

        public void SetParentClient(EnemyMessageClient emc)
        {
            _parentClient = emc;
        }

        /// <summary>
        /// With ValueIsPercentage both values are divided by the stat's FinalValue: final 200, old
        /// 120 and new 80 give 0.6 and 0.4, so GoesBelowValue with Value 0.5 fires. The comparisons
        /// are strict, so landing exactly on Value sends nothing, and AnyChange sends on every
        /// notification for the stat.
        /// </summary>
        public void TryBroadcast(NonConsumableStat stat, float oldValue, float newValue)
        {
            if (ValueIsPercentage)
            {
                oldValue = oldValue / stat.FinalValue;
                newValue = newValue / stat.FinalValue;
            }

            if (StatToMonitor == stat.StatType)
            {
                if (Type == ChangeType.AnyChange ||
                    (Type == ChangeType.GoesAboveValue && oldValue < Value && newValue > Value) ||
                    (Type == ChangeType.GoesBelowValue && oldValue > Value && newValue < Value))
                {
                    _parentClient.Send(MessageTypeID);
                }
            }
        }
    }

    public List<StatChangeBroadcast> StatChangeBroadcasts = new List<StatChangeBroadcast>();

    #endregion Special Broadcast Fields

    public SafeEvent OnMessageRecieved = new SafeEvent();

    Dictionary<string, Queue<Message>> _inbox = new Dictionary<string, Queue<Message>>();
    List<Action<NonConsumableStat, float, float>> _statChangeListeners = new List<Action<NonConsumableStat, float, float>>();

    void OnEnable()
    {
        _enemyInterface = GetComponentInParent<EnemyInterface>();

        #region Special subscribing

        if (BroadcastOnDeath)
        {
            _enemyInterface.EnemyEntity.OnDied.AddListener(OnDeathListener);
        }
        if (BroadcastOnHit)
        {
            _enemyInterface.EnemyEntity.OnChangeHealthAttempt.AddListener(OnChangeHealthAttemptListener);
        }

        for (int i = 0; i < StatChangeBroadcasts.Count; i++)
        {
            // The struct is copied out, given its parent and written back; the delegate from
            // TryBroadcast is bound to a boxed copy taken after SetParentClient, so later edits to
            // the list entry don't reach it.
            StatChangeBroadcast broadcast = StatChangeBroadcasts[i];
            broadcast.SetParentClient(this);
            StatChangeBroadcasts[i] = broadcast;
            // The delegates are stored so OnDisable can unsubscribe the very same instances; the
            // list is empty at each enable because OnDisable clears it, so index i here matches
            // StatChangeBroadcasts index i.
            _statChangeListeners.Add(broadcast.TryBroadcast);
            _enemyInterface.EnemyEntity.SubscribeOnSpecificStatChange(broadcast.StatToMonitor, _statChangeListeners[i]);
        }

        #endregion Special subscribing
    }

    #region Special listeners

    private void OnChangeHealthAttemptListener(DestroyableStatEntity me, float amount, bool overShield)
    {
        // Sends on every health-change attempt, whatever the amount.
        Send(OnHitMessageTypeID);
    }

    private void OnDeathListener(DestroyableStatEntity me)
    {
        Send(OnDeathMessageTypeID);
    }

    #endregion

    /// <summary>
    /// Returns false for a duplicate, meaning an equal message (same type, memberwise-equal data)
    /// still unread in that type's queue; the caller in Send ignores the result.
    /// </summary>
    public bool Recieve(Message message)
    {
        if (IsMessageInInbox(message))
            return false;

        AddMessageToInbox(message);
        return true;
    }

    bool IsMessageInInbox(Message message)
    {
        if (message == null)
            return false;

        return _inbox.ContainsKey(message.TypeID) && _inbox[message.TypeID].Contains(message);
    }

    void AddMessageToInbox(Message message)
    {
        if (!_inbox.ContainsKey(message.TypeID))
            _inbox.Add(message.TypeID, new Queue<Message>());

        _inbox[message.TypeID].Enqueue(message);

        // Raised after enqueuing so listeners can already read the new message.
        OnMessageRecieved.Invoke();
    }

    public void Send(string messageType, params object[] data)
    {
        Message message = new Message();
        // MessageTypeId fields passed to Send convert implicitly to string and are rebuilt into a
        // MessageTypeId here.
        message.TypeID = new MessageTypeId(messageType);
        message.Data = data;
        message.Sender = _enemyInterface;

        List<EnemyInterface> receivers = CommunicationScanner.Scan();

        // Receivers without a MessageClient are skipped, and every receiver gets the same Message
        // instance.
        for (int i = 0; i < receivers.Count; i++)
        {
            if (receivers[i].MessageClient != null)
            {
                receivers[i].MessageClient.Recieve(message);
            }
        }
    }

    public bool ContainsUnreadMessageOfType(string messageTypeId)
    {
        if (_inbox.ContainsKey(messageTypeId) && _inbox[messageTypeId].Count > 0)
            return true;

        return false;
    }

    public Message Peek(string messageTypeId)
    {
        if (_inbox.ContainsKey(messageTypeId) && _inbox[messageTypeId].Count > 0)
            return _inbox[messageTypeId].Peek();

        return null;
    }

    public Message ReadMessage(string messageTypeId)
    {
        // Requires a queued message of that type: Dequeue on an empty queue or indexing a missing
        // key throws, so test with ContainsUnreadMessageOfType or Peek first.
        return _inbox[messageTypeId].Dequeue();
    }

    void OnDisable()
    {
        // Unread messages are dropped, so a re-enabled enemy starts with an empty inbox.
        _inbox.Clear();

        #region Special Unsubscribing

        if (BroadcastOnDeath)
        {
            _enemyInterface.EnemyEntity.OnDied.RemoveListener(OnDeathListener);
        }
        if (BroadcastOnHit)
        {
            _enemyInterface.EnemyEntity.OnChangeHealthAttempt.RemoveListener(OnChangeHealthAttemptListener);
        }
        for (int i = 0; i < _statChangeListeners.Count; i++)
        {
            // The stored delegates are used because a fresh TryBroadcast delegate would wrap a new
            // boxed copy and not match the subscribed one.
            _enemyInterface.EnemyEntity.UnsubscribeOnSpecificStatChange(StatChangeBroadcasts[i].StatToMonitor, _statChangeListeners[i]);
        }
        _statChangeListeners.Clear();

        #endregion
    }
}
