/*
 * Names three storage kinds, and since no values are given, Roaming is 0, Local 1 and Temporary 2.
 */
namespace GarlaZa.Common.Helpers
{
    public enum StorageType
    {
        Roaming,
        Local,
        Temporary
    }
}
