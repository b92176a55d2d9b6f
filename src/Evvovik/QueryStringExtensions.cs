using JetBrains.Annotations;
using Microsoft.AspNetCore.Http;

namespace Evvovik
{

	/// <summary>This is a workaround for the missing AddIfNotNull in ASP.NET Core.</summary>
	public static class QueryStringExtensions
	{
		[Pure]
		public static QueryString AddIfNotNull(this QueryString queryString, string key, string value)
		{
			// An empty string is still added; only null leaves the query unchanged.
			if (value != null)
				return queryString.Add(key, value);
			return queryString;
		}
	}
}
