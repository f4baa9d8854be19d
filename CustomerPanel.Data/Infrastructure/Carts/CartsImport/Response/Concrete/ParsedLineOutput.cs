/*
 * One parsed input line, in one of two states: a successful parse with code, quantity, unit,
 * warning flags and attributes, or a failure status with only a line number. Every data accessor
 * checks ParserResultEnum and throws InvalidOperationException unless it is Ok, so consumers must
 * test the status first. LineNumber and ParserResultEnum are readable in both states. Attributes
 * can be appended after construction while the status is Ok, and they are handed out as a
 * read-only view.
 */
using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Const;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Concrete
{
    public class ParsedLineOutput
    {
        /// <summary>
        /// Success constructor. The status is set to Ok and the attribute list starts empty, ready
        /// for AddAttribute.
        /// </summary>
        public ParsedLineOutput(string code, double quantity, string unit, int lineNumber, bool quantityWarning,
            bool unitWarning)
        {
            _code = code;
            _quantity = quantity;
            _unit = unit;
            _attributes = new List<Tuple<string, string>>();
            ParserResultEnum = ParserResultEnum.Ok;
            _quantityWarning = quantityWarning;
            _unitWarning = unitWarning;
            LineNumber = lineNumber;
        }

        /// <summary>
        /// Failure constructor. Only the status and line number are set; the data fields keep their
        /// defaults (null list, null strings, zero, false), and the guarded getters keep callers
        /// from reading them.
        /// </summary>
        public ParsedLineOutput(ParserResultEnum parserResultEnum, int lineNumber)
        {
            ParserResultEnum = parserResultEnum;
            LineNumber = lineNumber;
        }

        public ParserResultEnum ParserResultEnum { get; private set; }

        public string Code
        {
            get
            {
                if (ParserResultEnum == ParserResultEnum.Ok)
                {
                    return _code;
                }

                throw new InvalidOperationException(
                    $"Can not get code from parser line while {nameof(ParserResultEnum)} != OK");
            }
        }

        public double Quantity
        {
            get
            {
                if (ParserResultEnum == ParserResultEnum.Ok)
                {
                    return _quantity;
                }

                throw new InvalidOperationException(
                    $"Can not get quantity from parser line while {nameof(ParserResultEnum)} != OK");
            }
        }

        public string Unit
        {
            get
            {
                if (ParserResultEnum == ParserResultEnum.Ok)
                {
                    return _unit;
                }

                throw new InvalidOperationException(
                    $"Can not get unit from parser line while {nameof(ParserResultEnum)} != OK");
            }
        }

        public IList<Tuple<string, string>> Attributes
        {
            get
            {
                if (ParserResultEnum == ParserResultEnum.Ok)
                {
                    // AsReadOnly wraps the live list, so pairs added later through AddAttribute
                    // also appear in a view taken earlier, while callers cannot modify the list
                    // through it.
                    return _attributes.AsReadOnly();
                }

                throw new InvalidOperationException(
                    $"Can not get attributes while {nameof(ParserResultEnum)} != OK");
            }
        }

        /// <summary>
        /// Appends pairs in call order. Duplicate keys are kept as separate entries because a list,
        /// not a dictionary, stores them.
        /// </summary>
        public void AddAttribute(string key, string value)
        {
            if (ParserResultEnum != ParserResultEnum.Ok)
            {
                throw new InvalidOperationException(
                    $"Can not add attributes to parserOutpute while {nameof(ParserResultEnum)} != OK");
            }

            _attributes.Add(new Tuple<string, string>(key, value));
        }

        private readonly List<Tuple<string, string>> _attributes;
        private readonly string _code;
        private readonly double _quantity;
        private readonly string _unit;

        public bool QuantityWarning
        {
            get
            {
                if (ParserResultEnum == ParserResultEnum.Ok)
                {
                    return _quantityWarning;
                }

                throw new InvalidOperationException(
                    $"Can not get {nameof(QuantityWarning)} while {nameof(ParserResultEnum)} != OK");
            }
        }

        public bool UnitWarning
        {
            get
            {
                if (ParserResultEnum == ParserResultEnum.Ok)
                {
                    return _unitWarning;
                }

                throw new InvalidOperationException(
                    $"Can not get {nameof(UnitWarning)} while {nameof(ParserResultEnum)} != OK");
            }
        }

        /// <summary>
        /// Unguarded, so error reports can name the line even when parsing failed.
        /// </summary>
        public int LineNumber { get; private set; }

        private readonly bool _quantityWarning;
        private readonly bool _unitWarning;
    }
}
