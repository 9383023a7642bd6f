/*
 * Exposes a light tower as a command-queued device whose signals are switched through the wafer
 * stage. Requests from the notification service go to handler methods. Each handler enqueues a
 * Perform method (or, for a UI signal change, calls one directly), waits for the result and posts
 * a Success or Fail response. The shared mode value gates most of the work: outside auto mode,
 * queued signal changes, alarm set and clear all report success without touching the stage. Only
 * signal changes flagged as UI calls are exempt. Successful signal changes are also written to a
 * per-signal data variable, and connect, disconnect and mode changes raise the completion event.
 */
using System;
using System.Collections.Generic;
using Cimetrix.CimControlFramework.Common.Commands;
using Cimetrix.CimControlFramework.Equipment.Interfaces;
using Cimetrix.CimControlFramework.Notifications;
using Cimetrix.CimControlFramework.Alarms;
using Cimetrix.CimControlFramework.Data;
using TALTALOR.Common.Base;
using TALTALOR.Common.Logging;
using TALTALOR.Common.Equipment;
using Cimetrix.Library;
using Cimetrix.Value;
using TALTALOR.Common.ErrorHandling;

namespace TALTALOR.PeripheralProxy
{
    /// <summary>
    /// Each public command queues a private Perform method through the base class. The notification
    /// handlers wait on those commands and answer the request with the outcome.
    /// </summary>
    public class LightTowerProxy : BaseLightTower
    {
        /// <summary>
        /// The six signal names, which are also the keys that request parameters must use. Each
        /// must be a member name of LightTowerSignal, because the constructor parses them with
        /// Enum.Parse.
        /// </summary>
        private string[] mSignalName = { "Red", "Green", "Yellow", "Blue", "Buzzer1", "Buzzer2" };
        private LightTowerInterface mLightTowerDriver = null;
        /// <summary>
        /// Maps request parameter keys to signals. It is filled once in the constructor and only
        /// read afterwards, so in the handlers a key outside the six names throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, LightTowerSignal> mSignalTranslation;
        private string mClassRealName { get; set; }
        private string mClassSimName { get; set; }
        private bool mCreateNewDriverObject { get; set; }
        private SimModeEnum mLightTowerSimMode = SimModeEnum.SIMULATION;
        /// <summary>
        /// Every signal change, alarm set and clear is carried out by calling this stage and
        /// waiting on it. The mode toggle also copies its value here.
        /// </summary>
        public BaseWaferStage mWaferStage;
        /// <summary>
        /// Read for MachineSeries. On the NTI series, PerformChangeSignal succeeds at once without
        /// reaching the stage.
        /// </summary>
        public ComponentsInfo mComponentsInfo;
        private LightTowerInterface Driver
        {
            get
            {
                if (mLightTowerSimMode != mSimMode)
                {
                    mCreateNewDriverObject = true;
                }
                mLightTowerSimMode = mSimMode;
                try
                {
                    string className = "";
                    if (mLightTowerSimMode == SimModeEnum.REAL)
                    {
                        className = mClassRealName;
                    }
                    else if (mLightTowerSimMode == SimModeEnum.SIMULATION)
                    {
                        className = mClassSimName;
                    }
                    if (mCreateNewDriverObject)
                    {
                        mLightTowerDriver = (LightTowerInterface)ObjCreator.CreateObject(className);
                        this.mCreateNewDriverObject = false;
                    }
                    else
                    {
                        if (mLightTowerDriver == null)
                        {
                            mLightTowerDriver = (LightTowerInterface)ObjCreator.CreateObject(className);
                        }
                    }
                }
                catch (Exception exp)
                {
                    Log.WriteIfEnabled(LogCategory.Major, Name, "Create light tower object failed." + exp.Message);
                    return null;
                }
                return mLightTowerDriver;
            }
        }

