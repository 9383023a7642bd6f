// Stand-in for the equipment framework's command types (Cimetrix.CimControlFramework.Common.Commands).
namespace Cimetrix.CimControlFramework.Common.Commands
{
    public interface ICommandProxy
    {
        ICommandResult WaitForCompletion();
    }

    public interface ICommandResult
    {
        bool Succeeded { get; }
        bool Failed { get; }
        string ErrorCode { get; }
    }

    public static class CommandResults
    {
        public static ICommandResult Succeeded { get; } = new CommandResult(null);

        public static ICommandResult Failed(string errorCode)
        {
            return new CommandResult(errorCode);
        }

        private class CommandResult : ICommandResult
        {
            public CommandResult(string errorCode)
            {
                ErrorCode = errorCode;
            }

            public bool Succeeded { get { return ErrorCode == null; } }
            public bool Failed { get { return ErrorCode != null; } }
            public string ErrorCode { get; }
        }
    }
}
