/*
 * Drives a LightTowerProxy wired to a FaultyStage with the same text requests Program.PostRequest
 * builds. Each test then checks the response, the stage's outputs and the values the tower
 * publishes. xunit makes a new instance for each test, so every stage output starts Off, every
 * published signal starts at 0 and the mode starts Valid. The notification service and
 * ExceptionInfo's list are shared across tests, so responses pile up and Post compares counts
 * rather than absolute sizes.
 */
using System;
using System.Linq;
using Cimetrix.CimControlFramework.Alarms;
using Cimetrix.CimControlFramework.Common.Commands;
using Cimetrix.CimControlFramework.Equipment.Interfaces;
using Cimetrix.CimControlFramework.Notifications;
using Cimetrix.Library;
using TALTALOR.Common.Base;
using TALTALOR.Common.Equipment;
using TALTALOR.Common.ErrorHandling;
using Xunit;

namespace TALTALOR.PeripheralProxy.Tests
{
    // The notification stand-in and ExceptionInfo are shared statics: these tests stay in one class,
    // which xunit runs one test at a time.
    public class LightTowerTests
    {
        private readonly FaultyStage mStage = new FaultyStage();
        private readonly LightTowerProxy mTower;

        public LightTowerTests()
        {
            mTower = new LightTowerProxy("LightTower", null, null, mStage);
            // Start registers the tower's services under its name in every test. The stub service
            // stores handlers by key with assignment, so this registration replaces the previous
            // test's and posted requests reach this tower.
            mTower.Start();
        }

        /// <summary>
        /// Posts a line as the start does and returns the one response it got.
        /// </summary>
        private Response Post(string line)
        {
            var service = ServiceLocator<INotificationClientService, NotificationClientService>.Service;
            int count = service.Responses.Count;
            Program.PostRequest(mTower.Name, line);
            // Exactly one new response must exist when PostRequest returns. The stub calls the
            // handler on this thread, so a reply posted later from a queued command, or no reply,
            // fails here.
            Assert.Equal(count + 1, service.Responses.Count);
            return service.Responses.Last();
        }

        private static void AssertFailed(string errorCode, Response response)
        {
            Assert.Equal(ResponseCode.Fail, response.Code);
            Assert.Equal(errorCode, response.ErrorCode);
        }

        private short Published(LightTowerSignal signal)
        {
            // The value is unboxed as short, so the tower must publish signal values as short.
            return (short)mTower.mSignalMapping[signal].Value;
        }

        private bool Connected()
        {
            return (bool)mTower.mIsConnected.Value;
        }

        [Fact]
        public void InitializeConnectsAndStandsBy()
        {
            // The state is set to Busy first, so seeing Standby afterwards shows that Initialize
            // set it.
            mTower.SetModuleState(CustomModuleState.Busy);
            Assert.Equal(ResponseCode.Success, Post("Initialize").Code);
            Assert.Equal(CustomModuleState.Standby, mTower.mModuleState);
            Assert.True(Connected());
        }

        [Fact]
        public void ConnectServerSetsTheFlagAndReportsAFailureAs17002()
        {
            Assert.Equal(ResponseCode.Success, Post("ConnectServer").Code);
            Assert.True(Connected());
            // With the connection variable removed, the next ConnectServer is expected to fail and
            // report "17002".
            mTower.mIsConnected = null;
            AssertFailed("17002", Post("ConnectServer"));
        }

        [Fact]
        public void DisconnectServerClearsTheFlag()
        {
            // The flag is set by hand because a fresh tower already starts disconnected, and
            // clearing an unset flag would prove nothing.
            mTower.mIsConnected.Value = true;
            Assert.Equal(ResponseCode.Success, Post("DisconnectServer").Code);
            Assert.False(Connected());
        }

        [Fact]
        public void ChangeModeTogglesManualAndBackOnTowerAndStage()
        {
            // From a fresh Valid mode, one ChangeMode should give Invalid (0) on both the tower
            // and the stage's copy. A second ChangeMode should give Valid (1) again.
            Assert.Equal(ResponseCode.Success, Post("ChangeMode").Code);
            Assert.Equal((short)ValableStatus.Invalid, (short)mTower.mMode.Value);
            Assert.Equal((short)ValableStatus.Invalid, mStage.mLightTowerMode);
            Post("ChangeMode");
            Assert.Equal((short)ValableStatus.Valid, (short)mTower.mMode.Value);
            Assert.Equal((short)ValableStatus.Valid, mStage.mLightTowerMode);
        }

