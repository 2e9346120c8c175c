/// <summary>
/// Kinds of item in the stamina shop. PhysicalItem.GoodSprites is indexed by these values, so the
/// order is fixed.
/// </summary>
public enum PhysicalType
{
    Card,
    Normal,
    Premium,
    Ads,
    GuideFree,
    GuideCard,
    Lock,
}
