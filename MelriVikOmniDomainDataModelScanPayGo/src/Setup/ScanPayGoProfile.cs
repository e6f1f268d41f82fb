using System.Collections.Generic;

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup
{
    /// <summary>
    /// A store's scan-and-go profile as the service sends it:
    /// {"Flags":{"Flags":[{"name":"AllowCardPayments","value":"true"}, ...]}}.
    /// </summary>
    public class ScanPayGoProfile
    {
        public FeatureFlags Flags { get; set; } = new FeatureFlags();
    }

    public class FeatureFlags
    {
        public List<FeatureFlag> Flags { get; set; } = new List<FeatureFlag>();
    }

    /// <summary>
    /// One flag; the value is always text ("true", "3000", a URL ...).
    /// </summary>
    public class FeatureFlag
    {
        public FeatureFlagsEnum name { get; set; }
        public string value { get; set; }
    }
}