        [Fact]
        public void ChangeLightTowerSignalClearsOnceThenSetsEachNamedSignal()
        {
            // Green is lit on the stage directly, not through the tower. Its being Off after the
            // request shows the request clears every output before setting the named ones: Red=2
            // becomes Blink and Buzzer1=1 becomes On.
            mStage.LightTowerChangeSignal(LightTowerSignal.Green, SignalStatus.On).WaitForCompletion();
            Assert.Equal(ResponseCode.Success, Post("ChangeLightTowerSignal Red=2 Buzzer1=1").Code);
            Assert.Equal(SignalStatus.Off, mStage.GetOutput(LightTowerSignal.Green));
            Assert.Equal(SignalStatus.Blink, mStage.GetOutput(LightTowerSignal.Red));
            Assert.Equal(SignalStatus.On, mStage.GetOutput(LightTowerSignal.Buzzer1));
            Assert.Equal(1, Published(LightTowerSignal.Buzzer1));
        }

        [Theory]
        [InlineData("0", SignalStatus.Off)]
        [InlineData("1", SignalStatus.On)]
        [InlineData("2", SignalStatus.Blink)]
        [InlineData("7", SignalStatus.Off)]
        public void ChangeLightTowerSignalMapsWireValues(string wireValue, SignalStatus expected)
        {
            // Red is preset to 9, so the published check proves each case writes a value. The
            // values "0", "1" and "2" map to Off, On and Blink, and "7", outside that range, is
            // expected as Off.
            mTower.mSignalMapping[LightTowerSignal.Red].Value = (short)9;
            Post("ChangeLightTowerSignal Red=" + wireValue);
            Assert.Equal(expected, mStage.GetOutput(LightTowerSignal.Red));
            Assert.Equal((short)expected, Published(LightTowerSignal.Red));
        }

        [Fact]
        public void ChangeLightTowerSignalFailsOnAFailedClearOrStage()
        {
            // A throwing clear is expected to report "17005". With the clear working but Red's
            // switch failing, the response carries the stage's own code "9", and Red's published
            // value is expected to stay 0.
            mStage.mFailClear = true;
            AssertFailed("17005", Post("ChangeLightTowerSignal Red=1"));
            mStage.mFailClear = false;
            mStage.mFailSignal = LightTowerSignal.Red;
            AssertFailed("9", Post("ChangeLightTowerSignal Red=1"));
            Assert.Equal(0, Published(LightTowerSignal.Red));
        }

        [Fact]
        public void ToggleMuteSwitchesNamedSignalsOffAndAnswers()
        {
            // Buzzer1 is turned on first so its going Off is visible. Later, a failing Buzzer2 is
            // expected to fail the whole response with "9".
            Post("ChangeLightTowerSignal Buzzer1=1");
            Assert.Equal(ResponseCode.Success, Post("ToggleMute Buzzer1=0").Code);
            Assert.Equal(SignalStatus.Off, mStage.GetOutput(LightTowerSignal.Buzzer1));
            Assert.Equal(0, Published(LightTowerSignal.Buzzer1));
            mStage.mFailSignal = LightTowerSignal.Buzzer2;
            AssertFailed("9", Post("ToggleMute Buzzer1=0 Buzzer2=0"));
        }

        [Fact]
        public void SetAlarmBlinksRedWithBuzzerAndStopsAtAFailedStep()
        {
            // SetAlarm should blink Red and turn Buzzer1 On. When Red then fails, Buzzer1 ends Off
            // even though the first call left it On: the second call turned it off, failed at Red,
            // and never lit it again.
            Assert.Equal(ResponseCode.Success, Post("SetAlarm").Code);
            Assert.Equal(SignalStatus.Blink, mStage.GetOutput(LightTowerSignal.Red));
            Assert.Equal(SignalStatus.On, mStage.GetOutput(LightTowerSignal.Buzzer1));
            mStage.mFailSignal = LightTowerSignal.Red;
            AssertFailed("9", Post("SetAlarm"));
            Assert.Equal(SignalStatus.Off, mStage.GetOutput(LightTowerSignal.Buzzer1));
        }

