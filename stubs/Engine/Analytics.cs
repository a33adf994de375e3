// Stand-in for the Google Analytics V4 plug-in (GoogleAnalyticsV4, ItemHitBuilder, TransactionHitBuilder): accepts the calls and does nothing else.
public class GoogleAnalyticsV4
{
    public static GoogleAnalyticsV4 instance = new GoogleAnalyticsV4();
    public static GoogleAnalyticsV4 getInstance() { return instance; }
    public void LogScreen(string title) { }
    public void LogItem(ItemHitBuilder builder) { }
    public void LogTransaction(TransactionHitBuilder builder) { }
}

public class ItemHitBuilder
{
    /// <summary>
    /// Setters here drop their values and only return the builder for chaining, whereas the
    /// plug-in's builder stores each value for the hit.
    /// </summary>
    public ItemHitBuilder SetTransactionID(string v) { return this; }
    public ItemHitBuilder SetName(string v) { return this; }
    public ItemHitBuilder SetSKU(string v) { return this; }
    public ItemHitBuilder SetPrice(double v) { return this; }
    public ItemHitBuilder SetQuantity(long v) { return this; }
    public ItemHitBuilder SetCurrencyCode(string v) { return this; }
}

public class TransactionHitBuilder
{
    public TransactionHitBuilder SetTransactionID(string v) { return this; }
    public TransactionHitBuilder SetAffiliation(string v) { return this; }
    public TransactionHitBuilder SetRevenue(double v) { return this; }
    public TransactionHitBuilder SetTax(double v) { return this; }
    public TransactionHitBuilder SetShipping(double v) { return this; }
    public TransactionHitBuilder SetCurrencyCode(string v) { return this; }
}
