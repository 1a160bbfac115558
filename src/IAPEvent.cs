/// <summary>
/// Stages of an in-app purchase, plus retrieval of the premium price.
/// </summary>
public enum IAPEvent {
    PURCHASE_START,
    PURCHASE_COMPLETED,
    PREMIUM_PRICE_RETRIEVED
}
