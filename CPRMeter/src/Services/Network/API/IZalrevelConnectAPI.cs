/*
 * A Refit interface whose single GET returns the response body as a string.
 */
using Refit;
using System.Threading.Tasks;
using CPRMeter.Services.Network.API;

namespace CPRMeter.Services.Network.API
{
    public interface IZalrevelConnectAPI
    {
        [Get("")]
        Task<string> GetOrganizationService();
    }
}
