/*
 * Equality uses the type and memberwise data and ignores Sender, so equal messages from two
 * senders count as duplicates in an inbox.
 */
using System;

/// <summary>
/// Holds the metadata of a message.
/// </summary>
[Serializable]
public class Message
{
    public MessageTypeId TypeID;
    public EnemyInterface Sender;
    public object[] Data;

    public override bool Equals(object obj)
    {
        Message msg = obj as Message;
        return (msg != null) && TypeID.Equals(msg.TypeID) && Data.MemberwiseCompare(msg.Data);
    }

    public override int GetHashCode()
    {
        return TypeID.GetHashCode() + 41 * Data.MemberwiseHash();
    }
}
