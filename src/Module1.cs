/*
 * Starts a Windows Forms stepper-motor demo and declares the native calls it makes into
 * NMCLIB04.dll. Main hands control to WinMain, which runs Form1 on the current thread until the
 * form closes. The form's handlers call these static imports, always passing module address 1, and
 * share ModuleCount to decide whether the network must be shut down on exit.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

class Module1
{
    /// <summary>
    /// Stays 0 until the Initialize button stores NmcInit's result; Form1 reads it again on
    /// closing.
    /// </summary>
    public static int ModuleCount;

    [STAThread]
    static unsafe int Main()
    {
        // WinMain uses none of its arguments, so the zero handles, null command line and show
        // value of 1 have no effect.
        return WinMain(IntPtr.Zero, IntPtr.Zero, null, 1);
    }

    [DllImport("NMCLIB04.dll", CharSet = CharSet.Unicode)]
    public static extern void NmcShutdown();

    [DllImport("NMCLIB04.dll", CharSet = CharSet.Unicode)]
    public static extern int StepGetPos(byte addr);

    [DllImport("NMCLIB04.dll", CharSet = CharSet.Unicode)]
    public static extern int NmcDefineStatus(byte addr, byte statusitems);

    [DllImport("NMCLIB04.dll", CharSet = CharSet.Unicode)]
    public static extern byte NmcGetStat(byte addr);

    [DllImport("NMCLIB04.dll", CharSet = CharSet.Unicode)]
    public static extern int NmcNoOp(byte addr);

    [DllImport("NMCLIB04.dll", CharSet = CharSet.Unicode)]
    public static extern int StepLoadTraj(byte addr, byte mode, int pos, byte speed, byte acc, float raw_speed);

    [DllImport("NMCLIB04.dll", CharSet = CharSet.Unicode)]
    public static extern int StepResetPos(byte addr);

    [DllImport("NMCLIB04.dll", CharSet = CharSet.Unicode)]
    public static extern int StepStopMotor(byte addr, byte mode);

    [DllImport("NMCLIB04.dll", CharSet = CharSet.Unicode)]
    public static extern int StepSetOutputs(byte addr, byte outbyte);

    [DllImport("NMCLIB04.dll", CharSet = CharSet.Unicode)]
    public static extern int StepSetParam(byte addr, byte mode, byte minspeed, byte runcur, byte holdcur, byte thermlim);

    [DllImport("NMCLIB04.dll", CharSet = CharSet.Unicode)]
    public static extern byte NmcGetModType(byte addr);

    [DllImport("NMCLIB04.dll", CharSet = CharSet.Unicode)]
    public static extern unsafe int SimpleMsgBox(sbyte* msgstr);

    /// <summary>
    /// Takes a null-terminated byte string for the port. Its return value becomes ModuleCount, and
    /// zero is treated as no modules found.
    /// </summary>
    [DllImport("NMCLIB04.dll", CharSet = CharSet.Unicode)]
    public static extern unsafe int NmcInit(sbyte* portname, uint baudrate);

    public static unsafe int WinMain(IntPtr hInstance, IntPtr hPrevInstance, sbyte* lpCmdLine, int nCmdShow)
    {
        // Main carries [STAThread], so this branch is normally skipped; Windows Forms needs a
        // single-threaded apartment.
        if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
        {
            Thread.CurrentThread.ApartmentState = ApartmentState.STA;
        }
        Application.Run(new PICSTEPVCExample.Form1());
        // Returned once Application.Run ends, after the form closes.
        return 0;
    }
}
