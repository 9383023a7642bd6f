/*
 * Enums for module state, operating mode and light-tower status. ValableStatus is stored as a
 * short: Invalid is 0 and Valid is 1.
 */
namespace TALTALOR.Common.Equipment
{
    public enum ValableStatus
    {
        Invalid,
        Valid
    }

    public enum CustomModuleState
    {
        Standby,
        Busy
    }

    public enum CustomOperatingMode
    {
        Manual,
        Automatic
    }

    public enum LightTowerStatus
    {
        Succeeded
    }

    public interface LightTowerInterface
    {
    }
}
