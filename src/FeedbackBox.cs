using System;
using System.Windows.Forms;

namespace yasmine_ea_addin
{
    /// <summary>
    /// Shows the messages of one export run in the order given; finished() marks the run as over
    /// and lets the user close the box.
    /// </summary>
    class FeedbackBox : Form
    {
        private TextBox messages;
        private Button close;

        public FeedbackBox()
        {
            this.Text = "yasmine export: running";
            this.Width = 500;
            this.ControlBox = false;
            this.messages = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
            this.close = new Button { Text = "Close", Dock = DockStyle.Bottom, Enabled = false };
            this.close.Click += (sender, e) => this.Close();
            this.Controls.Add(this.messages);
            this.Controls.Add(this.close);
        }

        public void add_message(string _message)
        {
            this.messages.AppendText(_message.TrimEnd('\n').Replace("\n", Environment.NewLine) + Environment.NewLine);
        }

        public void finished()
        {
            this.Text = "yasmine export: finished";
            this.ControlBox = true;
            this.close.Enabled = true;
        }
    }
}
