/*
 * Link between the game and the store plugin: the data loader sets the conversions between
 * product names (pack ids) and store product ids, UIRoot sets the platform's purchase call.
 */
public static class InAppUtils
{
    public delegate string ProductConversion(string value);

    public delegate void PurchaseProductDelegate(string productId);

    public static ProductConversion GetProductIdFromName;
    public static ProductConversion GetProductNameFromId;

    /// <summary>
    /// Buys the product with that store id; the store's events report how it went.
    /// </summary>
    public static PurchaseProductDelegate PurchaseProduct;
}
