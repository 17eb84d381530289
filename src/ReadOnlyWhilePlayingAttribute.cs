/*
 * Field marker carrying no data; Inspector handling is left to a property drawer keyed to it.
 */
using UnityEngine;

[System.AttributeUsage( System.AttributeTargets.Field , Inherited = true )]
public class ReadOnlyWhilePlayingAttribute : PropertyAttribute
{

}
