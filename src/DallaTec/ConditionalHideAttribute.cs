/*
 * Property attribute holding the data for conditional display in the Inspector: a source field
 * name, a HideInInspector flag and optional integer comparison values.
 */
using UnityEngine;

namespace DallaTec
{
	[System.AttributeUsage (System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Field | System.AttributeTargets.Property, Inherited = true)]
	public class ConditionalHideAttribute : PropertyAttribute
	{
		public string ConditionalSourceField = string.Empty;
		public bool HideInInspector = false;
	    public int[] IntComparisons = null;
		
		public ConditionalHideAttribute (string conditionalSourceField)
		{
			this.ConditionalSourceField = conditionalSourceField;
		    this.HideInInspector = false;
		    this.IntComparisons = null;
		}
		
		public ConditionalHideAttribute (string conditionalSourceField, bool hideInInspector)
		{
			this.ConditionalSourceField = conditionalSourceField;
			this.HideInInspector = hideInInspector;
		    this.IntComparisons = null;
		}

        /// <summary>
        /// A call with only a name and a flag binds to the two-argument constructor, which leaves
        /// IntComparisons null. Passing one or more integers lands here, and they are stored as the
        /// comparison array.
        /// </summary>
        public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector, params int[] intComparisons)
        {
            this.ConditionalSourceField = conditionalSourceField;
            this.HideInInspector = hideInInspector;
            this.IntComparisons = intComparisons;
        }
	}
}
