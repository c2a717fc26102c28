/*
 * Three save results, Ok, InvalidData and UnautorizedAccess, with values 0, 1 and 2.
 */
namespace Symelor.Shared.Common.Settings
{
    public enum DataSaveResult
    {
        Ok = 0,
        InvalidData = 1,
        UnautorizedAccess = 2
    }
}
