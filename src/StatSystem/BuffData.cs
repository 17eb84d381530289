/*
 * Asset holding one Buff, whose ID property returns the wrapped buff's ID.
 */
using UnityEngine;

namespace StatSystem
{
        [CreateAssetMenu(menuName = "Data/Buffs/BuffData", fileName = "BuffData")]
        public class BuffData : ScriptableObject
        {
                public Buff Data;

                public string ID
                {
                        get { return Data.ID; }
                }
        }
}
