/*
 * Dialog outcomes; No is 4, not 3, so code comparing raw numbers must use 4.
 */
namespace QualaTro.GEMInventory.WASB
{
    public enum MessageBoxResult
    {
        OK = 0,
        Cancel = 1,
        Yes = 2,
        No = 4
    }
}