        [Fact]
        public void ClearAlarmClearsAlarmsAndLightsGreenUnlessTheClearFails()
        {
            // A throwing clear should answer "17005" and leave Green unlit. An alarm is then added
            // straight to the shared list so ClearAlarm has one to remove. A successful ClearAlarm
            // should empty the list, turn off Red and Buzzer1, and light Green.
            mStage.mFailClear = true;
            AssertFailed("17005", Post("ClearAlarm"));
            Assert.Equal(SignalStatus.Off, mStage.GetOutput(LightTowerSignal.Green));
            mStage.mFailClear = false;
            Post("SetAlarm");
            ExceptionInfo.mSetAlarms.Add(new Alarm());
            Assert.Equal(ResponseCode.Success, Post("ClearAlarm").Code);
            Assert.Empty(ExceptionInfo.mSetAlarms);
            Assert.Equal(SignalStatus.Off, mStage.GetOutput(LightTowerSignal.Red));
            Assert.Equal(SignalStatus.Off, mStage.GetOutput(LightTowerSignal.Buzzer1));
            Assert.Equal(SignalStatus.On, mStage.GetOutput(LightTowerSignal.Green));
        }

        [Fact]
        public void ChangeSignalDrivesAndPublishesInBothFormsOnlyWhenTheStageSucceeds()
        {
            // The bool overload maps true to On and publishes 1. The SignalStatus overload
            // publishes the status's number, 2 for Blink. Once Blue's switch fails, both overloads
            // return the stage's "9" and the published value stays 2.
            Assert.True(mTower.ChangeSignal(LightTowerSignal.Blue, true).WaitForCompletion().Succeeded);
            Assert.Equal(SignalStatus.On, mStage.GetOutput(LightTowerSignal.Blue));
            Assert.Equal(1, Published(LightTowerSignal.Blue));
            Assert.True(mTower.ChangeSignal(LightTowerSignal.Blue, SignalStatus.Blink).WaitForCompletion().Succeeded);
            Assert.Equal(SignalStatus.Blink, mStage.GetOutput(LightTowerSignal.Blue));
            Assert.Equal(2, Published(LightTowerSignal.Blue));
            mStage.mFailSignal = LightTowerSignal.Blue;
            Assert.Equal("9", mTower.ChangeSignal(LightTowerSignal.Blue, false).WaitForCompletion().ErrorCode);
            Assert.Equal("9", mTower.ChangeSignal(LightTowerSignal.Blue, SignalStatus.Off).WaitForCompletion().ErrorCode);
            Assert.Equal(2, Published(LightTowerSignal.Blue));
        }

        [Fact]
        public void SetInitializeStateLightsOnlyYellow()
        {
            // Red is lit directly first, so the check shows that SetInitializeState also turns off
            // outputs it did not set itself.
            mStage.LightTowerChangeSignal(LightTowerSignal.Red, SignalStatus.On).WaitForCompletion();
            Assert.True(mTower.SetInitializeState().WaitForCompletion().Succeeded);
            foreach (LightTowerSignal signal in Enum.GetValues(typeof(LightTowerSignal)))
            {
                SignalStatus expected = signal == LightTowerSignal.Yellow ? SignalStatus.On : SignalStatus.Off;
                Assert.Equal(expected, mStage.GetOutput(signal));
                Assert.Equal((short)expected, Published(signal));
            }
        }

        [Fact]
        public void AlarmSetLightsRed()
        {
            // Red is expected On here, whereas a posted SetAlarm gives Blink.
            Assert.True(mTower.AlarmSet(new Alarm()).WaitForCompletion().Succeeded);
            Assert.Equal(SignalStatus.On, mStage.GetOutput(LightTowerSignal.Red));
        }

        [Fact]
        public void ClearAllStatusTurnsTheOutputsOff()
        {
            mStage.LightTowerChangeSignal(LightTowerSignal.Red, SignalStatus.On).WaitForCompletion();
            Assert.True(mTower.ClearAllStatus().WaitForCompletion().Succeeded);
            Assert.Equal(SignalStatus.Off, mStage.GetOutput(LightTowerSignal.Red));
        }

