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
    /// null here is resolved to the object overload, so ExtraAction stays null.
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
        // Calls Equals on the left operand, so a null left side throws, and comparing with null
        // via == throws as well.
        return msg1.Equals(msg2);
    }

    public static bool operator !=(TetragonMessage msg1, TetragonMessage msg2)
    {
        return !msg1.Equals(msg2);
    }

    /// <summary>
    /// The cast throws on any other type. Payloads are compared by reference, and the callback is
    /// ignored.
    /// </summary>
    public override bool Equals(object pMsg)
    {
        TetragonMessage msg = (TetragonMessage)pMsg;
        return this.Message == msg.Message && this.ExtraInfo == msg.ExtraInfo;
    }

    public override int GetHashCode()
    {
        // Uses identity hashing, so two equal messages can have different hashes; avoid them as
        // dictionary keys.
        return base.GetHashCode();
    }
}
