/*
 * Result of a type conversion that either holds an int value or records that no value was found.
 * The constructor used decides which of the two it is.
 */
using System;
using CustomerPanel.Data.Infrastructure.Documents.Response.Abstract;

namespace CustomerPanel.Data.Infrastructure.Documents.Response.Concrete
{
    public class ConvertCommonEnumToSpecificResponse : IConvertCommonEnumToSpecificResponse
    {
        private readonly int _value;

        public ConvertCommonEnumToSpecificResponse()
        {
            EnumFound = false;
        }

        public ConvertCommonEnumToSpecificResponse(int value)
        {
            _value = value;
            EnumFound = true;
        }

        public bool EnumFound { get; }

        public int Value
        {
            get
            {
                // Throwing here stops a caller from reading the default 0 of _value from a
                // not-found response, where 0 could pass for a real enum value.
                if (!EnumFound)
                {
                    throw new InvalidOperationException("Cannot get value where enum is not found");
                }
                return _value;
            }
        }
    }
}
