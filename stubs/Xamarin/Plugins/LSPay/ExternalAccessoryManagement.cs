// Stand-in for the LSPay client library: the settings of a payment plugin.
namespace LSPay.Domain.ExternalAccessoryManagement
{
    public class Setting
    {
        public SettingType Key { get; set; }

        public object Value { get; set; }
    }

    public enum SettingType
    {
        RedirectUrl
    }
}
