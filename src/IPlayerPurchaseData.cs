/// <summary>
/// Implemented by PlayerData: language index lookup, plus applying consumable and one-off
/// purchases.
/// </summary>
public interface IPlayerPurchaseData
{
    int GetLanguageIndex();
    void AddConsumable(string name, int amount);
    void PurchaseNonConsumable(string name);
}
