/*
 * Field attribute holding a manager resource path, a flag for whether the field is a group ID, and
 * the property path to a group ID.
 */
using UnityEngine;

namespace DallaTec
{
    [System.AttributeUsage(System.AttributeTargets.Field, Inherited = true)]
    public class IDStringAttribute : PropertyAttribute
    {
        public string ManagerResourcePath;
        public bool IsGroupID;
        public string GroupIDPropertyPath;

        public IDStringAttribute(string managerResourcePath)
        {
            this.ManagerResourcePath = managerResourcePath;
            this.IsGroupID = false;
        }

        /// <summary>
        /// A call with only a path binds to the one-argument constructor, which also leaves
        /// GroupIDPropertyPath null.
        /// </summary>
        public IDStringAttribute(string managerResourcePath, bool isGroupID = false, string groupIDPropertyPath = null)
        {
            this.ManagerResourcePath = managerResourcePath;
            this.IsGroupID = isGroupID;
            this.GroupIDPropertyPath = groupIDPropertyPath;
        }
    }
}
