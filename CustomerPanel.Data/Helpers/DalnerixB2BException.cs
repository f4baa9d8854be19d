using System;

namespace CustomerPanel.Data.Helpers
{
    /// <summary>
    /// An error of the panel itself (e.g. missing configuration or permission), as opposed to an
    /// error of the ERP or the database.
    /// </summary>
    public class DalnerixB2BException : Exception
    {
        public DalnerixB2BException(string message) : base(message)
        {
        }
    }
}
