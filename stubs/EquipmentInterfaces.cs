// Stand-in for the equipment framework's light-tower enums (Cimetrix.CimControlFramework.Equipment.Interfaces).
namespace Cimetrix.CimControlFramework.Equipment.Interfaces
{
    public enum LightTowerSignal
    {
        Red,
        Green,
        Yellow,
        Blue,
        Buzzer1,
        Buzzer2
    }

    public enum SignalStatus
    {
        Off = 0,
        On = 1,
        Blink = 2
    }
}
