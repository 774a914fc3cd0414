// Stand-in for the CAD host program: it does the host's part for the plug-in and no more.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace AceHost
{
    /// <summary>
    /// AceHost.exe SAMPLE_FOLDER PLUGIN.dll COMMAND [--current-only]: lays out the sample
    /// installation in SAMPLE_FOLDER if it is not there, takes its current product as the host's
    /// settings, loads the plug-in and runs the command on an STA thread. With --current-only the
    /// earlier product is not registered.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: AceHost.exe SAMPLE_FOLDER PLUGIN.dll COMMAND [--current-only]");
                return 2;
            }
            HostApplicationServices.Current = SampleInstall.Create(args[0], args.Length < 4 || args[3] != "--current-only");

            // Like the host, resolve the plug-in's own references from its folder.
            string pluginFolder = Path.GetDirectoryName(Path.GetFullPath(args[1]));
            AppDomain.CurrentDomain.AssemblyResolve += delegate(object sender, ResolveEventArgs e)
            {
                string file = Path.Combine(pluginFolder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            MethodInfo command = FindCommand(Assembly.LoadFrom(args[1]), args[2]);
            if (command == null)
            {
                Console.Error.WriteLine("No command " + args[2] + " in " + args[1]);
                return 2;
            }

            Exception failure = null;
            Thread thread = new Thread(delegate()
            {
                try
                {
                    Application.EnableVisualStyles();
                    command.Invoke(command.IsStatic ? null : Activator.CreateInstance(command.DeclaringType), null);
                }
                catch (TargetInvocationException ex)
                {
                    failure = ex.InnerException;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
            {
                Console.Error.WriteLine(failure);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// The method marked with the command's name, ignoring case; null if there is none.
        /// </summary>
        private static MethodInfo FindCommand(Assembly plugin, string name)
        {
            foreach (Type type in plugin.GetExportedTypes())
            {
                foreach (MethodInfo method in type.GetMethods())
                {
                    CommandMethodAttribute attribute = Attribute.GetCustomAttribute(method, typeof(CommandMethodAttribute)) as CommandMethodAttribute;
                    if (attribute != null && string.Equals(attribute.GlobalName, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return method;
                    }
                }
            }
            return null;
        }
    }
}
