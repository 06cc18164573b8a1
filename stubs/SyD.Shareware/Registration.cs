// Stand-in for the SyD.Shareware library, which no registry serves: only the members that
// RegWrapper calls. It keeps a trial counted in days per user, and registers no one.
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SyD.Shareware
{
    public enum EvaluationMode
    {
        EvalDays
    }

    public class Registration
    {
        public delegate void RegisterEventHandler(object sender, EventArgs e);
        public event RegisterEventHandler RegisterClicked;

        string applicationKey;
        string productName;
        int daysLeft;

        public bool AllowUseBeyondEvaluation { get; set; }
        public int EvalDays { get; set; }
        public EvaluationMode EvaluationType { get; set; }
        public string RegisteredVersion { get; set; }
        public bool IsFirstUse { get; private set; }
        public bool IsExpired { get; private set; }

        public Registration(string applicationKey, string reseller, string productKey, string productName)
        {
            this.applicationKey = applicationKey;
            this.productName = productName;
        }

        /// <summary>
        /// The stand-in makes no key, so no one is ever registered.
        /// </summary>
        public bool IsRegistered
        {
            get { return false; }
        }

        public string RegisteredUser
        {
            get { return ""; }
        }

        public string ResistrationStatusText
        {
            get
            {
                if (daysLeft > 0)
                {
                    return "Evaluation: " + daysLeft + " days left";
                }
                return "The evaluation period has ended";
            }
        }

        /// <summary>
        /// The first check records the day of first use under the application key, in the
        /// current user's registry; every check counts the evaluation days from that day.
        /// </summary>
        public void Check()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\" + applicationKey);
            string firstUse = (string)key.GetValue("FirstUse");
            IsFirstUse = firstUse == null;
            if (IsFirstUse)
            {
                firstUse = DateTime.Today.Ticks.ToString();
                key.SetValue("FirstUse", firstUse);
            }
            key.Close();

            daysLeft = EvalDays - (DateTime.Today - new DateTime(long.Parse(firstUse))).Days;
            IsExpired = daysLeft <= 0 && !AllowUseBeyondEvaluation;
        }

        /// <summary>
        /// A modal dialog with the status text and a Register button; returns when it is closed.
        /// </summary>
        public void Show()
        {
            using (Form dialog = new Form())
            {
                Label status = new Label();
                status.Text = ResistrationStatusText;
                status.Dock = DockStyle.Fill;
                Button register = new Button();
                register.Text = "Register";
                register.Dock = DockStyle.Bottom;
                register.Click += delegate(object sender, EventArgs e)
                {
                    if (RegisterClicked != null)
                    {
                        RegisterClicked(this, e);
                    }
                };
                dialog.Text = productName;
                dialog.Controls.Add(status);
                dialog.Controls.Add(register);
                dialog.ShowDialog();
            }
        }
    }
}
