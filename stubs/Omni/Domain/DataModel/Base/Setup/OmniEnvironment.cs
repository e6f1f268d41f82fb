// Stand-in for the maker's client framework: the service's environment (its base currency).
namespace MelriVik.Omni.Domain.DataModel.Base.Setup
{
    public class OmniEnvironment
    {
        public Currency Currency { get; set; }
    }
}
