/*
 * Manages health, shield, invulnerability, hiding, boost and shooting cooldowns for an entity
 * built on StatEntity. Initialize resolves stats by type, with Health required and the rest
 * optional, and hooks listeners that re-raise stat changes as entity events. Each cooldown stat
 * gets a tick-down buff that is added while its value is above zero and removed when it reaches
 * zero. ChangeHealth is the damage and healing path: negation chance, damage multiplier,
 * invulnerability, then shield before health. While enabled, a coroutine runs every 0.05 seconds
 * to count down the shield delay, refill the shield and regenerate health.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Utilities;

namespace StatSystem
{
	public class DestroyableStatEntity : StatEntity
	{
		public SafeEvent<DestroyableStatEntity, float, float> OnHealthChanged = new SafeEvent<DestroyableStatEntity, float, float>();
		public SafeEvent<DestroyableStatEntity, float, bool> OnChangeHealthAttempt = new SafeEvent<DestroyableStatEntity, float, bool>();
		public SafeEvent<DestroyableStatEntity> OnDied = new SafeEvent<DestroyableStatEntity>();

		public SafeEvent<DestroyableStatEntity, float, float> OnShieldChanged = new SafeEvent<DestroyableStatEntity, float, float>();
		public SafeEvent<DestroyableStatEntity> OnShieldBreak = new SafeEvent<DestroyableStatEntity>();
		public SafeEvent<DestroyableStatEntity> OnShieldChargingStarted = new SafeEvent<DestroyableStatEntity>();
		public SafeEvent<DestroyableStatEntity> OnShieldChargingEndedFull = new SafeEvent<DestroyableStatEntity>();
		public SafeEvent<DestroyableStatEntity> OnShieldChargingStopped = new SafeEvent<DestroyableStatEntity>();

		public SafeEvent<DestroyableStatEntity, float, float> OnInvulnerableTimeChanged = new SafeEvent<DestroyableStatEntity, float, float>();
		public SafeEvent<DestroyableStatEntity, bool> OnIsInvulnerableChanged = new SafeEvent<DestroyableStatEntity, bool>();
		/// <summary>
		/// Carries the proposed negative health delta; listeners can change the result through
		/// NewHealthChange.
		/// </summary>
		public SafeEvent<DestroyableStatEntity, ConsumableStat, float> OnHealthWouldChange = new SafeEvent<DestroyableStatEntity, ConsumableStat, float>();

		public SafeEvent<DestroyableStatEntity, float, float> OnHiddenTimeChanged = new SafeEvent<DestroyableStatEntity, float, float>();
		public SafeEvent<DestroyableStatEntity, bool> OnIsHiddenChanged = new SafeEvent<DestroyableStatEntity, bool>();

		/// <summary>
		/// Gates only OnHealthChanged, OnShieldChanged and OnChangeHealthAttempt; OnDied,
		/// OnShieldBreak and the other events still fire.
		/// </summary>
		[NonSerialized]
		public bool AllowEvents = true;

		/// <summary>
		/// One tick-down buff per cooldown stat type, created once and reused across every add and
		/// remove cycle.
		/// </summary>
		protected Dictionary<StatType, Buff> _tickdownBuffs = new Dictionary<StatType, Buff>();

		[NonSerialized]
		public ConsumableStat HealthStat;
		[NonSerialized]
		public NonConsumableStat HealthRegenerationSpeedStat;

		// Only calculate health regeneration every this amount of time
		// Lower value = more accurate, greater value = more performance
		protected const float REGENERATION_UPDATE_DELTATIME = 0.05f;

		[NonSerialized]
		public ConsumableStat ShieldStat;
		[HideInInspector]
		public NonConsumableStat ShieldRegenerationAmountStat;
		[HideInInspector]
		public NonConsumableStat ShieldRegenerationDelayStat;
		/// <summary>
		/// Seconds left before the shield starts refilling; reset to the delay stat's final value
		/// on damage and counted down by the regeneration coroutine.
		/// </summary>
		protected float _currentShieldRenenerationCountdownTime;
		

		[NonSerialized]
		public ConsumableStat InvulnerableStat;

		/// <summary>
		/// Negative health delta for the current hit, written just before OnHealthWouldChange
		/// fires; listeners may overwrite it, and the overwritten value is what reaches Health.
		/// </summary>
		public float NewHealthChange;

		[Header("Invulnerability Properties")]
		[SerializeField]
		private bool _isInvulnerableOverride;


		[NonSerialized]
		public ConsumableStat HiddenStat;

		[SerializeField]
		private bool _isHiddenOverride;
		

		public bool CanBoostOverride;
		
		[NonSerialized]
		public ConsumableStat BoostCooldownStat;

		[NonSerialized]
		public ConsumableStat ActiveAbilityStat;

		public bool CanBoost
		{
			// With the override true, || short-circuits and BoostCooldownStat is not read;
			// otherwise it must be set.
			get { return CanBoostOverride || Mathf.Approximately(BoostCooldownStat.CurrentValue, 0); }
		}

		public virtual void SetupCooldownBuffs()
		{
			if (InvulnerableStat != null)
			{
				ConstructCooldownBuff(StatType.InvulnerableTime);
			}

			if (BoostCooldownStat != null)
			{
				ConstructCooldownBuff(StatType.BoostCooldownTime);
			}

			if (HiddenStat != null)
			{
				ConstructCooldownBuff(StatType.HiddenTime);
			}

			if (ActiveAbilityStat != null)
			{
				ConstructCooldownBuff(StatType.ActiveAbilityCooldownTime);
			}

			if (CanShootCooldownStat != null)
			{
				ConstructCooldownBuff(StatType.ShootDisabledTime);
			}
		}

		/// <summary>
		/// If the buff already exists, only its ID is rewritten and no second listener is added, so
		/// each cooldown stat keeps one subscription. The buff is added here only when the cooldown
		/// is already running; later starts go through OnCooldownStatChanged.
		/// </summary>
		protected void ConstructCooldownBuff(StatType statType)
		{
			var stat = GetStatOfType(statType) as ConsumableStat;
			Buff cooldownBuff = null;
			if (!_tickdownBuffs.ContainsKey(statType))
			{
				cooldownBuff = Buff.ConstructInfiniteTickdownBuff(statType, -1);
				cooldownBuff.ID = "CooldownBuff_" + statType;

				_tickdownBuffs.Add(statType, cooldownBuff);
				stat.OnCurrentValueChanged.AddListener(OnCooldownStatChanged);
			}
			else
			{
				cooldownBuff = _tickdownBuffs[statType];
				cooldownBuff.ID = "CooldownBuff_" + statType;
			}

			if (stat.CurrentValue > 0)
			{
				AddBuff(cooldownBuff, AddBuffCause.InternalCooldown);
			}
		}

		protected void OnCooldownStatChanged(ConsumableStat stat, float oldValue, float newValue)
		{
			// The buff is removed when the value reaches exactly 0 and added again when it leaves
			// 0, so ticking runs only while a cooldown is active.
			if (newValue == 0)
			{
				RemoveBuff(_tickdownBuffs[stat.StatType]);
			}
			else if (oldValue == 0)
			{
				AddBuff(_tickdownBuffs[stat.StatType], AddBuffCause.InternalCooldown);
			}
		}

		public bool IsInvulnerableOverride
		{
			get { return _isInvulnerableOverride; }
			set
			{
				// Compares effective invulnerability before and after, so turning the override on
				// while the timer already runs raises nothing; the event is also gated by a
				// runtime settings flag.
				bool oldIsInvulnerable = IsInvulnerable;				
				_isInvulnerableOverride = value;

				if (oldIsInvulnerable != IsInvulnerable)
				{
					if (RuntimeGameplaySettings.Instance.InvokeInvulnerableOverrideEvent)
					{
						OnIsInvulnerableChanged.Invoke(this, IsInvulnerable);
					}
				}
			}
		}

		public bool IsInvulnerable
		{
			get { return IsInvulnerableOverride || (InvulnerableStat !=  null && InvulnerableStat.CurrentValue > 0); }
		}

		public bool IsHiddenOverride
		{
			get { return _isHiddenOverride; }
			set
			{
				bool oldIsHidden = IsHidden;
				_isHiddenOverride = value;

				if (oldIsHidden != IsHidden)
				{
					OnIsHiddenChanged.Invoke(this, IsHidden);
				}
			}
		}

		public bool IsHidden
		{
			get
			{
				if (HiddenStat == null)
				{
					Debug.LogError("Hidden stat is null on entity \"" + gameObject.name + "\", returning false", gameObject);
					return false;
				}

				// With the override on, IsHidden is true whatever the timer holds.
				return IsHiddenOverride || !Mathf.Approximately(HiddenStat.CurrentValue, 0);
			}
		}

		private void OnHiddenChangedListener(NonConsumableStat stat, float oldValue, float newValue)
		{
			OnHiddenTimeChanged.Invoke(this, oldValue, newValue);

			// Timer crossings over zero raise the event only when the override is off, because
			// with it on IsHidden does not change.
			if ((oldValue <= 0 && newValue > 0) && !IsHiddenOverride || (oldValue > 0 && newValue <= 0) && !IsHiddenOverride)
			{
				OnIsHiddenChanged.Invoke(this, IsHidden);
			}
		}

		[NonSerialized]
		public ConsumableStat CanShootCooldownStat;
		public bool CanShootOverride;
		/// <summary>
		/// Stays at its default false until the shoot cooldown stat first changes value.
		/// </summary>
		private bool _canShoot;

		public SafeEvent<bool> OnCanShootChanged = new SafeEvent<bool>();

		public bool CanShoot
		{
			get { return _canShoot; }
			set
			{
				if (value != _canShoot)
				{
					_canShoot = value;
					OnCanShootChanged.Invoke(value);
				}
			}
		}


		[NonSerialized]
		public NonConsumableStat DamageReceivedMultiplierStat;

		public bool HasDamageReceivedMultiplierStat
		{
			get { return DamageReceivedMultiplierStat != null; }
		}

		public float Health
		{
			get { return HealthStat.CurrentValue; }
			set { HealthStat.CurrentValue = value; }
		}

		public float HealthMax
		{
			get { return HealthStat.FinalValue; }
		}


		public bool HasHealthRegenerationSpeedStat
		{
			get { return HealthRegenerationSpeedStat != null; }
		}

		protected Coroutine _regenerationCoroutine;


		public bool IsAlive
		{
			// True while HealthStat is still unset, i.e. before Initialize runs.
			get { return HealthStat == null || Health > 0; }
		}

		public bool HasShield
		{
			get { return ShieldStat != null; }
		}

		public float Shield
		{
			get
			{
				if (HasShield)
				{
					return ShieldStat.CurrentValue;
				}
				else
				{
					Debug.LogWarning("Attempting to get Shield on entity without it. ", gameObject);
					return 0;
				}
			}
			set
			{
				if (HasShield)
				{
					ShieldStat.CurrentValue = value;
				}
				else
				{
					Debug.LogWarning("Attempting to set Shield on entity without it. ", gameObject);
				}
			}
		}

		public float ShieldMax
		{
			get
			{
				if (HasShield)
				{
					return ShieldStat.FinalValue;
				}
				else
				{
					Debug.LogWarning("Attempting to get Shield on entity without it. ", gameObject);
					return 0;
				}
			}
		}			

		public float CurrentShieldRenenerationCountdownTime
		{
			get { return _currentShieldRenenerationCountdownTime; }
			protected set
			{
				float oldValue = _currentShieldRenenerationCountdownTime;
				// OnShieldChargingStarted fires only when the countdown crosses from above zero to
				// zero or below, e.g. 0.03 to -0.02.
				if (oldValue != value)
				{
					_currentShieldRenenerationCountdownTime = value;
					if (oldValue > 0 && value <= 0)
					{
						OnShieldChargingStarted.Invoke(this);
					}
				}
			}
		}

		public bool HasInvulnerableStat
		{
			get { return InvulnerableStat != null; }
		}

		[NonSerialized]
		public NonConsumableStat NegateReceivedDamageStat;
		protected WaitForSeconds RegenerationWFS;

		/// <summary>
		/// Order matters: base.Initialize first so stats can be looked up, then stat fields, then
		/// SetupCooldownBuffs, which checks those fields for null.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			InitializeStats();

			if (HasStatType(StatType.BoostCooldownTime))
			{
				BoostCooldownStat = GetStatOfType(StatType.BoostCooldownTime) as ConsumableStat;
			}

			if (HasStatType(StatType.ShootDisabledTime))
			{
				CanShootCooldownStat = GetStatOfType(StatType.ShootDisabledTime) as ConsumableStat;
				CanShootCooldownStat.OnCurrentValueChanged.AddListener(CanShootCooldownChanged);
			}

			if (HasStatType(StatType.HiddenTime))
			{
				HiddenStat = GetStatOfType(StatType.HiddenTime) as ConsumableStat;
				HiddenStat.OnCurrentValueChanged.AddListener(OnHiddenChangedListener);
			}

			if (HasStatType(StatType.ActiveAbilityCooldownTime))
			{
				ActiveAbilityStat = GetStatOfType(StatType.ActiveAbilityCooldownTime) as ConsumableStat;
			}

			if (HasStatType(StatType.BoostCooldownTime))
			{
				BoostCooldownStat = GetStatOfType(StatType.BoostCooldownTime) as ConsumableStat;
			}

			if (HasStatType(StatType.NegateReceivedDamage))
			{
				NegateReceivedDamageStat = GetStatOfType(StatType.NegateReceivedDamage);
			}

			SetupCooldownBuffs();
		}

		private void CanShootCooldownChanged(ConsumableStat arg1, float arg2, float arg3)
		{
			// Recomputed on every cooldown change; CanShootOverride forces true.
			CanShoot = CanShootOverride || Mathf.Approximately(CanShootCooldownStat.CurrentValue, 0);
		}
		
		protected override void OnEachEnable()
		{
			base.OnEachEnable();

			// The null check keeps a re-enable from starting a second regeneration coroutine.
			if (_regenerationCoroutine == null)
			{			
				_regenerationCoroutine = StartCoroutine(RegenerationUpdate());
			}
		}

		/// <summary>
		/// The coroutine is stopped and the field cleared, so the next enable starts a fresh
		/// coroutine.
		/// </summary>
		protected override void OnEachDisable()
		{
			base.OnEachDisable();
			if (_regenerationCoroutine != null)
			{
				StopCoroutine(_regenerationCoroutine);
			}
			_regenerationCoroutine = null;
		}


		/// <summary>
		/// Health is required, since its result is dereferenced. A Shield stat pulls in its
		/// regeneration amount and delay stats, which are used later without null checks.
		/// </summary>
		private void InitializeStats()
		{
			HealthRegenerationSpeedStat = GetStatOfType(StatType.HealthRegenerationSpeed);

			HealthStat = GetStatOfType(StatType.Health) as ConsumableStat;
			HealthStat.OnCurrentValueChanged.AddListener(OnHealthChangedListener);

			// Optionals
			if (HasStatType(StatType.Shield))
			{
				ShieldStat = GetStatOfType(StatType.Shield) as ConsumableStat;
				ShieldRegenerationAmountStat = GetStatOfType(StatType.ShieldRegenerationAmount);
				ShieldRegenerationDelayStat = GetStatOfType(StatType.ShieldRegenerationDelay);

				ShieldStat.OnCurrentValueChanged.AddListener(OnShieldChangedListener);
			}

			if (HasStatType(StatType.InvulnerableTime))
			{
				InvulnerableStat = GetStatOfType(StatType.InvulnerableTime) as ConsumableStat;
				InvulnerableStat.OnCurrentValueChanged.AddListener(OnInvulnerableChangedListener);
			}

			if (HasStatType(StatType.DamageReceivedMultiplier))
			{
				DamageReceivedMultiplierStat = GetStatOfType(StatType.DamageReceivedMultiplier);
			}
		}

		private void OnHealthChangedListener(NonConsumableStat stat, float oldValue, float newValue)
		{
			if (AllowEvents)
			{
				OnHealthChanged.Invoke(this, oldValue, newValue);
			}

			// OnDied fires on any health change that ends at or below zero, not only the first.
			if (newValue <= 0)
			{
				OnDied.Invoke(this);
			}
		}

		private void OnShieldChangedListener(NonConsumableStat stat, float oldValue, float newValue)
		{
			if (AllowEvents)
			{
				OnShieldChanged.Invoke(this, oldValue, newValue);
			}

			if (newValue <= 0)
			{
				OnShieldBreak.Invoke(this);
			}
		}

		private void OnInvulnerableChangedListener(NonConsumableStat stat, float oldValue, float newValue)
		{
			OnInvulnerableTimeChanged.Invoke(this, oldValue, newValue);

			// Same rule as hiding: with the override on, timer crossings do not change
			// IsInvulnerable, so no event is raised.
			if ((oldValue <= 0 && newValue > 0) && !IsInvulnerableOverride || (oldValue > 0 && newValue <= 0) && !IsInvulnerableOverride)
			{
				OnIsInvulnerableChanged.Invoke(this, IsInvulnerable);
			}
		}

		public void Kill()
		{
			// Passing overShield false bypasses the shield, but negation, the damage multiplier
			// and invulnerability still apply; with a multiplier of 0.5, Kill removes half of
			// HealthMax.
			ChangeHealth(-HealthMax, false);
		}

		public void SetAllAmmoTypesToExtreme(bool isMaximum)
		{
			// Walks every AmmoType value; types with no matching stat are skipped.
			AmmoType[] ammoTypes = (AmmoType[]) Enum.GetValues(typeof(AmmoType));
			for (int i = 0; i < ammoTypes.Length; i++)
			{
				SetAmmoToExtreme(isMaximum, ammoTypes[i]);
			}
		}

		public void SetAmmoToExtreme(bool isMaximum, AmmoType ammoType)
		{
			var ammoStatType = ammoType.ToStatType();
			if (HasStatType(ammoStatType))
			{
				var ammoStat = GetStatOfType(ammoStatType) as ConsumableStat;
				if (isMaximum)
				{
					ammoStat.SetToMaximum();
				}
				else
				{
					ammoStat.CurrentValue = 0;
				}
			}
		}

		public void SetHealthToMaximum()
		{
			HealthStat.SetToMaximum();
		}

		public void SetShieldToMaximum()
		{
			if (HasShield)
			{
				ShieldStat.CurrentValue = ShieldStat.FinalValue;
			}
			else
			{
				Debug.LogWarning("Attempting to set Shield on entity without it.", gameObject);
			}
		}

		public void Die()
		{
			// Writes Health directly, bypassing invulnerability, shield and negation; the setter
			// clamps at MinValue.
			Health = 0;
		}

		private void ResetShieldRechargeTime(bool invokeShieldStoppedCharging)
		{
			// Writes the backing field, not the property, so a reset never raises
			// OnShieldChargingStarted. ShieldRegenerationDelayStat must be non-null here.
			_currentShieldRenenerationCountdownTime = ShieldRegenerationDelayStat.FinalValue;
			if (invokeShieldStoppedCharging)
			{
				OnShieldChargingStopped.Invoke(this);
			}
		}

		public void BreakShield(bool resetShieldRechargeTime = true)
		{
			if (HasShield)
			{
				Shield = 0;
				if (ShieldRegenerationDelayStat != null)
				{
					if (resetShieldRechargeTime)
					{
						ResetShieldRechargeTime(false);

					}
				}
				else
				{
					Debug.LogWarning("Attempted to reset Shield Cooldown of an entity without one.", gameObject);
				}
			}
			else
			{
				Debug.LogWarning("Attempted to break Shield of an entity without one.", gameObject);
			}
		}

		// Overshield, health will only go lower if all the shield was depleted
		public float ChangeHealth(float change, bool overShield = true)
		{			
			// Returns the signed change actually applied: the healed amount, or minus the total
			// taken from shield and health. Returns 0 when the change is near zero, negated, or
			// blocked by invulnerability.
			if (Mathf.Approximately(change, 0))
			{
				return 0;
			}

			if (change < 0 && NegateReceivedDamageStat != null)
			{				
				// The stat's final value acts as a probability: 0.25 ignores a hit whenever
				// Random.value falls below 0.25.
				float chanceToNegate = NegateReceivedDamageStat.FinalValue;
				
				if ((chanceToNegate > 0 && UnityEngine.Random.value < chanceToNegate))
				{
					return 0;
				}
			}
			
			if (change < 0 && HasDamageReceivedMultiplierStat)
			{
				// The multiplier applies only to damage: -10 with a multiplier of 1.5 becomes -15.
				change = change * DamageReceivedMultiplierStat.FinalValue;
			}

			if (AllowEvents)
			{
				// Listeners see the multiplied change, but this fires before the invulnerability
				// check, so an attempt may still do nothing.
				OnChangeHealthAttempt.Invoke(this, change, overShield);
			}

			

			if (change > 0)
			{
				// Heals are capped at missing health: Health 90, max 100, +25 applies and returns
				// 10. Healing ignores invulnerability and shield.
				change = change > HealthMax - Health ? HealthMax - Health : change;
				Health += change;
				return change;
			}

			float changeDone = 0;

			if (IsInvulnerable)
			{
				return changeDone;
			}
			change = -change;

			// The shield absorbs first: 30 damage against a shield of 20 takes 20 from the shield
			// and 10 from health, and returns -30.
			if(overShield && HasShield && Shield > 0)
			{
				ResetShieldRechargeTime(true);
				float changeShield = change > Shield ? Shield : change;
				float changeHealth = change - changeShield;
				Shield -= changeShield;

				changeHealth = -changeHealth;
				NewHealthChange = changeHealth;

				// Listeners may rewrite NewHealthChange, e.g. to soften the hit; the rewritten
				// value is applied and counted.
				OnHealthWouldChange.Invoke(this, HealthStat, changeHealth);

				Health += NewHealthChange;
				changeDone = changeShield + -NewHealthChange;
			}
			else
			{
				// Without shield absorption, the recharge timer is still reset when a delay stat
				// exists. Damage is capped at current health: Health 15 hit for 40 applies and
				// returns -15.
				if (ShieldRegenerationDelayStat != null)
				{
					ResetShieldRechargeTime(true);
				}
				change = change > Health ? Health : change;
				change = -change;
				NewHealthChange = change;

				OnHealthWouldChange.Invoke(this, HealthStat, change);

				Health += NewHealthChange;
				changeDone = -NewHealthChange;
			}
			return -changeDone;
		}

		protected virtual IEnumerator RegenerationUpdate()
		{
			// The WaitForSeconds object is created once and reused on every loop.
			if (RegenerationWFS == null)
			{
				RegenerationWFS = new WaitForSeconds(REGENERATION_UPDATE_DELTATIME);
			}

			while (true)
			{
				if (HasShield)
				{
					if (_currentShieldRenenerationCountdownTime > 0)
					{
						// Goes through the setter so crossing zero fires OnShieldChargingStarted;
						// refilling begins on the next step.
						CurrentShieldRenenerationCountdownTime -= REGENERATION_UPDATE_DELTATIME;
					}
					else if (Shield < ShieldMax)
					{
						// The setter clamps any overshoot to ShieldMax. The else-if needs Shield
						// below ShieldMax, so OnShieldChargingEndedFull fires once each time the
						// shield fills.
						Shield += ShieldRegenerationAmountStat.FinalValue * REGENERATION_UPDATE_DELTATIME;
						if (Shield >= ShieldMax)
						{
							OnShieldChargingEndedFull.Invoke(this);
						}
					}
				}

				if (HasHealthRegenerationSpeedStat && HealthRegenerationSpeedStat.FinalValue > 0 && Health < HealthMax)
				{
					Health += HealthRegenerationSpeedStat.FinalValue * REGENERATION_UPDATE_DELTATIME;
				}

				yield return RegenerationWFS;
			}
		}

		/// <summary>
		/// Health offsets go through ChangeHealth so that shield, invulnerability, negation and the
		/// multiplier apply; other stats use the base handling.
		/// </summary>
		protected override void StatCurrentValueUpdate(ConsumableStat stat, float valueOffset)
		{
			switch (stat.StatType)
			{
				case StatType.Health:
					ChangeHealth(valueOffset);
					break;

				default:
					base.StatCurrentValueUpdate(stat, valueOffset);
					break;
			}
		}
	}
}
