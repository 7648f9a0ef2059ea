using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SkiaSharp;

namespace SnapACalorie.Tests
{
    // Runs the built emulator as a child process on a phone of its own (a temporary XDG_DATA_HOME).
    public sealed class Phone
    {
        /// <summary>
        /// Each Phone gets its own data folder, and every Run of the same Phone reuses it. So a
        /// second Run starts with what the first one saved.
        /// </summary>
        public readonly string Store = Directory.CreateTempSubdirectory("phone").FullName;

        public string Output { get; private set; }
        public int ExitCode { get; private set; }

        // The screens that the emulator drew, last one last.
        public string[] Screens
        {
            // Text before the first separator is not a screen. With no output the array is empty,
            // and LastScreen then throws.
            get { return Output.Split("---\n").Skip(1).ToArray(); }
        }

        public string LastScreen
        {
            get { return Screens.Last(); }
        }

        // A JPEG photo of 400 x 300 pixels: smooth, or noise that stays large once scaled down.
        public static string Photo(bool noise = false)
        {
            // The seed is fixed, so the noise photo is the same on every run.
            var random = new Random(1);
            using (var bitmap = new SKBitmap(400, 300))
            {
                for (int x = 0; x < 400; x++)
                    for (int y = 0; y < 300; y++)
                        bitmap.SetPixel(x, y, noise ? new SKColor((uint)random.Next() | 0xFF000000) : new SKColor((byte)(x / 2), (byte)(y / 2), 128));
                var path = Path.Combine(Directory.CreateTempSubdirectory("photo").FullName, "photo.jpg");
                File.WriteAllBytes(path, bitmap.Encode(SKEncodedImageFormat.Jpeg, 90).ToArray());
                return path;
            }
        }

        // The commands that add a food from the camera, from the food item of the main page.
        public static string[] AddFood(string photo, string box = "tbCalories", string energy = "250")
        {
            return new[] { "tap btnAddNewItem", "tap bnAddFromCamera", photo, "type " + box + " " + energy, "tap btnSave" };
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
                // Stderr is drained in the background while stdout is read, so neither pipe can
                // fill up and stall the child.
                var error = process.StandardError.ReadToEndAsync();
                foreach (var command in commands) process.StandardInput.WriteLine(command);
                // Closing input is what lets the emulator reach its end and exit.
                process.StandardInput.Close();
                Output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                ExitCode = process.ExitCode;
                // Stderr comes after the last screen, so errors show up in LastScreen.
                Output += error.Result;
            }
            return this;
        }
    }
}
