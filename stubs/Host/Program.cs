// Stand-in for the host program: a console start that loads one part and drives it.
using System;
using System.Reflection;

namespace Host
{
    /// <summary>
    /// <c>mono Host.exe VERB [arguments]</c>. Each verb is a class <c>Host.{Verb}Verb</c> with
    /// <c>public static int Run(string[] args)</c>, in a file of its own.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Host.exe VERB [arguments]; verbs: " + string.Join(", ", VerbNames()));
                return 2;
            }
            Type verb = FindVerb(args[0]);
            if (verb == null)
            {
                Console.Error.WriteLine("unknown verb '" + args[0] + "'; verbs: " + string.Join(", ", VerbNames()));
                return 2;
            }
            string[] rest = new string[args.Length - 1];
            Array.Copy(args, 1, rest, 0, rest.Length);
            try
            {
                return (int)verb.GetMethod("Run", BindingFlags.Public | BindingFlags.Static).Invoke(null, new object[] { rest });
            }
            catch (TargetInvocationException ex)
            {
                Console.Error.WriteLine(ex.InnerException);
                return 1;
            }
        }

        private static Type FindVerb(string name)
        {
            foreach (Type t in typeof(Program).Assembly.GetTypes())
                if (t.Name.EndsWith("Verb") && string.Equals(t.Name.Substring(0, t.Name.Length - 4), name, StringComparison.OrdinalIgnoreCase))
                    return t;
            return null;
        }

        private static string[] VerbNames()
        {
            var names = new System.Collections.Generic.List<string>();
            foreach (Type t in typeof(Program).Assembly.GetTypes())
                if (t.Name.EndsWith("Verb") && t.Name.Length > 4)
                    names.Add(t.Name.Substring(0, t.Name.Length - 4).ToLowerInvariant());
            names.Sort();
            return names.ToArray();
        }
    }
}
