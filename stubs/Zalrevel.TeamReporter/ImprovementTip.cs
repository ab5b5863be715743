// Stand-in for Zalrevel.TeamReporter (the meter maker's reporter, not served here): the tip type
// TrainingSessionDataModel lists.
namespace Zalrevel.TeamReporter.SummaryVideoLabelCreator.Improvement
{
    public class ImprovementTip
    {
    }
}
