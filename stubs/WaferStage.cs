// Stand-in for the wafer stage, a device: keeps each light-tower output's status, sets and prints it,
// turns all off on LightTowerClearAlarm, and lets its outputs be read.
using System;
using Cimetrix.CimControlFramework.Common.Commands;
using Cimetrix.CimControlFramework.Equipment.Interfaces;
using TALTALOR.Common.Equipment;

namespace Stubs
{
    public class WaferStage : BaseWaferStage
    {
        private readonly SignalStatus[] mOutputs = new SignalStatus[Enum.GetValues(typeof(LightTowerSignal)).Length];

        public WaferStage(string name) : base(name)
        {
        }

        public SignalStatus GetOutput(LightTowerSignal signal)
        {
            return mOutputs[(int)signal];
        }

        public override ICommandProxy LightTowerChangeSignal(LightTowerSignal signal, SignalStatus status)
        {
            return EnqueueCommand(() =>
            {
                mOutputs[(int)signal] = status;
                Console.WriteLine(Name + " output " + signal + " = " + status);
                return CommandResults.Succeeded;
            }, "LightTowerChangeSignal");
        }

        public override ICommandProxy LightTowerClearAlarm()
        {
            return EnqueueCommand(() =>
            {
                Array.Clear(mOutputs, 0, mOutputs.Length);
                Console.WriteLine(Name + " outputs all Off");
                return CommandResults.Succeeded;
            }, "LightTowerClearAlarm");
        }
    }
}
