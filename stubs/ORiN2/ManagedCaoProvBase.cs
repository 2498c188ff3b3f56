// Stand-in for the ORiN2 SDK's managed CAO provider base (ORiN2.ManagedCaoProvBase) and for the
// part of the CAO engine that drives a provider, which are not served by any registry. It holds the
// members the provider derives from, overrides or calls, and the entry points a CAO host uses:
// Connect, Disconnect, AddExtension, AddVariable and the OnMessage event.
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;

namespace ORiN2.ManagedCaoProvBase
{
    public abstract class CaoManagedProvBase
    {
        public string Name { get; private set; }
        public CaoManagedProvBase Parent { get; private set; }

        internal T Initialize<T>(T child, string name, string option) where T : CaoManagedProvBase
        {
            // Name and Parent are set before FinalInitialize runs, so the child can use them there.
            child.Name = name;
            child.Parent = this;
            child.FinalInitialize(name, option, this);
            return child;
        }

        protected virtual void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
        }

        protected abstract void DisposeManagedObjects();
        protected abstract void DisposeUnmanagedObjects();
    }

    public delegate void CaoMessageEventHandler(CaoManagedProvMessageBase message);

    public abstract class CaoManagedProvControllerBase : CaoManagedProvBase
    {
        private const string CLASSES = @"Software\Classes\";

        public event CaoMessageEventHandler OnMessage;

        public void Connect(string name, string option)
        {
            FinalConnect(name, option);
        }

        public void Disconnect()
        {
            FinalDisconnect();
        }

        public CaoManagedProvExtensionBase AddExtension(string name, string option)
        {
            return Initialize(CreateExtension(name, option), name, option);
        }

        public CaoManagedProvVariableBase AddVariable(string name, string option)
        {
            return Initialize(CreateVariable(name, option), name, option);
        }

        /// <summary>Mode 0x10000 hands the message over before returning; mode 0 on the thread pool.</summary>
        protected void FireOnMessage(CaoManagedProvMessageBase message, int mode)
        {
            CaoMessageEventHandler handler = OnMessage;
            if (handler == null)
            {
                return;
            }
            if ((mode & 0x10000) != 0)
            {
                handler(message);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(state => handler(message));
            }
        }

        /// <summary>Registers the type under its ProgId and CLSID, where a CAO host looks it up.</summary>
        public static void RegasmRegisterLocalServer(Type type, string progId, string description)
        {
            string clsid = type.GUID.ToString("B");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(CLASSES + progId))
            {
                key.SetValue("", description);
                using (RegistryKey sub = key.CreateSubKey("CLSID"))
                {
                    sub.SetValue("", clsid);
                }
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(CLASSES + @"CLSID\" + clsid))
            {
                key.SetValue("Class", type.FullName);
                key.SetValue("CodeBase", type.Assembly.Location);
            }
        }

        public static void RegasmUnregisterLocalServer(Type type)
        {
            Registry.CurrentUser.DeleteSubKeyTree(CLASSES + Marshal.GenerateProgIdForType(type), false);
            Registry.CurrentUser.DeleteSubKeyTree(CLASSES + @"CLSID\" + type.GUID.ToString("B"), false);
        }

        protected abstract void FinalConnect(string bstrName, string bstrOption);
        protected abstract void FinalDisconnect();
        public abstract int Attribute { get; }
        protected abstract object FinalExecute(string command, object data);
        public abstract string Help { get; }
        public abstract object get_CommandNames(string bstrOption);
        public abstract object get_ExtensionNames(string bstrOption);
        public abstract object get_FileNames(string bstrOption);
        public abstract object get_RobotNames(string bstrOption);
        public abstract object get_TaskNames(string bstrOption);
        public abstract object get_VariableNames(string bstrOption);
        protected abstract CaoManagedProvCommandBase CreateCommand(string name, string option);
        protected abstract CaoManagedProvExtensionBase CreateExtension(string name, string option);
        protected abstract CaoManagedProvFileBase CreateFile(string name, string option);
        protected abstract CaoManagedProvRobotBase CreateRobot(string name, string option);
        protected abstract CaoManagedProvTaskBase CreateTask(string name, string option);
        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvExtensionBase : CaoManagedProvBase
    {
        public CaoManagedProvVariableBase AddVariable(string name, string option)
        {
            return Initialize(CreateVariable(name, option), name, option);
        }

        public abstract int Attribute { get; }
        protected abstract object FinalExecute(string bstrCommand, object vntParam);
        public abstract string Help { get; }
        public abstract object ID { get; set; }
        public abstract object get_VariableNames(string bstrOption);
        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvRobotBase : CaoManagedProvBase
    {
        public abstract object get_VariableNames(string bstrOption);
        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvTaskBase : CaoManagedProvBase
    {
        public abstract object get_VariableNames(string bstrOption);
        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvFileBase : CaoManagedProvBase
    {
        public abstract object get_VariableNames(string bstrOption);
        protected abstract CaoManagedProvFileBase CreateFile(string name, string option);
        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvCommandBase : CaoManagedProvBase
    {
    }

    public abstract class CaoManagedProvVariableBase : CaoManagedProvBase
    {
        public abstract int Attribute { get; }
        public abstract string Help { get; }
        public abstract int Microsecond { get; }
        public abstract object Value { get; set; }

        public virtual object GetValue(string option)
        {
            return Value;
        }

        public virtual void SetValue(object value, string option)
        {
            Value = value;
        }
    }

    public abstract class CaoManagedProvMessageBase : CaoManagedProvBase
    {
        public abstract void Clear();
        public abstract object DateTime { get; }
        public abstract string Description { get; }
        public abstract string Destination { get; }
        public abstract int Number { get; }
        public abstract string Source { get; }
        public abstract object Value { get; }
    }

    public enum LogLevel
    {
        LOG_ERROR
    }

    /// <summary>Writes the provider's log lines to standard error.</summary>
    public class Logger
    {
        private readonly string name;

        private Logger(string name)
        {
            this.name = name;
        }

        public static Logger GetLogger(string name)
        {
            return new Logger(name);
        }

        public void LogEvent(LogLevel level, int hr, string text)
        {
            Console.Error.WriteLine("{0} {1} 0x{2:X8} {3}", name, level, hr, text);
        }
    }

    public static class ManagedCaoProvUtility
    {
        /// <summary>A decimal goes to COM as currency; other values pass as they are.</summary>
        public static object ConvertDecimalToCy(object value)
        {
            return value is decimal ? new CurrencyWrapper((decimal)value) : value;
        }
    }
}

namespace CAOPROVLib
{
    /// <summary>The controller's COM event interface; here the host subscribes to OnMessage instead.</summary>
    public interface _ICaoProvControllerEvents
    {
    }
}
