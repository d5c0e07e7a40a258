/*
 * Exposes one public string constant; C# copies const values into any code that references them,
 * so changing it requires recompiling that code.
 */
namespace RenbeRix
{
    public class ILLicHelper_387E1D62_1FEE_432C_B4F2_EBC652BC5650_ { public const string CH = "r2Zo53xhYdWoguX6XwZxXnFJY60="; }
}
