using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using Xunit;

namespace SnapACalorie.Tests
{
    // The tests that share this process's isolated store run one at a time.
    [CollectionDefinition("store")]
    public class StoreCollection
    {
    }

    // Runs the emulator inside this process, in a load context of its own so that the app's statics are
    // new, for what a test must do between the start and the user's commands (or to the store before).
    public sealed class InProcessPhone
    {
        /// <summary>
        /// Each phone gets a new context that loads new copies of the app, Microsoft.Phone and the
        /// emulator, so their statics (Application.Current, open popups, the licence) start afresh.
        /// </summary>
        private readonly AssemblyLoadContext context = new AppContext();

        // This process's store is a new folder, never the user's own; each in-process phone empties it.
        [ModuleInitializer]
        internal static void UseTemporaryStore()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("tests").FullName);
        }

        public InProcessPhone()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // This happens in the constructor, so a test that seeds the store must do it after
                // creating the phone.
                foreach (var file in store.GetFileNames("*")) store.DeleteFile(file);
            }
        }

        public Type Type(string assembly, string name)
        {
            return context.LoadFromAssemblyName(new AssemblyName(assembly)).GetType(name, true);
        }

        public object App
        {
            get { return Type("Microsoft.Phone", "System.Windows.Application").GetProperty("Current").GetValue(null); }
        }

        public object ViewModel
        {
            get { return Type("SnapACalorie", "taldeTor.SnapACalorie.App").GetProperty("ViewModel").GetValue(null); }
        }

        public string Run(Action afterStart, params string[] commands)
        {
            var program = Type("Emulator", "Emulator.Program");
            // The text ends its lines with "\n" on every platform, which matches the expected text
            // in the tests.
            var output = new StringWriter { NewLine = "\n" };
            var (oldIn, oldOut) = (Console.In, Console.Out);
            // After the last command ReadLine gives null, which closes the app as the phone does
            // and ends Run.
            Console.SetIn(new StringReader(string.Join("\n", commands) + "\n"));
            Console.SetOut(output);
            try
            {
                // Because these calls go through reflection, an exception from the app arrives
                // wrapped in a TargetInvocationException.
                program.GetMethod("Start").Invoke(null, null);
                // afterStart runs before Run draws the first screen.
                afterStart?.Invoke();
                program.GetMethod("Run").Invoke(null, null);
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            return output.ToString();
        }

        private sealed class AppContext : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name)
            {
                var path = Path.Combine(System.AppContext.BaseDirectory, name.Name + ".dll");
                var own = name.Name == "SnapACalorie" || name.Name == "Microsoft.Phone" || name.Name == "GalaSoft.MvvmLight" || name.Name == "Emulator";
                // Null leaves every other assembly to the default context, so framework and
                // SkiaSharp types are the same ones the tests use.
                return own ? LoadFromAssemblyPath(path) : null;
            }
        }
    }
}
