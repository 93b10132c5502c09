/*
 * Reports a solution's name and class together with an integer PercentageOk.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface ISolutionStatus : IRecord
    {
        int PercentageOk { get; set; }
        string SolutionName { get; set; }
        string SolutionClass { get; set; }
    }
}
