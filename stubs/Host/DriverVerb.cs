// Stand-in for the host program driving an instrument driver: `driver ASSEMBLY [-d DRIVERID] [-c CONFIG.xml] [COMMANDFILE]`.
using System;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Kit;
using Mivotor.Chromeleon.Symbols;

namespace Host
{
    /// <summary>
    /// Loads the driver part by path, finds its [DriverID] class (the one named by -d where the part has several), sets its configuration (from CONFIG.xml, else the
    /// driver's own default), calls InitPorts (where it has one), Init and Connect as the host does, then reads commands
    /// from COMMANDFILE or standard input: tree | get Device.Property | set Device.Property value |
    /// do Device.Command [name=value ...] | send text | wait seconds | preflight flags steps |
    /// sequence POSITION[@VOLUME] ... | run SAMPLE | sequence end | broadcast NAME | quit.
    /// Audit lines and what the host gets from the driver are printed as they come.
    /// </summary>
    public static class DriverVerb
    {
        public static int Run(string[] args)
        {
            string assemblyPath = null, configPath = null, commandPath = null, driverId = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-c" && i + 1 < args.Length)
                    configPath = args[++i];
                else if (args[i] == "-d" && i + 1 < args.Length)
                    driverId = args[++i];
                else if (assemblyPath == null)
                    assemblyPath = args[i];
                else
                    commandPath = args[i];
            }
            if (assemblyPath == null)
            {
                Console.Error.WriteLine("usage: Host.exe driver ASSEMBLY [-d DRIVERID] [-c CONFIG.xml] [COMMANDFILE]");
                return 2;
            }

            Type driverType = FindDriver(Assembly.LoadFrom(Path.GetFullPath(assemblyPath)), driverId);
            if (driverType == null)
            {
                Console.Error.WriteLine("no [DriverID] driver in " + assemblyPath);
                return 2;
            }
            Ddk ddk = new Ddk(Console.Out);
            IDriver driver = (IDriver)Activator.CreateInstance(driverType);
            ddk.Write("driver " + ((DriverIDAttribute)driverType.GetCustomAttributes(typeof(DriverIDAttribute), false)[0]).ID + " (" + driverType.FullName + ")");
            if (configPath != null)
                driver.Configuration = File.ReadAllText(configPath);
            MethodInfo initPorts = driverType.GetMethod("InitPorts", new[] { typeof(IDDK) });
            if (initPorts != null)
                initPorts.Invoke(driver, new object[] { ddk });
            driver.Init(ddk);
            try
            {
                try
                {
                    driver.Connect();
                    ddk.Write("connected");
                }
                catch (Exception ex)
                {
                    ddk.Write("connect failed: " + ex.Message);
                }
                using (TextReader input = commandPath == null ? Console.In : new StreamReader(commandPath))
                {
                    string line;
                    while ((line = input.ReadLine()) != null)
                    {
                        line = line.Trim();
                        if (line.Length == 0 || line.StartsWith("#"))
                            continue;
                        ddk.Write("> " + line);
                        if (line == "quit")
                            break;
                        try
                        {
                            Execute(driver, ddk, line);
                        }
                        catch (Exception ex)
                        {
                            if (ex is TargetInvocationException && ex.InnerException != null)
                                ex = ex.InnerException;
                            ddk.Write("error: " + ex.Message);
                        }
                    }
                }
            }
            finally
            {
                driver.Disconnect();
                driver.Exit();
            }
            return 0;
        }

        private static Type FindDriver(Assembly assembly, string driverId)
        {
            foreach (Type t in assembly.GetTypes())
                if (typeof(IDriver).IsAssignableFrom(t) && t.IsDefined(typeof(DriverIDAttribute), false)
                    && (driverId == null || ((DriverIDAttribute)t.GetCustomAttributes(typeof(DriverIDAttribute), false)[0]).ID == driverId))
                    return t;
            return null;
        }

        private static void Execute(IDriver driver, Ddk ddk, string line)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            string rest = line.Substring(words[0].Length).Trim();
            switch (words[0])
            {
                case "tree":
                    ddk.Write(ddk.Tree().TrimEnd());
                    break;
                case "get":
                    ddk.Write(rest + " = " + ddk.GetValue(rest));
                    break;
                case "set":
                    if (words.Length < 3)
                        throw new ArgumentException("set Device.Property value");
                    ddk.SetValue(words[1], rest.Substring(words[1].Length).Trim());
                    break;
                case "do":
                    string[] parameters = new string[words.Length - 2];
                    Array.Copy(words, 2, parameters, 0, parameters.Length);
                    ddk.RunCommand(words[1], parameters);
                    break;
                case "send":
                    IDriverSendReceive sendReceive = driver as IDriverSendReceive;
                    if (sendReceive == null)
                        throw new InvalidOperationException("the driver takes no send");
                    string reply;
                    sendReceive.OnSendReceive(ddk, rest, out reply);
                    ddk.Write("reply: " + reply);
                    break;
                case "sequence":
                    if (words.Length == 2 && words[1] == "end")
                        ddk.EndSequence();
                    else
                        ddk.StartSequence(words.Skip(1).ToList());
                    break;
                case "run":
                    ddk.RunSample(int.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "broadcast":
                    ddk.Broadcast((Broadcast)Enum.Parse(typeof(Broadcast), words[1]));
                    break;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture)));
                    break;
                case "preflight":
                    if (words.Length < 2)
                        throw new ArgumentException("preflight flags steps");
                    ddk.Preflight(words[1], rest.Substring(words[1].Length));
                    ddk.Write("preflight done");
                    break;
                default:
                    throw new ArgumentException("unknown command " + words[0]);
            }
        }
    }
}
