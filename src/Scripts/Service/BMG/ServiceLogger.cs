/*
 * Puts the service's name in brackets before each message and passes it to Unity's Debug log.
 * IsEnabled is true by default and turning it off silences only plain and warning lines; errors
 * and exceptions are still written. The *Format methods build the text with string.Format and pass
 * it to the plain methods, so they follow the same switch.
 */
using System;
using UnityEngine;

namespace BMG
{
    /// Writes a service's lines to Unity's log, each behind the service's name.
    public class ServiceLogger : IServiceLogger
    {
        private readonly string name_;

        public bool IsEnabled { get; set; } = true;

        public ServiceLogger(string name)
        {
            name_ = name;
        }

        public void Log(string message)
        {
            if (IsEnabled)
            {
                Debug.Log(string.Format("[{0}] {1}", name_, message));
            }
        }

        public void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public void LogWarning(string message)
        {
            if (IsEnabled)
            {
                Debug.LogWarning(string.Format("[{0}] {1}", name_, message));
            }
        }

        public void LogWarningFormat(string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }

        public void LogError(string message)
        {
            Debug.LogError(string.Format("[{0}] {1}", name_, message));
        }

        public void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public void LogException(Exception exception)
        {
            // Exceptions are logged as they are, without the name prefix.
            Debug.LogException(exception);
        }
    }
}
