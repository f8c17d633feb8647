using System;

namespace BMG
{
    /// The log of one service: its lines carry the service's name and can be turned off.
    public interface IServiceLogger
    {
        /// <summary>
        /// Whether lines are written; ServiceLogger still writes errors and exceptions when this is
        /// false.
        /// </summary>
        bool IsEnabled { get; set; }
        void Log(string message);
        void LogFormat(string format, params object[] args);
        void LogWarning(string message);
        void LogWarningFormat(string format, params object[] args);
        void LogError(string message);
        void LogErrorFormat(string format, params object[] args);
        void LogException(Exception exception);
    }
}
