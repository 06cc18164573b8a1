/*
 * Drives a Wrapper through IMyManagedInterface. It prints the trial and registration state, stores
 * args[0] as the registered version and prints it back, then prints Confirm of args[1] parsed as a
 * long. A third argument "show" opens the dialog and prints what Show returns.
 */
using System;
using RegWrapper;

namespace Example
{
    /// <summary>
    /// Does a COM client's part: Example.exe version key [show]
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            IMyManagedInterface w = new Wrapper();
            Console.WriteLine("FirstTime: " + w.FirstTime());
            Console.WriteLine("IsRegistered: " + w.IsRegistered());
            Console.WriteLine("IsExpired: " + w.IsExpired());
            Console.WriteLine("RegisteredUser: " + w.RegisteredUser());
            Console.WriteLine("Status: " + w.RegistrationStatusText());
            // Fewer than two arguments make this indexing, or args[1] below, throw
            // IndexOutOfRangeException after the status lines are printed; a non-numeric args[1]
            // makes long.Parse throw FormatException.
            w.SetRegisteredVersion(args[0]);
            Console.WriteLine("RegisteredVersion: " + w.GetRegisteredVersion());
            Console.WriteLine("Confirm: " + w.Confirm(long.Parse(args[1])));
            if (args.Length > 2 && args[2] == "show")
            {
                Console.WriteLine("Show: " + w.Show());
            }
        }
    }
}
