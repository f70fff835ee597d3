namespace Zensator.DinoFireFighter
{
    /// <summary>
    /// The value is the slot index of DfNetDataCenter.NetItems, DfRoot.ItemInfos and the item
    /// windows; Max marks no item.
    /// </summary>
    public enum eItemType
    {
        Extinguisher,
        LiquidExtinguisher,
        ThrowExtinguisher,
        LoudSpeaker,
        GasMask,
        FireAx,
        Max,
    }

    public enum eMapObjectType
    {
        Fire,
        GasFog,
        Door,
        Spark,
        Shelter,
        Exit,
    }

    public enum eMapTriggerType
    {
        Tutorial,
    }

    public enum eGameState
    {
        Playing,
        Pause,
        Result,
    }
}
