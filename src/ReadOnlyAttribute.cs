/*
 * Field marker carrying no data; its Inspector effect depends on a matching property drawer.
 */
using UnityEngine;

[System.AttributeUsage( System.AttributeTargets.Field , Inherited = true )]
public class ReadOnlyAttribute : PropertyAttribute
{

}
