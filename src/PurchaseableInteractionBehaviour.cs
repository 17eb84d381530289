/*
 * Adds a credit cost to an interaction group. The cost is shown in colored text, focus and
 * interaction depend on whether the shared credit pool covers the cost, and a purchase subtracts
 * the cost from that pool. Players in range who cannot afford the cost are taken out of base focus
 * and kept in _notEnoughCurrencyPlayers, then refocused once credits rise. RefreshForCost redoes
 * this list and the text color whenever the cost, focus or shared credits change. The credits
 * listener is added on spawn enable and removed on despawn; OnDestroy also removes it unless the
 * application is quitting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class PurchaseableInteractionBehaviour : InteractionDisplayGroup
{
    [Serializable]
    public class EventWrapper
    {
        public Belvaren.Systems.TriggerEffect.AbstractTrigger.TriggerEvent OnPurchaseSuccess = new Belvaren.Systems.TriggerEffect.AbstractTrigger.TriggerEvent();
        public Belvaren.Systems.TriggerEffect.AbstractTrigger.TriggerEvent OnPurchaseFailure = new Belvaren.Systems.TriggerEffect.AbstractTrigger.TriggerEvent();
        public UnityEvent OnCanPurchase = new UnityEvent();
        public UnityEvent OnCannotPurchase = new UnityEvent();
    }

    [Header("Events")]
    public EventWrapper Events = new EventWrapper();

    [Header("UI")]
    public Color CanPurchaseTextColor = Color.green;
    public Color CannotPurchaseTextColor = Color.red;
    public TextMeshProUGUI CostText;
    public TextMeshProUGUI[] CostTexts;
    public string CostTextPrefix = string.Empty;
    public string CostTextSuffix = string.Empty;

    public List<InteractionDisplayBase> IgnorePurchaseable = new List<InteractionDisplayBase>();

    [Header("EditTimeOnly")]
    public bool UseCheckByPlayersInRange;
    public bool UseAllCheckIfNoneInRange = true;
    /// <summary>
    /// When set, it replaces Cost in every per-player check, though the displayed text still shows
    /// Cost.
    /// </summary>
    public Func<PlayerInterface, int> CostOverride;

    [SerializeField] private int _cost;
    public int Cost
    {
        get
        {
            return _cost;
        }
        set
        {
            _cost = value;
            RefreshForCost();
        }
    }

    private bool m_canPurchase;
    public bool HasPlayersInRange
    {
        get
        {
            return m_canPurchase;
        }
        // Raises OnCanPurchase or OnCannotPurchase only when the in-range state actually flips.
        private set
        {
            if (value != m_canPurchase)
            {
                m_canPurchase = value;
                if (m_canPurchase)
                {
                    Events.OnCanPurchase.Invoke();
                }
                else
                {
                    Events.OnCannotPurchase.Invoke();
                }
            }
        }
    }

    private List<PlayerInterface> _notEnoughCurrencyPlayers = new List<PlayerInterface>();

    public void RefreshForCost()
    {
        // Runs first so the affordability lists are current before the in-range flag and colors
        // are computed.
        UpdatePlayerReferences();

        HasPlayersInRange = _playersInRange.Count > 0;

        bool canPurchase = false;

        int playersOwnedCredits = PlayerReferenceManager.Instance.SharedPlayerCreditsManager.CurrentCredits;
        // In per-player mode the item is purchasable if any player in range can afford their own
        // cost. With nobody in range and UseAllCheckIfNoneInRange set, every active player with a
        // session interface is tried instead. Otherwise only the flat Cost is checked.
        if (UseCheckByPlayersInRange)
        {
            if (HasPlayersInRange)
            {
                foreach (PlayerInterface playerInterface in _playersInRange)
                {
                    if (GetCostForPlayer(playerInterface) <= playersOwnedCredits)
                    {
                        canPurchase = true;
                        break;
                    }
                }
            }
            else if (UseAllCheckIfNoneInRange)
            {
                int count = PlayerReferenceManager.Instance.ActivePlayerCount;
                for (int i = 0; i < count; i++)
                {
                    PlayerData player = PlayerReferenceManager.Instance.GetPlayer(i);
                    if (player.SessionData != null && player.SessionData.Interface != null && GetCostForPlayer(player.SessionData.Interface) <= playersOwnedCredits)
                    {
                        canPurchase = true;
                        break;
                    }
                }
            }
        }
        else
        {
            canPurchase = Cost <= playersOwnedCredits;
        }

        Color color = canPurchase ? CanPurchaseTextColor : CannotPurchaseTextColor;

        if (CostText)
        {
            CostText.color = color;
            // Every > in the prefix and suffix gains a color attribute, so with green the prefix
            // <b> becomes <b color=#00FF00FF>.
            CostText.text = CostTextPrefix.Replace(">", " color=#" + ColorUtility.ToHtmlStringRGBA(CostText.color) + ">") + _cost.ToString() + CostTextSuffix.Replace(">", " color=#" + ColorUtility.ToHtmlStringRGBA(CostText.color) + ">");
        }

        if (CostTexts != null)
        {
            for (int i = 0; i < CostTexts.Length; i++)
            {
                CostTexts[i].color = color;
                CostTexts[i].text = CostTextPrefix.Replace(">", " color=#" + ColorUtility.ToHtmlStringRGBA(CostTexts[i].color) + ">") + _cost.ToString() + CostTextSuffix.Replace(">", " color=#" + ColorUtility.ToHtmlStringRGBA(CostTexts[i].color) + ">");
            }
        }
    }

    public int GetCostForPlayer(PlayerInterface playerInterface)
    {
        int cost = 666;

        if (CostOverride == null)
        {
            cost = Cost;
        }
        else
        {
            // The override receives the player, so the cost can differ from player to player.
            cost = CostOverride(playerInterface);
        }

        return cost;
    }

    public bool TryPurchase(PlayerInterface playerInterface)
    {
        // Succeeds whenever any player is in range; the success event fires before the cost is
        // subtracted from the shared pool.
        if (HasPlayersInRange)
        {
            int cost = GetCostForPlayer(playerInterface);

            Events.OnPurchaseSuccess.Invoke(playerInterface.gameObject);
            PlayerReferenceManager.Instance.SharedPlayerCreditsManager.CurrentCredits -= cost;

            return true;
        }

        Events.OnPurchaseFailure.Invoke(playerInterface.gameObject);
        return false;
    }

    private List<PlayerInterface> _cache = new List<PlayerInterface>();
    private void UpdatePlayerReferences()
    {
        _cache.Clear();
        // Players who can no longer afford the cost are gathered first and unfocused after the
        // loop, so the base call never runs while _playersInRange is being enumerated.
        foreach (PlayerInterface playerInterface in _playersInRange)
        {
            if (!HasCredits(playerInterface))
            {
                _cache.Add(playerInterface);
            }
        }

        for (int i = 0; i < _cache.Count; i++)
        {
            base.OnLoseFocus(_cache[i]);
            _notEnoughCurrencyPlayers.Add(_cache[i]);
        }

        // Walks backwards so RemoveAt does not skip entries; players who can now afford the cost
        // are refocused.
        for (int i = _notEnoughCurrencyPlayers.Count - 1; i >= 0; i--)
        {
            if (HasCredits(_notEnoughCurrencyPlayers[i]))
            {
                base.OnFocused(_notEnoughCurrencyPlayers[i]);
                _notEnoughCurrencyPlayers.RemoveAt(i);
            }
        }
    }

    protected virtual bool HasCredits(PlayerInterface playerInterface)
    {
        if (CostOverride != null)
        {
            return PlayerReferenceManager.Instance.SharedPlayerCreditsManager.CurrentCredits >= CostOverride(playerInterface);
        }

        return PlayerReferenceManager.Instance.SharedPlayerCreditsManager.CurrentCredits >= Cost;
    }

    public override void OnInteract(PlayerInterface playerInterface)
    {
        if (TryPurchase(playerInterface))
        {
            base.OnInteract(playerInterface);
        }
        // Group members are notified whether or not the purchase succeeded, with
        // IgnorePurchaseable passed along.
        OnInteractGroup(playerInterface, IgnorePurchaseable);
    }

    public override void OnFocused(PlayerInterface playerInterface)
    {
        // Players who cannot afford the cost get no base focus; they are only recorded, so a later
        // credit change can refocus them.
        if (HasCredits(playerInterface))
        {
            base.OnFocused(playerInterface);
            RefreshForCost();
        }
        else
        {
            RefreshForCost();
            _notEnoughCurrencyPlayers.Add(playerInterface);
        }
        OnFocusedGroup(playerInterface, IgnorePurchaseable);
    }

    public override void OnLoseFocus(PlayerInterface playerInterface)
    {
        // A player no longer in range only needs dropping from the list of players short on
        // credits; a player still in range had base focus and loses it.
        if (!_playersInRange.Contains(playerInterface))
        {
            RefreshForCost();
            _notEnoughCurrencyPlayers.Remove(playerInterface);
        }
        else
        {
            base.OnLoseFocus(playerInterface);
            RefreshForCost();
        }
        OnLoseFocusGroup(playerInterface, IgnorePurchaseable);
    }

    public override void Refresh()
    {
        base.Refresh();

        for (int i = 0; i < IgnorePurchaseable.Count; i++)
        {
            IgnorePurchaseable[i].Refresh();
        }
    }

    protected override void OnSpawnEnable()
    {
        base.OnSpawnEnable();
        RefreshForCost();

        PlayerReferenceManager.Instance.SharedPlayerCreditsManager.OnCreditsChanged.AddListener(OnCreditsChangedListener);
        _isSubscribed = true;
    }

    protected override void OnEachDisable()
    {
        base.OnEachDisable();

        // Copied into a set before the loop so base.OnLoseFocus never runs during enumeration of
        // _playersInRange.
        HashSet<PlayerInterface> set = new HashSet<PlayerInterface>(_playersInRange);

        foreach (PlayerInterface playerInterface in set)
        {
            base.OnLoseFocus(playerInterface);
        }

        _notEnoughCurrencyPlayers.Clear();
    }

    protected override void OnDespawnDisable()
    {
        base.OnDespawnDisable();

        PlayerReferenceManager.Instance.SharedPlayerCreditsManager.OnCreditsChanged.RemoveListener(OnCreditsChangedListener);
        _isSubscribed = false;
    }

    private bool _isSubscribed;
    private bool _isApplicationQuit;
    private void OnApplicationQuit()
    {
        _isApplicationQuit = true;
    }

    private void OnDestroy()
    {
        // Skipped on quit, and when the despawn path has already removed the listener.
        if(!_isApplicationQuit && _isSubscribed)
        {
            PlayerReferenceManager.Instance.SharedPlayerCreditsManager.OnCreditsChanged.RemoveListener(OnCreditsChangedListener);
        }
    }

    private void OnCreditsChangedListener(int oldValue, int newValue)
    {
        RefreshForCost();
    }
}
