/*
 * Tests that click Form1's buttons in order, check which buttons become enabled and read back the
 * lines written to the temporary file named by NMCLIB04_MSGFILE. Each test instance points that
 * variable at a new temp file and clears NMCLIB04_MODULES. The form is built on the first Press
 * and disposed along with the file afterwards. One test runs the assembly's entry point on its own
 * thread.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using PICSTEPVCExample;
using Xunit;

// One class: the stand-in's network is process-wide, and xunit runs one class's tests in turn.
public class Form1Tests : IDisposable
{
    private readonly string msgFile = Path.GetTempFileName();
    private Form1 form;

    public Form1Tests()
    {
        Environment.SetEnvironmentVariable("NMCLIB04_MSGFILE", msgFile);
        // Environment variables are process-wide, so clearing this stops a value set by the theory
        // from reaching later tests.
        Environment.SetEnvironmentVariable("NMCLIB04_MODULES", null);
    }

    public void Dispose()
    {
        form?.Dispose();
        File.Delete(msgFile);
    }

    private void Press(params string[] names)
    {
        // Creating the form lazily lets a test set environment variables before the form is
        // constructed.
        if (form == null)
        {
            form = new Form1();
            form.Show();
        }
        foreach (var name in names)
        {
            ((Button)form.Controls[name]).PerformClick();
        }
    }

    private bool Enabled(string name) => form.Controls[name].Enabled;

    private string[] Messages() => File.ReadAllLines(msgFile);

    [Fact]
    public void MainOpensTheWindowAndReturnsZero()
    {
        string title = null;
        object ret = null;
        var thread = new Thread(() =>
        {
            EventHandler close = (s, e) =>
            {
                // Only the first open form is recorded and closed; break also stops enumerating a
                // collection that Close changes.
                foreach (Form open in Application.OpenForms)
                {
                    title = open.Text;
                    open.Close();
                    break;
                }
            };
            // Idle fires once Main's message loop is running, so closing the window then ends the
            // loop and lets Main return.
            Application.Idle += close;
            ret = typeof(Form1).Assembly.EntryPoint.Invoke(null, null);
            Application.Idle -= close;
        });
        // Windows Forms needs a single-threaded apartment.
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        thread.Join();
        Assert.Equal("PIC-STEP VC++ Example", title);
        Assert.Equal(0, ret);
    }

    [Fact]
    public void InitEnablesParam()
    {
        Press("InitButton");
        Assert.True(Enabled("ParamButton"));
    }

    [Theory]
    [InlineData("none")]
    [InlineData("0")]
    public void InitWithoutStepperModuleSaysSoAndEnablesNothing(string modules)
    {
        Environment.SetEnvironmentVariable("NMCLIB04_MODULES", modules);
        Press("InitButton");
        Assert.Single(Messages());
        Assert.False(Enabled("ParamButton"));
    }

    [Fact]
    public void ParamEnablesEnable()
    {
        Press("InitButton", "ParamButton");
        Assert.True(Enabled("EnableButton"));
    }

    [Fact]
    public void EnableEnablesMove()
    {
        Press("InitButton", "ParamButton", "EnableButton");
        Assert.True(Enabled("MoveButton"));
    }

    [Fact]
    public void MoveEndsWithReadEnabled()
    {
        Press("InitButton", "ParamButton", "EnableButton", "MoveButton");
        Assert.True(Enabled("ReadButton"));
    }

    [Fact]
    public void ReadShowsThePositionAndEnableResetsIt()
    {
        // The first Read reports the position after Move (800); pressing Enable again resets it,
        // so the second Read reports 0.
        Press("InitButton", "ParamButton", "EnableButton", "MoveButton", "ReadButton", "EnableButton", "ReadButton");
        Assert.Equal(new[] { "Position = 800", "Position = 0" }, Messages());
    }

    [Fact]
    public void ExitClosesTheWindow()
    {
        Press("InitButton", "ExitButton");
        Assert.True(form.IsDisposed);
    }
}
