/*
 * Converts a session to CSV asynchronously and returns a pair of strings.
 */
using CPRMeter.Models;
using System;
using System.Threading.Tasks;

namespace CPRMeter.Services.Interfaces
{
    public interface IParsingService
    {
        Task<Tuple<string, string>> ToCsvAsync(CprSession session, string sessionName);
    }
}
