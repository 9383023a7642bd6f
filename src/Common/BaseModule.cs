/*
 * Derived modules run their work through EnqueueCommand, which chains each command onto the task
 * of the one before it. Initialize, SetOperatingMode and every subclass command therefore share
 * one ordered queue per module. Each call returns at once with a proxy whose WaitForCompletion
 * blocks until that command's result is ready. Start only calls the
 * RegisterNotificationServiceServices hook, which is empty unless a subclass overrides it. The
 * state and mode fields are read and written directly, not through the queue.
 */
using System;
using System.Threading.Tasks;
using Cimetrix.CimControlFramework.Common.Commands;
using TALTALOR.Common.Base;
using TALTALOR.Common.Logging;

namespace TALTALOR.Common.Equipment
{
    /// <summary>
    /// The base of every module: each module runs its queued commands one at a time, in order, off
    /// the caller's thread.
    /// </summary>
    public abstract class BaseModule
    {
        private readonly object mQueueLock = new object();
        /// <summary>
        /// This is the tail of the queue. Starting it as an already finished success lets the first
        /// command run immediately.
        /// </summary>
        private Task<ICommandResult> mLastCommand = Task.FromResult(CommandResults.Succeeded);
        public SimModeEnum mSimMode = SimModeEnum.SIMULATION;
        public CustomModuleState mModuleState = CustomModuleState.Standby;
        public CustomOperatingMode mOperatingMode;

        protected BaseModule(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// Registers the module's notification services.
        /// </summary>
        public void Start()
        {
            RegisterNotificationServiceServices();
        }

        public void SetModuleState(CustomModuleState state)
        {
            mModuleState = state;
        }

        protected ICommandProxy EnqueueCommand(Func<ICommandResult> command, string name)
        {
            // The lock makes reading and replacing the tail a single step, so two callers cannot
            // both continue from the same task and run side by side.
            lock (mQueueLock)
            {
                // ContinueWith runs even if the previous command threw. A throwing command faults
                // only its own task, and WaitForCompletion rethrows that exception. A queued
                // command must not wait on a later command of the same module, because that
                // command could never start.
                mLastCommand = mLastCommand.ContinueWith(previous =>
                {
                    ICommandResult result = command();
                    if (result.Failed)
                    {
                        Log.WriteIfEnabled(LogCategory.Major, Name, name + " failed: " + result.ErrorCode);
                    }
                    return result;
                }, TaskScheduler.Default);
                return new QueuedCommand(mLastCommand);
            }
        }

        public ICommandProxy Initialize()
        {
            return EnqueueCommand(() => PerformInitialize(), "Initialize");
        }

        protected virtual ICommandResult PerformInitialize()
        {
            return CommandResults.Succeeded;
        }

        public ICommandProxy SetOperatingMode(CustomOperatingMode mode)
        {
            return EnqueueCommand(() => PerformSetOperatingMode(mode), "SetOperatingMode");
        }

        protected virtual ICommandResult PerformSetOperatingMode(CustomOperatingMode mode)
        {
            mOperatingMode = mode;
            return CommandResults.Succeeded;
        }

        protected virtual void RegisterNotificationServiceServices()
        {
        }

        private class QueuedCommand : ICommandProxy
        {
            private readonly Task<ICommandResult> mTask;

            public QueuedCommand(Task<ICommandResult> task)
            {
                mTask = task;
            }

            public ICommandResult WaitForCompletion()
            {
                return mTask.GetAwaiter().GetResult();
            }
        }
    }
}
