/*
 * Ways an evaluation can be limited: none, by date, days or startups.
 */
namespace TelbeRen.ValiFrame.Base
{
    public enum EvaluationLimitTypeE
    {
        None,
        Date,
        Days,
        Startups
    }
}
