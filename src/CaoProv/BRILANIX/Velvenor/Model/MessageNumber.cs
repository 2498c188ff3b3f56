namespace CaoProv.BRILANIX.Velvenor.Model
{
    /// <summary>
    /// Numbering differs from VelvenorEventType, since row and sub-section messages get their own
    /// numbers; the two enums must not be cast into each other.
    /// </summary>
    public enum MessageNumber
    {
        KeepAlive = 0,
        PcbCheckout2 = 1,
        PcbCheckout2_Row = 2,
        LoadComp = 3,
        ProdStarted = 4,
        FeederUsage = 5,
        FeederUsage_Row = 6,
        NozzleUsage = 7,
        NozzleUsage_Row = 8,
        PcbCheckoutP = 9,
        ProdCompleted2 = 10,
        PrintCondition = 11,
        PrintCondition_SnapOffSpeed = 12,
        PrintCondition_PrintSpeed = 13,
        Another = 99,
        Invalid = 100,
    }
}
