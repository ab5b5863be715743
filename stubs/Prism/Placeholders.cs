// Stand-in for Prism.Core / Prism.Forms 7.2 (not served here): the app's files import Prism.Events, Prism.AppModel
// and Prism.Services but call nothing in them; one empty interface each keeps those namespaces.
namespace Prism.Events
{
    public interface IEventAggregator
    {
    }
}

namespace Prism.AppModel
{
    public interface IApplicationLifecycleAware
    {
    }
}

namespace Prism.Services
{
    public interface IPageDialogService
    {
    }
}
