// Stand-in for BrilaraDesktop.exe, the 千里马 AI 设计智能体 desktop app that this setup installs,
// which is not in this repository. It prints one line naming itself and the folder it runs in.
using System;

static class BrilaraDesktop
{
    static void Main()
    {
        Console.WriteLine("BrilaraDesktop.exe (stand-in) running in " + AppDomain.CurrentDomain.BaseDirectory);
    }
}
