/*
 * License states: available, not available, or evaluation.
 */
namespace TelbeRen.ValiFrame.Base
{
    public enum LicenseTypeE
    {
        Available,
        NotAvailable,
        Evaluation
    }
}
