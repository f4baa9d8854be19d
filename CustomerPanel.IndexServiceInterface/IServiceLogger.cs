/*
 * Declares a logger that takes either a message with a LogLvl level or an exception.
 */
using System;

namespace CustomerPanel.IndexServiceInterface
{
    public interface IServiceLogger
    {
        void SaveLog(string message, LogLvl type);
        void SaveLog(Exception exception);
    }

    public enum LogLvl
    {
        Error,
        Info
    }
}
