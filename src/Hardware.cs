/*
 * Exposes a shareware registration check to COM clients and registers the needed assemblies for
 * COM during setup. At install time, the installer registers its own assembly and the assembly
 * holding Wrapper with code-base entries; at uninstall, it unregisters only its own assembly.
 * Wrapper creates and configures one Registration object in its constructor and runs its check
 * once. After that, each interface method reads or sets state on that same object. A
 * register-click handler passes a fixed purchase address to the shell.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;
using System.Runtime.InteropServices;
using SyD.Shareware;
using System.Configuration.Install;

namespace RegWrapper
{
    /// <summary>
    /// RunInstaller(true) lets installer tools such as InstallUtil find and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class RegInstaller : System.Configuration.Install.Installer
    {

        const string csDbg = "CCDInspector Setup";
        const string cstrDescription = "CCDInspector";
        [DllImport("User32.dll", EntryPoint = "MessageBox")]
        public static extern int MessageBox(int h, string m, string c, int type);
        /// <summary>
        /// The base Install runs first so the standard installer steps complete before COM
        /// registration. Any failed registration throws InstallException, which fails the install.
        /// </summary>
        public override void Install(System.Collections.IDictionary stateSaver)
        {
            base.Install(stateSaver);
            System.Runtime.InteropServices.RegistrationServices regAsm = new System.Runtime.InteropServices.RegistrationServices();

            // SetCodeBase records the assembly's file path in the registry, so COM can load it
            // from its installed location.
            if (!regAsm.RegisterAssembly(this.GetType().Assembly,
                                        System.Runtime.InteropServices.AssemblyRegistrationFlags.SetCodeBase))
            {
                throw new InstallException("Failed To Register COM Interop");
            }

            if (!regAsm.RegisterAssembly(typeof(RegWrapper.Wrapper).Assembly,
                                        System.Runtime.InteropServices.AssemblyRegistrationFlags.SetCodeBase))
            {
                throw new InstallException("Failed To Register Hardware Layer for COM Interop");
            }

            if (!regAsm.RegisterAssembly(this.GetType().Assembly,
                                        System.Runtime.InteropServices.AssemblyRegistrationFlags.SetCodeBase))
            {
                throw new InstallException("Failed To Register COM Interop");
            }
        }
        /// <summary>
        /// Only this installer's assembly is unregistered. Any failure, including one from the base
        /// call, leaves this method as an exception.
        /// </summary>
        public override void Uninstall(System.Collections.IDictionary savedState)
        {

            try
            {
                base.Uninstall(savedState);

                RegistrationServices regAsm = new RegistrationServices();

                if (!regAsm.UnregisterAssembly(this.GetType().Assembly))
                {
                    throw new InstallException("Failed To Unregister for COM");
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

    }


    /// <summary>
    /// This is the COM-facing contract that Wrapper implements. Most members forward directly to
    /// the Registration object.
    /// </summary>
    public interface IMyManagedInterface
    {
        bool IsExpired();
        bool IsRegistered();
        string RegisteredUser();
        string RegistrationStatusText();
        void SetRegisteredVersion(string v);
        string GetRegisteredVersion();
        long Confirm(long key);
        bool FirstTime();
        bool Show();
    }


    public class Wrapper : RegWrapper.IMyManagedInterface
    {
        Registration r;
        [DllImport("User32.dll", EntryPoint = "MessageBox")]
        public static extern int MessageBox(int h, string m, string c, int type);

        public Wrapper()
        {
            r = new Registration("{fdf70b0f-49c3-9db7-3e3b-287397a4a798}",
                    "ShareIt",
                   "{704F220C-0EB9-4244-B354-43437592878D}",
                   "CCDInspector"
                   );

            // These settings give a 30-day evaluation with no use allowed after it ends. Check
            // runs last so it evaluates against them.
            r.AllowUseBeyondEvaluation = false;
            r.EvalDays = 30;
            r.EvaluationType = SyD.Shareware.EvaluationMode.EvalDays;
            r.RegisterClicked += new Registration.RegisterEventHandler(r_RegisterClicked);
            r.Check();
        }

        public string RegistrationStatusText()
        {
            return r.ResistrationStatusText;
        }

        public string RegisteredUser()
        {
            return r.RegisteredUser;
        }

        public void SetRegisteredVersion(string v)
        {
            r.RegisteredVersion = v;
        }
        /// <summary>
        /// This always returns true, whatever happens in the dialog.
        /// </summary>
        public bool Show()
        {
            r.Show();
            return true;
        }
        public string GetRegisteredVersion()
        {
            return r.RegisteredVersion;
        }
        public bool FirstTime()
        {
            return r.IsFirstUse;
        }
        /// <summary>
        /// Confirm XORs the key with a fixed constant, so applying it twice returns the original.
        /// For example, Confirm(Confirm(5)) == 5.
        /// </summary>
        public long Confirm(long key)
        {
            return key ^ 3141592653;
        }
        public bool IsExpired()
        {
            return r.IsExpired;
        }
        public bool IsRegistered()
        {
            return r.IsRegistered;
        }
        /// <summary>
        /// The sender and event arguments are ignored; every click opens the same address.
        /// </summary>
        void r_RegisterClicked(object sender, EventArgs e)
        {
            string URL = "http://www.belvelix.example/buy";
            System.Diagnostics.Process.Start(URL);
        }
    }
}
