/*
 * Disposable source of an ISqlRepository, exposed through its Connection property.
 */
using System;
using CustomerPanel.Data.Repositories.Interfaces;

namespace CustomerPanel.Data.Helpers
{
    public interface ISqlConnectionManager : IDisposable
    {
        ISqlRepository Connection { get; }
    }
}
