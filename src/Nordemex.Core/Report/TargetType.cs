using System;

namespace Nordemex.Report
{
    /// <summary>
    /// Type of target (path/device) for generating request
    /// </summary>
    public enum TargetType : int { Unset = 0, Printer = 2, Email = 16, Sms = 32, File = 0x200, App = 0x400, Web = 0x800 };
}