        /// <summary>
        /// Stores the class names and the stage, then builds the signal map. Enum.Parse throws
        /// ArgumentException for a name that is not a LightTowerSignal member, and Dictionary.Add
        /// throws on a duplicate name. Either way construction fails instead of leaving a partial
        /// map.
        /// </summary>
        public LightTowerProxy(string name, string classRealName, string classSimName, BaseWaferStage ws) : base(name)
        {
            mClassRealName = classRealName;
            mClassSimName = classSimName;
            mWaferStage = ws;
            this.mCreateNewDriverObject = true;
            mSignalTranslation = new Dictionary<string, LightTowerSignal>();
            foreach(string signal in mSignalName)
            {
                mSignalTranslation.Add(signal, (LightTowerSignal)Enum.Parse(typeof(LightTowerSignal), signal));
            }
            // Keeps this reference, and both PerformChangeSignal overloads read its MachineSeries
            // on every call.
            mComponentsInfo = Global.ComponentsConfig;
        }

        /// <summary>
        /// Registers the eight request names this proxy answers, each under its own Name, and then
        /// runs the base registrations. Every handler below waits for its command to complete
        /// before posting the response.
        /// </summary>
        protected override void RegisterNotificationServiceServices()
        {
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name,
              "ToggleMute", "none", "ToggleMute", ToggleMute);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name,
              "ChangeLightTowerSignal", "none", "ChangeLightTowerSignal", ChangeLightTowerSignal);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name,
              "ConnectServer", "none", "ConnectServer", ConnectServer);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name,
              "DisconnectServer", "none", "DisconnectServer", DisconnectServer);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name,
              "Initialize", "none", "Initialize", Initialize);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name,
              "ChangeMode", "none", "ChangeMode", ChangeMode);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name,
              "ClearAlarm", "none", "ClearAlarm", ClearAlarm);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name,
              "SetAlarm", "none", "SetAlarm", SetAlarm);
            base.RegisterNotificationServiceServices();
        }

        #region Notification Service Functions
        /// <summary>
        /// Answers with the result of the queued initialize and passes back its error code on
        /// failure. On that path the exit log line is not written.
        /// </summary>
        void Initialize(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.Info, Name, "Initialize --->>>");
            Response response = null;
            ICommandResult result = this.Initialize().WaitForCompletion();
            if (result.Failed)
            {
                response = new Response(e.Request, ResponseCode.Fail, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Success);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.WriteIfEnabled(LogCategory.Info, Name, "Initialize ---<<<");
        }

        /// <summary>
        /// Connects first when the connected flag is false, so a failed connect fails
        /// initialization with the connect error code. Only after that is the module set to Standby
        /// and the base initialization run.
        /// </summary>
        protected override ICommandResult PerformInitialize()
        {
            if (!(bool)mIsConnected.Value)
            {
                var result = this.PerformConnectServer();
                if (result.Failed)
                {
                    return CommandResults.Failed(result.ErrorCode);
                }
            }
            SetModuleState(CustomModuleState.Standby);
            return base.PerformInitialize();
        }

        void ToggleMute(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.Info, Name, "ToggleMute --->>>");
            // Each parameter key names a signal that is switched off, whatever the parameter's
            // value. An unknown key throws KeyNotFoundException.
            foreach (KeyValuePair<string, CxValue> param in e.Request.Parameters)
            {
                // Uses the queued bool overload as a non-UI call, so outside auto mode, or on the
                // NTI series, each mute succeeds without reaching the stage. The first failure
                // answers the request, and signals already muted stay off.
                ICommandResult result = ChangeSignal(mSignalTranslation[param.Key], false).WaitForCompletion();
                if (result.Failed)
                {
                    ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(new Response(e.Request, ResponseCode.Fail, result.ErrorCode));
                    return;
                }
            }
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(new Response(e.Request, ResponseCode.Success));
            Log.WriteIfEnabled(LogCategory.Info, Name, "ToggleMute ---<<<");
        }

        /// <summary>
        /// Answers with the result of the queued mode toggle. PerformChangeMode itself always
        /// returns success.
        /// </summary>
        void ChangeMode(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.Info, Name, "ChangeMode --->>>");
            Response response = null;
            ICommandResult result = this.ChangeMode().WaitForCompletion();
            if (result.Failed)
            {
                response = new Response(e.Request, ResponseCode.Fail, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Success);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.WriteIfEnabled(LogCategory.Info, Name, "ChangeMode ---<<<");
        }

        /// <summary>
        /// Queues a disconnect and answers with its result. If the data service throws, the error
        /// code is 17003.
        /// </summary>
        void DisconnectServer(object sender, RequestPostedEventArgs e)
        {
            Log.Write(LogCategory.Info, Name, "DisconnectServer serivice --->>>");
            Response response = null;
            ICommandResult result = this.DisconnectServer().WaitForCompletion();
            if (result.Failed)
            {
                response = new Response(e.Request, ResponseCode.Fail, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Success);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.Write(LogCategory.Info, Name, "DisconnectServer serivice---<<<");
        }
        /// <summary>
        /// Queues a connect and answers with its result. If the data service throws, the error code
        /// is 17002.
        /// </summary>
        void ConnectServer(object sender, RequestPostedEventArgs e)
        {
            Log.Write(LogCategory.Info, Name, "ConnectServer serivice --->>>");
            Response response = null;
            ICommandResult result = this.ConnectServer().WaitForCompletion();
            if (result.Failed)
            {
                response = new Response(e.Request, ResponseCode.Fail, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Success);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.Write(LogCategory.Info, Name, "ConnectServer serivice---<<<");
        }
        /// <summary>
        /// Clears the framework alarms and the tower's alarm state, then turns Green on.
        /// </summary>
        void ClearAlarm(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.Info, Name, "ClearAlarm service --->>>");
            Response response = null;
            // Framework alarms are cleared before the tower, so they stay cleared even when the
            // clear or green step fails afterwards.
            ExceptionInfo.ClearAllAlarm();
            // The clear and the green step both go through the queue as non-UI calls, so outside
            // auto mode they succeed without touching the stage.
            var ret = ClearAllStatus().WaitForCompletion();
            mStaus = LightTowerStatus.Succeeded;
            if (ret.Succeeded)
                ret = ChangeSignal(LightTowerSignal.Green, SignalStatus.On).WaitForCompletion();
            if (ret.Failed)
            {
                response = new Response(e.Request, ResponseCode.Fail, ret.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Success);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.WriteIfEnabled(LogCategory.Info, Name, "ClearAlarm Service ---<<<");
        }
        /// <summary>
        /// Puts the tower into alarm, in this order: all signals cleared, Red blinking, Buzzer1 on.
        /// </summary>
        void SetAlarm(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.Info, Name, "SetAlarm service --->>>");
            Response response = null;
            // These are queued non-UI calls, so outside auto mode the whole sequence succeeds
            // without reaching the stage.
            var ret = ClearAllStatus().WaitForCompletion();
            // The first failed step stops the alarm and fails the request.
            if (ret.Succeeded)
                ret = ChangeSignal(LightTowerSignal.Red, SignalStatus.Blink).WaitForCompletion();
            if (ret.Succeeded)
                ret = ChangeSignal(LightTowerSignal.Buzzer1, SignalStatus.On).WaitForCompletion();
            if (ret.Failed)
            {
                response = new Response(e.Request, ResponseCode.Fail, ret.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Success);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.WriteIfEnabled(LogCategory.Info, Name, "SetAlarm Service ---<<<");
        }

        /// <summary>
        /// Sets signals from the request parameters, one signal per key. Each signal is set
        /// directly with isUICall true, which bypasses the queue and the auto mode check. The
        /// preceding clear is queued and mode-gated, though. With the mode Invalid and parameters
        /// Red=2 and Buzzer1=1, the clear does nothing, Red blinks, the buzzer sounds, and signals
        /// not named keep their state.
        /// </summary>
        void ChangeLightTowerSignal(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.Info, Name, "ChangeLightTowerSignal service --->>>");
            Response response = null;
            // All signals are cleared once, before the request's signals are set. If the clear
            // fails, the request fails at its first signal and nothing is changed.
            ICommandResult result = ClearAllStatus().WaitForCompletion();
            foreach (KeyValuePair<string, CxValue> param in e.Request.Parameters)
            {
                // A key that is not one of the six signal names throws here, before any response
                // is posted.
                LightTowerSignal signal = mSignalTranslation[param.Key];
                // The parameter must hold a boxed short; any other boxed type makes this unboxing
                // cast throw InvalidCastException.
                var enabled = (short)param.Value.GetValue();
                // On is only a starting value, because every branch below overwrites it: 1 is On,
                // 0 is Off, 2 is Blink, and any other number is Off.
                SignalStatus value = SignalStatus.On;
                if (enabled == 1)
                {
                    value = SignalStatus.On;
                }
                else if (enabled == 0)
                {
                    value = SignalStatus.Off;
                }
                else if (enabled == 2)
                {
                    value = SignalStatus.Blink;
                }
                else
                {
                    value = SignalStatus.Off;
                }
                // Skipped once an earlier step has failed, so the loop answers the request at the
                // first signal after that failure.
                if (result.Succeeded)
                    result = PerformChangeSignal(signal, value, true);
                if (result.Failed)
                {
                    response = new Response(e.Request, ResponseCode.Fail, result.ErrorCode);
                    ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }
            }
            response = new Response(e.Request, ResponseCode.Success);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            Log.WriteIfEnabled(LogCategory.Info, Name, "ChangeLightTowerSignal Service ---<<<");
        }
        #endregion

        /// <summary>
        /// Puts the tower into its start state: Yellow on and every other signal off, one at a time
        /// through the bool overload, stopping at the first failure. As non-UI calls these act only
        /// in auto mode and not on the NTI series; otherwise every step succeeds at once.
        /// </summary>
        private ICommandResult PerformSetInitializeState()
        {
            ICommandResult result = CommandResults.Succeeded;
            foreach (KeyValuePair<string, LightTowerSignal> signal in mSignalTranslation)
            {
                LightTowerSignal value = signal.Value;
                bool status = false;
                if (LightTowerSignal.Yellow == value)
                {
                    status = true;
                }
                result = PerformChangeSignal(value, status);
                if (result.Failed)
                    return result;
            }
            return result;
        }
        /// <summary>
        /// Switches one signal on or off through the stage and, on success, writes 1 or 0 to the
        /// signal's mapped variable. The NTI check comes first and succeeds without action. Then
        /// non-UI calls outside auto mode also succeed without action. Any exception, including one
        /// from the variable write after the stage succeeded, becomes failure code 17001.
        /// </summary>
        private ICommandResult PerformChangeSignal(LightTowerSignal signal, bool state, bool isUICall = false)
        {
            ICommandResult result = CommandResults.Succeeded;
            try
            {
                if (mComponentsInfo.MachineSeries == MachineSeries.NTI)
                    return CommandResults.Succeeded;

                if (!isUICall && !IsAutoMode())
                    return CommandResults.Succeeded;

                // The variable is written only when the stage succeeded.
                result = mWaferStage.LightTowerChangeSignal(signal, state ? SignalStatus.On : SignalStatus.Off).WaitForCompletion();

                if (result.Succeeded)
                    ServiceLocator<IDataClientService, DataClientService>.Service.SetVariable(mSignalMapping[signal], state ? (short)1 : (short)0);
            }
            catch (Exception ex)
            {
                Log.WriteExceptionCatch(Name, ex);
                result = CommandResults.Failed(17001.ToString());
            }
            return result;
        }
        /// <summary>
        /// Works like the bool overload but passes the three-way status to the stage, so Blink is
        /// possible. On an exception the failure code is also 17001.
        /// </summary>
        private ICommandResult PerformChangeSignal(LightTowerSignal signal, SignalStatus state, bool isUICall = false)
        {
            ICommandResult result = CommandResults.Succeeded;
            try
            {
                if (mComponentsInfo.MachineSeries == MachineSeries.NTI)
                    return CommandResults.Succeeded;

                if (!isUICall && !IsAutoMode())
                    return CommandResults.Succeeded;

                result = mWaferStage.LightTowerChangeSignal(signal, state).WaitForCompletion();

                // Published as the request's wire values: Off 0, On 1, Blink 2.
                if (result.Succeeded)
                    ServiceLocator<IDataClientService, DataClientService>.Service.SetVariable(mSignalMapping[signal], (short)state);
            }
            catch (Exception ex)
            {
                Log.WriteExceptionCatch(Name, ex);
                result = CommandResults.Failed(17001.ToString());
            }
            return result;
        }

        /// <summary>
        /// Only marks the connection in the data service and raises the completion event; no device
        /// is contacted here. If either call throws, the command fails with 17002. If the flag
        /// write had already succeeded, it is not undone.
        /// </summary>
        private ICommandResult PerformConnectServer()
        {
            Log.WriteIfEnabled(LogCategory.Info, Name, "PerformConnectServer --->>>");
            ICommandResult result = CommandResults.Succeeded;
            try
            {
                // The completion event fires only after the connected flag is set.
                ServiceLocator<IDataClientService, DataClientService>.Service.SetVariable(mIsConnected, true);
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, null);
            }
            catch (Exception ex)
            {
                Log.WriteExceptionCatch(Name, ex);
                result = CommandResults.Failed(17002.ToString());
            }
            Log.WriteIfEnabled(LogCategory.Info, Name, "PerformConnectServer ---<<<");
            return result;
        }

        /// <summary>
        /// Mirrors PerformConnectServer: clears the connected flag, raises the event, and fails
        /// with 17003 if either call throws.
        /// </summary>
        private ICommandResult PerformDisconnectServer()
        {
            Log.WriteIfEnabled(LogCategory.Info, Name, "PerformDisconnectServer --->>>");
            ICommandResult result = CommandResults.Succeeded;
            try
            {
                ServiceLocator<IDataClientService, DataClientService>.Service.SetVariable(mIsConnected, false);
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, null);
            }
            catch (Exception ex)
            {
                Log.WriteExceptionCatch(Name, ex);
                result = CommandResults.Failed(17003.ToString());
            }
            Log.WriteIfEnabled(LogCategory.Info, Name, "PerformDisconnectServer ---<<<");
            return result;
        }

        /// <summary>
        /// Flips the mode between Invalid and Valid and copies the new value to the stage's
        /// mLightTowerMode. Any value other than Invalid becomes Invalid. For example, Valid
        /// becomes Invalid, which turns auto mode off for later non-UI signal calls. Unlike the
        /// other Perform methods, this one has no try block.
        /// </summary>
        private ICommandResult PerformChangeMode()
        {   
            Log.WriteIfEnabled(LogCategory.Info, Name, "PerformPerformChangeMode --->>>");
            // The cast unboxes the variable's value, so the variable must hold a short.
            short mode = (short)mMode.Value;
            if (mode == (short)ValableStatus.Invalid)
            {
                mMode.Value = (short)ValableStatus.Valid;
                mWaferStage.mLightTowerMode = (short)ValableStatus.Valid;
            }
            else
            {
                mMode.Value = (short)ValableStatus.Invalid;
                mWaferStage.mLightTowerMode = (short)ValableStatus.Invalid;
            }
            // Raised after both copies are updated, with the mode variable as the event data.
            ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, mMode);
            Log.WriteIfEnabled(LogCategory.Info, Name, "PerformPerformChangeMode ---<<<");

            return CommandResults.Succeeded;
        }

        /// <summary>
        /// In auto mode, turns Red on through the stage; otherwise it succeeds without action.
        /// Unlike PerformChangeSignal, no signal variable is written. An exception fails the
        /// command with 17004.
        /// </summary>
        private ICommandResult PerformAlarmSet(INotificationAlarm alarm)
        {
            ICommandResult result = CommandResults.Succeeded;
            try
            {
                if (IsAutoMode())
                    result = mWaferStage.LightTowerChangeSignal(LightTowerSignal.Red, SignalStatus.On).WaitForCompletion();
            }
            catch (Exception ex)
            {
                Log.WriteExceptionCatch(Name, ex);
                result = CommandResults.Failed(17004.ToString());
            }
            return result;
        }

        /// <summary>
        /// In auto mode, asks the stage to clear its light tower alarm state; otherwise it succeeds
        /// without action. The signal variables are not reset here. An exception fails the command
        /// with 17005.
        /// </summary>
        private ICommandResult PerformClearAllStatus()
        {
            ICommandResult result = CommandResults.Succeeded;
            try
            {
                if (IsAutoMode())
                    result = mWaferStage.LightTowerClearAlarm().WaitForCompletion();
            }
            catch (Exception ex)
            {
                Log.WriteExceptionCatch(Name, ex);
                result = CommandResults.Failed(17005.ToString());
            }
            return result;
        }
        /// <summary>
        /// This and the public command methods below only queue their Perform method under a
        /// command name and return the proxy. The lambda captures the arguments, and callers wait
        /// on the proxy for the result.
        /// </summary>
        public override ICommandProxy ChangeSignal(LightTowerSignal signal, bool state)
        {
            return EnqueueCommand(() => PerformChangeSignal(signal, state), "ChangeSignal");
        }
        public override ICommandProxy ChangeSignal(LightTowerSignal signal, SignalStatus state)
        {
            return EnqueueCommand(() => PerformChangeSignal(signal, state), "ChangeSignal");
        }
        public override ICommandProxy ConnectServer()
        {
            return EnqueueCommand(() => PerformConnectServer(), "ConnectServer");
        }
        public override ICommandProxy DisconnectServer()
        {
            return EnqueueCommand(() => PerformDisconnectServer(), "DisconnectServer");
        }

        public override ICommandProxy SetInitializeState()
        {
            return EnqueueCommand(() => PerformSetInitializeState(), "SetInitializeState");
        }

        public override ICommandProxy ChangeMode()
        {
            return EnqueueCommand(() => PerformChangeMode(), "ChangeMode");
        }
        /// <summary>
        /// Refuses an operating mode change while the module is Busy, failing with a text message
        /// instead of a numeric code. Any other state defers to the base.
        /// </summary>
        protected override ICommandResult PerformSetOperatingMode(CustomOperatingMode state)
        {
            if (mModuleState == CustomModuleState.Busy)
                return CommandResults.Failed("LightTower is busy, can not change operating mode.");

            return base.PerformSetOperatingMode(state);
        }
        public override ICommandProxy AlarmSet(INotificationAlarm alarm)
        {
            return EnqueueCommand(() => PerformAlarmSet(alarm), "AlarmSet");
        }
        public override ICommandProxy ClearAllStatus()
        {
            return EnqueueCommand(() => PerformClearAllStatus(), "ClearAllStatus");
        }

        /// <summary>
        /// Auto mode means the mode variable holds anything but Invalid, so a freshly toggled Valid
        /// counts as auto. The unboxing cast requires the variable to hold a short.
        /// </summary>
        private bool IsAutoMode()
        {
            if ((short)this.mMode.Value == (short)ValableStatus.Invalid)
            {
                return false;
            }
            return true;
        }
    }
}
