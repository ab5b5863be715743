using CPRMeter.Models;
using CPRMeter.Services.Interfaces;
using Newtonsoft.Json;

namespace CPRMeter.Services.DebugImport
{
    /// <summary>
    /// Reads the session file the app ships (Assets/debug_session.json) for trying the session
    /// pages without a meter. The session is shown, not stored.
    /// </summary>
    public class DebugService : IDebugService
    {
        public const string SessionResourceName = "CPRMeter.Assets.debug_session.json";

        private readonly IDataService _dataService;

        public DebugService(IDataService dataService)
        {
            _dataService = dataService;
        }

        public CprSession ParseImportingSession()
        {
            var json = _dataService.GetSessionAsString(SessionResourceName);
            var session = JsonConvert.DeserializeObject<CprSession>(json);
            session.IsImported = true;
            return session;
        }
    }
}
