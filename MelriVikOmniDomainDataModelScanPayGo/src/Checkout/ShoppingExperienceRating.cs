namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Checkout
{
    /// <summary>
    /// The shopper's answer to the survey after checkout; None until one is given.
    /// </summary>
    public enum ShoppingExperienceRating
    {
        None = 0,
        Bad = 1,
        Good = 2
    }
}
