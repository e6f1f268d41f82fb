// Stand-in for the maker's client framework: holder of shared enums (none is used by the app).
namespace MelriVik.Omni.Domain.DataModel.Base
{
    public static class Enums
    {
    }
}
