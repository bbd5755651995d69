// Stand-in for the firmware updater, which can't be had here. It says what it would flash for
// its arguments, then writes 0 (the latest firmware) into DeviceVersion.code beside it.
using System;
using System.IO;

static class Program
{
    static void Main(string[] args)
    {
        Console.WriteLine($"Would flash the latest firmware for: {string.Join(" ", args)}");
        File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceVersion.code"), "0");
        Console.WriteLine("Done. Press Enter to close.");
        Console.ReadLine();
    }
}
