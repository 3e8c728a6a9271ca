/*
 * Walks one stepper module at address 1 through a fixed sequence of buttons: initialize, set
 * parameters, enable and reset, move, then read position. Only Initialize and Exit start enabled.
 * Each step's handler enables and focuses the next button, so the steps can run only in order.
 * Messages are shown through the native SimpleMsgBox. On closing, the form shuts the network down
 * only if initialization found modules.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace PICSTEPVCExample
{
    public partial class Form1 : Form
    {
        private Button InitButton;
        private Button ParamButton;
        private Button EnableButton;
        private Button MoveButton;
        private Button ReadButton;
        private Button ExitButton;
        private Container components;

        public Form1()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            InitButton = new Button();
            ParamButton = new Button();
            EnableButton = new Button();
            MoveButton = new Button();
            ReadButton = new Button();
            ExitButton = new Button();
            SuspendLayout();

            InitButton.Location = new Point(16, 8);
            InitButton.Name = "InitButton";
            InitButton.Size = new Size(184, 24);
            InitButton.TabIndex = 0;
            InitButton.Text = "Initialize NMC Network";
            InitButton.Click += new EventHandler(InitButton_Click);

            ParamButton.Enabled = false;
            ParamButton.Location = new Point(16, 36);
            ParamButton.Name = "ParamButton";
            ParamButton.Size = new Size(184, 24);
            ParamButton.TabIndex = 1;
            ParamButton.Text = "Set Parameters and Outputs";
            ParamButton.Click += new EventHandler(ParamButton_Click);

            EnableButton.Enabled = false;
            EnableButton.Location = new Point(16, 64);
            EnableButton.Name = "EnableButton";
            EnableButton.Size = new Size(184, 24);
            EnableButton.TabIndex = 2;
            EnableButton.Text = "Enable Driver, Reset Position";
            EnableButton.Click += new EventHandler(EnableButton_Click);

            MoveButton.Enabled = false;
            MoveButton.Location = new Point(16, 92);
            MoveButton.Name = "MoveButton";
            MoveButton.Size = new Size(184, 24);
            MoveButton.TabIndex = 3;
            MoveButton.Text = "Move to pos= 800";
            MoveButton.Click += new EventHandler(MoveButton_Click);

            ReadButton.Enabled = false;
            ReadButton.Location = new Point(16, 120);
            ReadButton.Name = "ReadButton";
            ReadButton.Size = new Size(184, 24);
            ReadButton.TabIndex = 4;
            ReadButton.Text = "Read Position";
            ReadButton.Click += new EventHandler(ReadButton_Click);

            ExitButton.Location = new Point(16, 148);
            ExitButton.Name = "ExitButton";
            ExitButton.Size = new Size(184, 24);
            ExitButton.TabIndex = 5;
            ExitButton.Text = "Exit";
            ExitButton.Click += new EventHandler(ExitButton_Click);

            AutoScaleBaseSize = new Size(5, 13);
            ClientSize = new Size(216, 177);
            Controls.Add(ExitButton);
            Controls.Add(ReadButton);
            Controls.Add(MoveButton);
            Controls.Add(EnableButton);
            Controls.Add(ParamButton);
            Controls.Add(InitButton);
            Name = "Form1";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "PIC-STEP VC++ Example";
            Closing += new CancelEventHandler(Form1_Closing);
            ResumeLayout(false);
        }

        private unsafe void InitButton_Click(object sender, EventArgs e)
        {
            // The explicit "\0" gives the native call a null-terminated string, and fixed pins the
            // byte array for the call's duration.
            fixed (byte* port = Encoding.ASCII.GetBytes("COM1:\0"))
            {
                Module1.ModuleCount = Module1.NmcInit((sbyte*)port, 19200);
            }
            // On either failure ParamButton stays disabled, so no later step can run.
            if (Module1.ModuleCount == 0)
            {
                MsgBox("No modules found on the network.");
            }
            else if (Module1.NmcGetModType(1) != 3)
            {
                MsgBox("Module 1 is not a stepper module.");
            }
            else
            {
                ParamButton.Enabled = true;
                ParamButton.Focus();
            }
        }

        private void ParamButton_Click(object sender, EventArgs e)
        {
            // The parameter values are passed as literals and are not checked here.
            Module1.StepSetParam(1, 0x0F, 10, 30, 10, 0);
            Module1.StepSetOutputs(1, 0x0E);
            EnableButton.Enabled = true;
            EnableButton.Focus();
        }

        private void EnableButton_Click(object sender, EventArgs e)
        {
            Module1.StepStopMotor(1, 1);
            Module1.StepResetPos(1);
            MoveButton.Enabled = true;
            MoveButton.Focus();
        }

        private void MoveButton_Click(object sender, EventArgs e)
        {
            byte stat;

            // Loads a move to position 800, matching the button text; the other values are passed
            // as literals.
            Module1.StepLoadTraj(1, 0x87, 800, 50, 15, 0);

            // Polls on the UI thread: each pass sends NmcNoOp and then reads the status byte,
            // repeating while bit 0x01 is set. The form stays unresponsive until that bit clears.
            do
            {
                Module1.NmcNoOp(1);
                stat = Module1.NmcGetStat(1);
            } while ((stat & 0x01) != 0);
            ReadButton.Enabled = true;
            ReadButton.Focus();
        }

        private void ReadButton_Click(object sender, EventArgs e)
        {
            // Redefines the status items with 0x01 before StepGetPos is read.
            Module1.NmcDefineStatus(1, 0x01);
            MsgBox("Position = " + Module1.StepGetPos(1));
        }

        private unsafe void MsgBox(string text)
        {
            // Encoding.ASCII turns any non-ASCII character into '?', and the appended "\0"
            // terminates the string for the native call.
            fixed (byte* msg = Encoding.ASCII.GetBytes(text + "\0"))
            {
                Module1.SimpleMsgBox((sbyte*)msg);
            }
        }

        private void ExitButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void Form1_Closing(object sender, CancelEventArgs e)
        {
            // Skipped when Initialize was never pressed or found no modules.
            if (Module1.ModuleCount != 0)
            {
                Module1.NmcShutdown();
            }
        }
    }
}
