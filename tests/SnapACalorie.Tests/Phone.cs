using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace SnapACalorie.Tests
{
    // Runs the built emulator as a child process on a phone of its own (a temporary XDG_DATA_HOME).
    public sealed class Phone
    {
        public readonly string Store = Directory.CreateTempSubdirectory("phone").FullName;

        public string Output { get; private set; }
        public int ExitCode { get; private set; }

        // The screens that the emulator drew, last one last.
        public string[] Screens
        {
            get { return Output.Split("---\n").Skip(1).ToArray(); }
        }

        public string LastScreen
        {
            get { return Screens.Last(); }
        }

        public Phone Run(params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Emulator.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["XDG_DATA_HOME"] = Store;
            using (var process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                foreach (var command in commands) process.StandardInput.WriteLine(command);
                process.StandardInput.Close();
                Output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                ExitCode = process.ExitCode;
                Output += error.Result;
            }
            return this;
        }
    }
}
