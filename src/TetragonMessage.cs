using System;
using UnityEngine;

/// <summary>
/// Message type plus either a payload or a callback; the constructor used decides which one is set.
/// </summary>
public class TetragonMessage
{
    private TetragonMessageType message;
    private object extraInfo;
    private Action extraAction;

    public TetragonMessage(TetragonMessageType message, object extraInfo)
    {
        this.message = message;
        this.extraInfo = extraInfo;
    }

    public TetragonMessage(TetragonMessageType message, Action extraAction)
    {
        this.message = message;
        this.extraAction = extraAction;
    }

    /// <summary>
    /// null here picks the Action overload, so ExtraInfo and ExtraAction both stay null.
    /// </summary>
    public TetragonMessage(TetragonMessageType message) : this(message, null) { }

    public TetragonMessageType Message { get { return message; } set { message = value; } }
    public object ExtraInfo { get { return extraInfo; } set { extraInfo = value; } }
    public Action ExtraAction { get { return extraAction; } }

    public static TetragonMessage CreateMessage(TetragonMessageType messageType) { return new TetragonMessage(messageType); }
    public static TetragonMessage CreateMessage(TetragonMessageType messageType, object extraInfo) { return new TetragonMessage(messageType, extraInfo); }
    public static TetragonMessage CreateMessage(TetragonMessageType messageType, Action extraAction) { return new TetragonMessage(messageType, extraAction); }

    public static bool operator ==(TetragonMessage msg1, TetragonMessage msg2)
    {
        // Two nulls are equal, and a null never equals a message.
        return ReferenceEquals(msg1, null) ? ReferenceEquals(msg2, null) : msg1.Equals(msg2);
    }

    public static bool operator !=(TetragonMessage msg1, TetragonMessage msg2)
    {
        return !(msg1 == msg2);
    }

    /// <summary>
    /// Any other type or null is not equal. Payloads are compared by reference, and the callback is
    /// ignored.
    /// </summary>
    public override bool Equals(object pMsg)
    {
        TetragonMessage msg = pMsg as TetragonMessage;
        return !ReferenceEquals(msg, null) && this.Message == msg.Message && this.ExtraInfo == msg.ExtraInfo;
    }

    public override int GetHashCode()
    {
        // From the same type and payload that Equals compares, so equal messages hash alike.
        return (int)message ^ (extraInfo == null ? 0 : extraInfo.GetHashCode());
    }
}
