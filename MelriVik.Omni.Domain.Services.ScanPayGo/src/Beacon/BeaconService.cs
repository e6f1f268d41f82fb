/*
 * Returns a hard-coded list holding a single beacon entry; the async method runs the same
 * synchronous builder on the thread pool and hands back its result.
 */
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Beacon;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelriVik.Omni.Domain.Services.ScanPayGo.Beacon
{
    public class BeaconService
    {
        public BeaconService()
        {
        }

        public List<BeaconData> GetBeaconData()
        {
            // Each call builds a new list, so callers can change what they get without affecting
            // later calls.
            return new List<BeaconData>
            {
                new BeaconData
                {
                    DataType = BeaconData.BeaconDataType.Major,
                    Data = "S0001",
                    Uuid = "B9407F30-F5F8-466E-AFF9-25556B57FE6D",            
                    Major = 13011,
                    Minor = 0
                }
            };
        }

        public async Task<List<BeaconData>> GetBeaconDataAsync()
        {
            return await Task.Run(GetBeaconData);
        }
    }
}