        [Fact]
        public void NtiMachineIsNeverDriven()
        {
            // A new ComponentsInfo is assigned to the tower's own field, so the shared
            // Global.ComponentsConfig object is left unchanged. On an NTI machine, a posted
            // request and ChangeSignal should both report success while no output changes and
            // nothing is published.
            mTower.mComponentsInfo = new ComponentsInfo { MachineSeries = MachineSeries.NTI };
            Assert.Equal(ResponseCode.Success, Post("ChangeLightTowerSignal Red=1").Code);
            Assert.True(mTower.ChangeSignal(LightTowerSignal.Green, true).WaitForCompletion().Succeeded);
            Assert.Equal(SignalStatus.Off, mStage.GetOutput(LightTowerSignal.Red));
            Assert.Equal(SignalStatus.Off, mStage.GetOutput(LightTowerSignal.Green));
            Assert.Equal(0, Published(LightTowerSignal.Red));
        }

        [Fact]
        public void ManualModeSkipsNonScreenCallsYetSucceeds()
        {
            // One ChangeMode puts the tower in its Invalid mode. ChangeSignal, AlarmSet and
            // ClearAllStatus should then succeed without changing the stage, which keeps Green On.
            // A posted ChangeLightTowerSignal should still drive Blue.
            Post("ChangeMode");
            mStage.LightTowerChangeSignal(LightTowerSignal.Green, SignalStatus.On).WaitForCompletion();
            Assert.True(mTower.ChangeSignal(LightTowerSignal.Blue, true).WaitForCompletion().Succeeded);
            Assert.True(mTower.AlarmSet(new Alarm()).WaitForCompletion().Succeeded);
            Assert.True(mTower.ClearAllStatus().WaitForCompletion().Succeeded);
            Assert.Equal(SignalStatus.Off, mStage.GetOutput(LightTowerSignal.Blue));
            Assert.Equal(SignalStatus.Off, mStage.GetOutput(LightTowerSignal.Red));
            Assert.Equal(SignalStatus.On, mStage.GetOutput(LightTowerSignal.Green));
            Assert.Equal(ResponseCode.Success, Post("ChangeLightTowerSignal Blue=1").Code);
            Assert.Equal(SignalStatus.On, mStage.GetOutput(LightTowerSignal.Blue));
        }

        [Fact]
        public void SetOperatingModeIsRefusedWhileBusy()
        {
            // SetModuleState is not queued, so Busy is already in place when the queued mode
            // change runs. The change should fail then, and succeed and store Automatic once the
            // module is back in Standby.
            mTower.SetModuleState(CustomModuleState.Busy);
            Assert.True(mTower.SetOperatingMode(CustomOperatingMode.Automatic).WaitForCompletion().Failed);
            mTower.SetModuleState(CustomModuleState.Standby);
            Assert.True(mTower.SetOperatingMode(CustomOperatingMode.Automatic).WaitForCompletion().Succeeded);
            Assert.Equal(CustomOperatingMode.Automatic, mTower.mOperatingMode);
        }

        private class Alarm : INotificationAlarm
        {
        }

        /// <summary>
        /// The stage stand-in with faults on request: a signal whose switch fails with "9", and a
        /// clear that throws.
        /// </summary>
        private class FaultyStage : Stubs.WaferStage
        {
            /// <summary>
            /// Null makes no signal fail, because comparing an enum with a null nullable gives
            /// false.
            /// </summary>
            public LightTowerSignal? mFailSignal;
            public bool mFailClear;

            public FaultyStage() : base("WaferStage")
            {
            }

            public override ICommandProxy LightTowerChangeSignal(LightTowerSignal signal, SignalStatus status)
            {
                if (signal == mFailSignal)
                {
                    // The failure still goes through the queue, so "9" reaches the caller through
                    // WaitForCompletion like a real result, and no output changes.
                    return EnqueueCommand(() => CommandResults.Failed("9"), "LightTowerChangeSignal");
                }
                return base.LightTowerChangeSignal(signal, status);
            }

            public override ICommandProxy LightTowerClearAlarm()
            {
                if (mFailClear)
                {
                    // The exception is thrown on the caller's thread before anything is queued, so
                    // the caller sees it directly rather than through WaitForCompletion.
                    throw new InvalidOperationException("Stage clear fault.");
                }
                return base.LightTowerClearAlarm();
            }
        }
    }
}
