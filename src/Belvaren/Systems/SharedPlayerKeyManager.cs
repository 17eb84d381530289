/*
 * Holds the shared galaxy portal key count and raises a change event carrying the old and new
 * values, but only when a write actually changes the stored count.
 */
using System;
using UnityEngine;

namespace Belvaren.Systems
{
    [Serializable]
    public class SharedPlayerKeyManager
    {
        [SerializeField]
        private int _currentGalaxyPortalKeyCount;
        
        public SafeEvent<int, int> OnCurrentGalaxyPortalKeyCountChange = new SafeEvent<int, int>();
        
        public int CurrentGalaxyPortalKeyCount
        {
            get => _currentGalaxyPortalKeyCount;
            set
            {
                int oldValue = _currentGalaxyPortalKeyCount;
                // Negative writes clamp to zero; for example, setting -3 while holding 2 stores 0
                // and fires (2, 0), and setting 0 again fires nothing.
                int newValue = Mathf.Max(value, 0);

                if (newValue != oldValue)
                {
                    _currentGalaxyPortalKeyCount = newValue;
                    OnCurrentGalaxyPortalKeyCountChange.Invoke(oldValue, _currentGalaxyPortalKeyCount);
                }
            }
        }
    }
}
