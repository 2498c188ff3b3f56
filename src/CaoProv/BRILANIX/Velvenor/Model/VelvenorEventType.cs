/*
 * Event kinds numbered apart from MessageNumber, with no row or sub-section entries.
 */
namespace CaoProv.BRILANIX.Velvenor.Model
{
    public enum VelvenorEventType
    {
        KeepAlive = 0,
        PcbCheckout2 = 1,
        LoadComp = 2,
        ProdStarted = 3,
        FeederUsage = 4,
        NozzleUsage = 5,
        PcbCheckoutP = 6,
        /// <summary>
        /// The order differs from MessageNumber: PrintCondition is 7 here but 11 there, so the
        /// values don't line up.
        /// </summary>
        PrintCondition = 7,
        ProdCompleted2 = 8,
        SetEvAck = 9,
        StartEvAck = 10,
        Another = 99,
        Invalid = 100,
    }
}
