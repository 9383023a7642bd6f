// Stand-in for the equipment framework's alarm type (Cimetrix.CimControlFramework.Alarms).
namespace Cimetrix.CimControlFramework.Alarms
{
    public interface INotificationAlarm
    {
    }
}
