// Stand-in for the equipment framework's data service (Cimetrix.CimControlFramework.Data): stores and
// prints each variable, and prints each event.
using System;

namespace Cimetrix.CimControlFramework.Data
{
    public class Variable
    {
        public Variable(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; set; }
    }

    public interface IDataClientService
    {
        void SetVariable(Variable variable, object value);
        void TriggerEvent(string eventName, Variable variable);
    }

    public class DataClientService : IDataClientService
    {
        public void SetVariable(Variable variable, object value)
        {
            variable.Value = value;
            Console.WriteLine("Variable " + variable.Name + " = " + value);
        }

        public void TriggerEvent(string eventName, Variable variable)
        {
            Console.WriteLine("Event " + eventName + (variable == null ? "" : " with " + variable.Name + " = " + variable.Value));
        }
    }
}
