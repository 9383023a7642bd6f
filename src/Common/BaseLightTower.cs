/*
 * An abstract light-tower module that creates the variables a tower publishes: a connection flag,
 * a mode, one value per signal, and the name of an operate-completed event. It declares the queued
 * commands a concrete tower implements.
 */
using System;
using System.Collections.Generic;
using Cimetrix.CimControlFramework.Alarms;
using Cimetrix.CimControlFramework.Common.Commands;
using Cimetrix.CimControlFramework.Data;
using Cimetrix.CimControlFramework.Equipment.Interfaces;

namespace TALTALOR.Common.Equipment
{
    public abstract class BaseLightTower : BaseModule
    {
        public Variable mIsConnected;
        public Variable mMode;
        /// <summary>
        /// The constructor fills this with one entry per LightTowerSignal value, so indexing it
        /// with any defined signal finds a variable named like "LightTower.Red".
        /// </summary>
        public Dictionary<LightTowerSignal, Variable> mSignalMapping = new Dictionary<LightTowerSignal, Variable>();
        public string mOperateCompleted;
        public LightTowerStatus mStaus;

        protected BaseLightTower(string name) : base(name)
        {
            mIsConnected = new Variable(name + ".IsConnected", false);
            // Values are stored boxed as short: the mode as 1 for Valid and each signal as 0.
            // Readers unbox them as short, so storing another numeric type would fail the cast.
            mMode = new Variable(name + ".Mode", (short)ValableStatus.Valid);
            foreach (LightTowerSignal signal in Enum.GetValues(typeof(LightTowerSignal)))
            {
                mSignalMapping.Add(signal, new Variable(name + "." + signal, (short)0));
            }
            mOperateCompleted = name + ".OperateCompleted";
        }

        public abstract ICommandProxy ChangeSignal(LightTowerSignal signal, bool state);
        public abstract ICommandProxy ChangeSignal(LightTowerSignal signal, SignalStatus state);
        public abstract ICommandProxy ConnectServer();
        public abstract ICommandProxy DisconnectServer();
        public abstract ICommandProxy SetInitializeState();
        public abstract ICommandProxy ChangeMode();
        public abstract ICommandProxy AlarmSet(INotificationAlarm alarm);
        public abstract ICommandProxy ClearAllStatus();
    }
}
