/*
 * Defines the run-mode and machine-series enums and one shared component configuration. ObjCreator
 * builds an object by reflection from a type's full name.
 */
using System;

namespace TALTALOR.Common.Base
{
    public enum SimModeEnum
    {
        REAL,
        SIMULATION
    }

    public enum MachineSeries
    {
        Standard,
        NTI
    }

    public class ComponentsInfo
    {
        public MachineSeries MachineSeries { get; set; }
    }

    public static class Global
    {
        /// <summary>
        /// This object is built once, when Global is first used. Its MachineSeries starts as
        /// Standard, the enum's zero value.
        /// </summary>
        public static ComponentsInfo ComponentsConfig { get; } = new ComponentsInfo();
    }

    public static class ObjCreator
    {
        /// <summary>
        /// Creates an instance of the class of that full name from the loaded assemblies.
        /// </summary>
        public static object CreateObject(string className)
        {
            // Only assemblies already loaded are searched, in the order the domain lists them, and
            // the first one that defines the name wins. The name must include the namespace, and
            // Activator.CreateInstance needs a public parameterless constructor.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(className);
                if (type != null)
                {
                    return Activator.CreateInstance(type);
                }
            }
            throw new TypeLoadException("Class " + className + " not found.");
        }
    }
}
