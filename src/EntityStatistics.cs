/*
 * Holds one float counter per member of PerEntityStatisticType for a single entity ID, and
 * converts it to and from XML through the nested save struct. Union adds another record's counters
 * into this one element by element.
 */
using Utilities;

public class EntityStatistics
{
    /// <summary>
    /// Filled once, on the first construction, and then shared by every instance.
    /// </summary>
    static PerEntityStatisticType[] StatisticTypeEnumMap;

    public string EntityID = string.Empty;
    public float[] ValueMap;

    public EntityStatistics()
    {
        if(StatisticTypeEnumMap == null)
            StatisticTypeEnumMap = (PerEntityStatisticType[])System.Enum.GetValues(typeof(PerEntityStatisticType));

        // The array length is the enum's member count, but the loop indexes by each member's
        // numeric value, so the members must be numbered 0 to count minus one or the index throws.
        ValueMap = new float[StatisticTypeEnumMap.Length];
        for (int i = 0; i < StatisticTypeEnumMap.Length; i++)
        {
            ValueMap[(int)StatisticTypeEnumMap[i]] = 0f;
        }
    }
    
    static public EntityStatistics Deserialze(string serialized)
    {
        EntityStatistics newstats = new EntityStatistics();
        var tempPlayerStruct = XMLUtility.StructFromXML<EntityStatisticsSave>(serialized);
        newstats.EntityID = tempPlayerStruct.EntityID;
        // The array is taken as saved, so its length follows the saved data rather than the
        // current enum; Union grows a shorter array when merging.
        newstats.ValueMap = tempPlayerStruct.ValueMap;

        return newstats;
    }

    public string Serialize()
    {
        var tempsaveStruct = new EntityStatisticsSave()
        {
            EntityID = this.EntityID,
            ValueMap = this.ValueMap
        };

        return XMLUtility.ToXML(tempsaveStruct);
    }
    
    public void Union(EntityStatistics other)
    {
        // Loops over the other array's length; this array grows first if it is shorter.
        if (this.ValueMap.Length < other.ValueMap.Length)
            System.Array.Resize(ref this.ValueMap, other.ValueMap.Length);
        for (int i = 0; i < other.ValueMap.Length; i++)
        {
            this.ValueMap[i] += other.ValueMap[i];
        }
    }

    [System.Serializable]
    public struct EntityStatisticsSave
    {
        public string EntityID;
        public float[] ValueMap;
    }
}
