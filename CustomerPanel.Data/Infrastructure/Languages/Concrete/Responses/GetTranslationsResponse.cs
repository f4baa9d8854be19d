/*
 * Holds a translation dictionary or records that there is none. Found is set by whether the
 * dictionary passed in was null.
 */
using System;
using System.Collections.Generic;
using CustomerPanel.Data.Infrastructure.Languages.Abstract.Responses;

namespace CustomerPanel.Data.Infrastructure.Languages.Concrete.Responses
{
	public class GetTranslationsResponse : IGetTranslationsResponse
	{
		private readonly IDictionary<string, string> _translations;

		public GetTranslationsResponse(IDictionary<string, string> translations)
		{
			Found = translations != null;

			if (Found)
			{
				_translations = translations;
			}
		}

		public GetTranslationsResponse()
		{
			Found = false;
		}

		public IDictionary<string, string> Translations
		{
			get
			{
				// Reading Translations while Found is false throws, so callers must check Found
				// first. Passing null to the constructor gives the same state as the parameterless
				// constructor.
				if (!Found)
				{
					throw new InvalidOperationException("Cannot get translations while Found is false");
				}

				return _translations;
			}
		}

		public bool Found { get; private set; }
	}
}
