/// <summary>
/// Contains the possible event types referent to <c>Focusable</c>
/// </summary>
public enum FocusableEvent {
    /// <summary>
    /// ON_FOCUS is 0 and ON_LOSE_FOCUS is 1, in declaration order.
    /// </summary>
    ON_FOCUS,
    ON_LOSE_FOCUS
}
