// Does the CAO engine's part for the provider: finds it by ProgId where the installer registered it,
// connects with an option string, adds one extension per machine name, prints the messages as they
// come and, for each line read from standard input, every variable of the controller and extensions.
// Usage: CaoHost.exe "Conn=eth:127.0.0.1:30040" M1 M2
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using ORiN2.ManagedCaoProvBase;

namespace CaoHost
{
    /// <summary>
    /// Each machine name after the option string becomes one extension, and every variable of the
    /// controller and of each extension is read again for each line that comes in.
    /// </summary>
    public static class Program
    {
        private const string PROG_ID = "CaoProv.BRILANIX.Velvenor";

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: CaoHost.exe <option string> <machine name>...");
                return 2;
            }
            // Registry.GetValue gives null when the ProgId key does not exist, and codeBase then
            // stays null, so an unregistered provider ends with exit code 1 instead of an
            // exception.
            string clsid = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Classes\" + PROG_ID + @"\CLSID", "", null) as string;
            string key = @"HKEY_CURRENT_USER\Software\Classes\CLSID\" + clsid;
            string codeBase = clsid == null ? null : Registry.GetValue(key, "CodeBase", null) as string;
            if (codeBase == null)
            {
                Console.Error.WriteLine("{0} is not registered: run installutil on the provider first.", PROG_ID);
                return 1;
            }
            // Class holds the type's full name, which CreateInstance looks up in the assembly
            // loaded from CodeBase; the cast requires that type to derive from the controller
            // base.
            string className = (string)Registry.GetValue(key, "Class", null);
            CaoManagedProvControllerBase controller = (CaoManagedProvControllerBase)Assembly.LoadFrom(codeBase).CreateInstance(className);

            // The handler writes to the console whenever the controller raises a message, so
            // message lines can appear between the variable lines printed below.
            controller.OnMessage += message => Console.WriteLine("message {0} {1} {2}: {3}",
                message.Number, message.Description, message.Source, Format(message.Value));
            controller.Connect("", args[0]);

            List<KeyValuePair<string, CaoManagedProvVariableBase>> variables = new List<KeyValuePair<string, CaoManagedProvVariableBase>>();
            // get_VariableNames is typed object; the cast requires a string array and throws on
            // anything else.
            foreach (string name in (string[])controller.get_VariableNames(""))
            {
                variables.Add(new KeyValuePair<string, CaoManagedProvVariableBase>(name, controller.AddVariable(name, "")));
            }
            foreach (string machine in args.Skip(1))
            {
                CaoManagedProvExtensionBase extension = controller.AddExtension(machine, "MachineName=" + machine);
                foreach (string name in (string[])extension.get_VariableNames(""))
                {
                    // The key is prefixed with the machine name, so the same variable of different
                    // machines stays apart, for example "M1 @CYCLETIME" and "M2 @CYCLETIME".
                    variables.Add(new KeyValuePair<string, CaoManagedProvVariableBase>(machine + " " + name, extension.AddVariable(name, "")));
                }
            }

            // Any line read, even an empty one, prints a full snapshot; only end of input ends the
            // loop and leads to Disconnect.
            while (Console.ReadLine() != null)
            {
                foreach (KeyValuePair<string, CaoManagedProvVariableBase> variable in variables)
                {
                    Console.WriteLine("{0} = {1}", variable.Key, Format(variable.Value.Value));
                }
            }

            controller.Disconnect();
            // The variable is added after Disconnect, so this shows the state the controller
            // reports once disconnected.
            Console.WriteLine("@ISCONNECTED = {0}", Format(controller.AddVariable("@ISCONNECTED", "").Value));
            return 0;
        }

        /// <summary>
        /// Strings are excluded because they are IEnumerable too; other sequences nest, so new
        /// object[] { 1, new[] { "a" } } prints as "[1, [a]]".
        /// </summary>
        private static string Format(object value)
        {
            if (value == null)
            {
                return "null";
            }
            if (value is IEnumerable && !(value is string))
            {
                return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Format)) + "]";
            }
            return value.ToString();
        }
    }
}
