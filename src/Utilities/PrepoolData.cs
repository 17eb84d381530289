/*
 * Serializable prepool settings for one prefab: copy count and flush exemption.
 */
using System;
using UnityEngine;

namespace Utilities
{
    [Serializable]
    public class PrepoolData
    {
        public Transform Prefab;
        public int PrePoolCount;
        public bool IsUnflushable;
    }
}
