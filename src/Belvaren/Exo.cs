/*
 * Holds small shared enums and one serializable struct: playback, time, space, tween timing and
 * lightning tracking modes, analytics session keys and end reasons, damage application types, an
 * input key binding record, situation content categories and unlock kinds. Types declared outside
 * any namespace are reachable from all code without a using directive, while the nested namespace
 * blocks place the others under Belvaren.Analytics, Belvaren.Systems.TriggerEffect and
 * Belvaren.UI.InputSettings. The two situation enums fix explicit int values, so stored or
 * compared numbers stay tied to the same member when members are added.
 */
using System;
using UnityEngine;

#region Exo internal namespace types
public enum RAStateType {Deactivated, ActivatedPlaying, ActivatedStopped}
public enum TimeType { Gametime, Realtime, Fixedtime }
public enum ReferenceSpace { Local, Global }
public enum TweenTimingType { Update, FixedUpdate, EndOfFrame }
public enum TrackingLightningType
{
    FirstEntry,
    LastEntry,
    SortByDistance
}
#endregion

namespace Belvaren 
{
    namespace Analytics
    {
        public enum SessionEndReasons
        {
            Timeout, Manual, AppQuit
        }

        public enum DataKey
        {
            SessionID, PlayerCount, RunNumber, RunSeed, BiomeID, BiomeSeed,
            Situation, PlayerID, WeaponPartID, GameOverReason, SessionEndReason, FirstVisit, ShipID, PilotID, PlayerHealth,
        }
    }

    namespace Systems 
    {
        namespace TriggerEffect
        {
            public enum EntityDamageEffectApplyType
            {
                Absolute,
                PerSecond,
            }
        }
    }

    namespace UI 
    {
        namespace InputSettings
        {
            /// <summary>
            /// Marked Serializable so Unity can store the binding name with its context and
            /// subcontext in inspector and asset data.
            /// </summary>
            [System.Serializable]
            public struct KeyBindingDefinition 
            {
                public string KeyBindingName;
                public ContextAction Context;
                public SubcontextAction Sub;
            }
        }
    }
}

#region global public enums
public enum SituationContentType : int
{
    Center = 0,
    Corridor = 1,
    Vertex3 = 2,
    Vertex2 = 3,
    Edge = 4,
    EdgeFiller = 5,
    External = 6,
    Decorator = 7,
    Vertex3Inner = 8
}

public enum SituationGameplayContentType : int
{
    Portal = 0,
    Key = 1,
    Arrival = 2,
    None = 3,
    KeyOrItem = 4,
    PortalAndArrival = 5,
    Boss = 6,
    Item = 7,
    Shop = 8,
    Story = 9,
}

public enum UnlockDataType { Ship, Pilot}
#endregion
