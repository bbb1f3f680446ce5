/*
 * Lists the three lifecycle states a dictionary can be in.
 */
namespace DicLockServices
{
    enum DICSTATE
    {
        Creating,
        Normal,
        Deleted
    };
}
