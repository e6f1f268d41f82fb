using System;

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup
{
    /// <summary>
    /// How the catalogue is browsed. The numbers are the values of the AllowShopCatalog flag and
    /// of the cached setup, so they must not change.
    /// </summary>
    public enum ScanPayGoCatalogType
    {
        SevenPlusOnline = 0,
        ItemCategory = 1,
        Hierarchy = 2
    }

    /// <summary>
    /// The ways a shopper may pay, as a set of bits. The app names the same bits two ways: card
    /// (CardPayment, CardPay, CARD), loyalty points (PointsPayment, LOYALTY) and paying at the
    /// till (CashPayment, POS).
    /// </summary>
    [Flags]
    public enum ScanPayGoPaymentType
    {
        None = 0,
        CardPayment = 1,
        PointsPayment = 2,
        CashPayment = 4,

        CardPay = CardPayment,
        CARD = CardPayment,
        LOYALTY = PointsPayment,
        POS = CashPayment
    }

    /// <summary>
    /// The card terminal protocol. The numbers are the values of the CardPaymentType flag.
    /// </summary>
    public enum ScanPayCardPaymentType
    {
        SafeT = 0
    }

    /// <summary>
    /// Who takes card payments. The numbers are the values of the CardPaymentMethod flag and are
    /// kept in secure storage with the saved cards, so they must not change. SIMULATED approves
    /// every payment in the app itself (demonstrations).
    /// </summary>
    public enum ScanPayGoCardPaymentMethod
    {
        Adyen = 0,
        LsPay = 1,
        LSPAY = LsPay,
        SIMULATED = 2
    }
}
