/*
 * Property attribute carrying two PlayingStateAttribute values, one for play mode and one for the
 * editor, stored exactly as given.
 */
using System;
using UnityEngine;

namespace DallaTec
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public class PlayingStateAttribute : PropertyAttribute
    {
        public PlayingStateAttributeType Play;
        public PlayingStateAttributeType Editor;

        public PlayingStateAttribute(PlayingStateAttributeType play, PlayingStateAttributeType editor)
        {
            this.Play = play;
            this.Editor = editor;
        }
    }
}
