/*
 * Passes each message to the environment debug log under the fixed labels "MAIN" and
 * "MediaIntegration", with the log type defaulting to Error.
 */
using Solrovan.Sys;

namespace MediaIntegration.Utils;

public static class Logger
{
    public static void DoDbgLog(string message, EVT_LOG_TYPE log_type = EVT_LOG_TYPE.Error)
    {
        Solrovan.D23Environment.DebugLogImpl.DoDbgLog("MAIN", "MediaIntegration", message, log_type);
    }
}
