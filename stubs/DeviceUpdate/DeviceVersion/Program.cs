// Stand-in for the firmware version checker, which can't be had here. It exits with the
// checker's status byte: 0 (the latest firmware) unless DeviceVersion.code beside it holds
// another number.
using System;
using System.IO;

static class Program
{
    static int Main(string[] args)
    {
        var Code = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceVersion.code");
        return File.Exists(Code) ? int.Parse(File.ReadAllText(Code).Trim()) : 0;
    }
}
