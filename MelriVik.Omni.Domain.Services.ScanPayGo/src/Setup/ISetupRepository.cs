/*
 * Declares the setup lookup SetupService uses, keyed by profile id and store number.
 */
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup;

namespace MelriVik.Omni.Domain.Services.ScanPayGo.Setup
{
    public interface ISetupRepository
    {
        ScanPayGoSetup GetScanPayGoSetup(string profileId, string storeNumber);
    }
}
