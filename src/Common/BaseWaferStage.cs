using Cimetrix.CimControlFramework.Common.Commands;
using Cimetrix.CimControlFramework.Equipment.Interfaces;

namespace TALTALOR.Common.Equipment
{
    public abstract class BaseWaferStage : BaseModule
    {
        /// <summary>
        /// The stage's copy of the light tower's mode (a ValableStatus).
        /// </summary>
        public short mLightTowerMode = (short)ValableStatus.Valid;

        protected BaseWaferStage(string name) : base(name)
        {
        }

        public abstract ICommandProxy LightTowerChangeSignal(LightTowerSignal signal, SignalStatus status);
        public abstract ICommandProxy LightTowerClearAlarm();
    }
}
