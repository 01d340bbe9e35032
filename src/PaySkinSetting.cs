/// <summary>
/// Price of a skin: the currency kind, the amount, and for chips the item id to deduct from
/// (default 0).
/// </summary>
public class PaySkinSetting
{
    public BtnBase.Currency currency;
    public int Value;
    public int chipsId;
    public PaySkinSetting(BtnBase.Currency currency, int Value, int chipsId = 0)
    {
        this.currency = currency;
        this.Value = Value;
        this.chipsId = chipsId;
    }
}
