/*
 * Keeps one shared list of set alarms; ClearAllAlarm logs its size and empties it.
 */
using System.Collections.Generic;
using Cimetrix.CimControlFramework.Alarms;
using TALTALOR.Common.Logging;

namespace TALTALOR.Common.ErrorHandling
{
    public static class ExceptionInfo
    {
        /// <summary>
        /// The framework alarms that are set.
        /// </summary>
        public static readonly List<INotificationAlarm> mSetAlarms = new List<INotificationAlarm>();

        public static void ClearAllAlarm()
        {
            // Locking the list itself protects it only from callers that also lock it before
            // changing it.
            lock (mSetAlarms)
            {
                Log.WriteIfEnabled(LogCategory.Info, "ExceptionInfo", "Clearing " + mSetAlarms.Count + " alarm(s)");
                mSetAlarms.Clear();
            }
        }
    }
}
