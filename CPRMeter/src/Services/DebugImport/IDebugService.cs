/*
 * Contract with one argument-free call that returns a parsed importing CprSession.
 */
using CPRMeter.Models;

namespace CPRMeter.Services.DebugImport
{
    public interface IDebugService
    {
        CprSession ParseImportingSession();
    }
}
