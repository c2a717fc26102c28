/*
 * Three unlock code statuses, OK, Wrong and Incomplete, with values 0, 1 and 2.
 */
namespace Symelor.Shared.Common.Security
{
    public enum UnlockCodeStatus
    {
        OK = 0,
        Wrong = 1,
        Incomplete = 2,
    }
}
