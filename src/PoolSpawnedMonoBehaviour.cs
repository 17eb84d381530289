/*
 * Splits Unity's enable and disable callbacks into first-enable, spawn, each-enable, each-disable
 * and despawn hooks for pooled objects. The OnDespawned message sets flags, so the next OnDisable
 * also runs OnDespawnDisable and the next OnEnable also runs OnSpawnEnable. On enable the order is
 * first, spawn, then each; on disable it is each, then despawn. The spawn flag starts true, so the
 * first enable also counts as a spawn.
 */
using UnityEngine;


/// <summary>
/// 为对象池生成的对象做的基础实现脚本。
/// 实际应用中可能需要继承此脚本来实现自定义部分。
/// </summary>
public class PoolSpawnedMonoBehaviour : MonoBehaviour {

    bool isDespawnDisable = false;
    bool isSpawnEnable = true;
    bool isFirstEnable = true;
    protected bool _isSpawnEnable { get; private set; }
    protected bool _isFirstEnable {
        get { return isFirstEnable; }
        private set { isFirstEnable = value; }
    }


    /// <summary>
    /// 初始化脚本。
    /// 
    /// 使用OnEnable()钩子函数作为接口:OnFirstEnable()。以空函数体提供。
    /// </summary>
    protected virtual void OnFirstEnable() { }

    /// <summary>
    /// 加入Spawner池时调用。
    /// (OnEnable()之后调用。)
    /// 
    /// 使用OnEnable()钩子函数作为接口:OnSpawnedEnable()。以空函数体提供。
    /// </summary>
    protected virtual void OnSpawnEnable() { }

    /// <summary>
    /// 为脚本提供每次启用时的标准接口:OnEachEnable()。
    /// (OnSpawnEnable()之后执行。)
    /// 
    /// 使用OnEnable()钩子函数作为接口:OnEachEnable()。以空函数体提供。
    /// </summary>
    protected virtual void OnEachEnable() { }

    /// <summary>
    /// 为脚本提供每次停用时的标准接口:OnEachDisable()。
    /// 
    /// 使用OnDisable()钩子函数作为接口:OnEachDisable()。以空函数体提供。
    /// </summary>
    protected virtual void OnEachDisable() { }

    /// <summary>
    /// 为脚本提供停用时的标准接口:OnDespawnDisable()。
    /// (OnEachDisable()之后执行。)
    /// 
    /// 使用OnDisable()钩子函数作为接口:OnDespawnDisable()。以空函数体提供。
    /// </summary>
    protected virtual void OnDespawnDisable() { }

    /// <summary>
    /// 作为WP自定义消息"OnDespawned()"的接口。
    /// 消息的约定是：此函数不必手动调用。
    /// 
    /// 做成一个标准接口方法:OnEachDespawn()，替换掉消息接口。以空函数体提供。
    /// </summary>
    protected virtual void OnEachDespawn() { }


    /// <summary>
    /// OnFirstEnable runs once per object lifetime; OnSpawnEnable runs on the first enable and
    /// after each despawn.
    /// </summary>
    private void OnEnable() {
        if (_isFirstEnable) {
            _isFirstEnable = false;
            OnFirstEnable();
        }

        if (isSpawnEnable) {
            isSpawnEnable = false;
            OnSpawnEnable();
        }

        OnEachEnable();

        if (_isSpawnEnable)
            _isSpawnEnable = false;
    }

    /// <summary>
    /// OnDespawnDisable runs only on a disable that follows an OnDespawned message, and its flag is
    /// then reset.
    /// </summary>
    private void OnDisable() {
        OnEachDisable();

        if (isDespawnDisable) {
            OnDespawnDisable();
            isDespawnDisable = false;
        }
    }

    /// <summary>
    /// Private and never called here; it runs when delivered as the OnDespawned message.
    /// </summary>
    private void OnDespawned() {
        isDespawnDisable = true;
        _isSpawnEnable = isSpawnEnable = true;

        OnEachDespawn();
    }
}
