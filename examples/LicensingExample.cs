using System;
using System.ComponentModel;

namespace Examples
{
    // RenbeRix: validates the licence of a licensed class, as every segment does on creation.
    // Without an installed licence the check refuses.
    static class LicensingExample
    {
        public static void Run()
        {
            try
            {
                LicenseManager.Validate(typeof(RenbeRix.ILLicense));
                Console.WriteLine("licence granted");
            }
            catch (Exception e)
            {
                Console.WriteLine("licence refused: " + e.GetType().Name + ": " + e.Message);
            }
        }
    }
}
