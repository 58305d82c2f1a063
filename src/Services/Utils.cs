namespace Fiddler.WebUi.Services
{
	using System;
	using System.Collections.Specialized;
	using System.Security.Cryptography;
	using System.Text;
	using System.Web;
	using Kendo.Mvc;
	using Kendo.Mvc.Infrastructure;
	using Kendo.Mvc.UI;

	public static class Utils
	{
		/// <summary>
		/// Sets the <paramref name="date"/> to the least recent time that the contract can cope with the data
		/// </summary>
		public static DateTime EnsureEpochDate(DateTime date)
		{
			// Dates before 1970 are raised to the epoch; the later check also caps values at
			// UnixEpochMaxValue.
			var dateVerified = date < DateTime.UnixEpoch
				? DateTime.UnixEpoch.ToUniversalTime()
				: date;

			dateVerified = dateVerified >= UnixEpochMaxValue
				? UnixEpochMaxValue
				: dateVerified;

			return dateVerified;
		}

		/// <summary>
		/// The value of <see cref="DateTime.MaxValue"/> is not supported by <see cref="JsonConvert"/> serializer
		/// </summary>
		public static DateTime UnixEpochMaxValue = new DateTime(2038, 1, 19);

		/// <summary>
		/// Converts queryString with kendo UI state into object.
		/// </summary>
		/// <param name="stateAsQueryString">querystring time that contains "sort" and "filter" query string parameters</param>
		public static DataSourceRequest KendoStateStringToRequest(string stateAsQueryString)
		{
			var state = new DataSourceRequest();
			var query = HttpUtility.ParseQueryString(stateAsQueryString);

			state.Page = 1;
			// Paging is disabled so the whole filtered and sorted set comes back as one page.
			state.PageSize = Int32.MaxValue;

			// Each parameter is applied only when present, so a missing filter or sort leaves the
			// request's default.
			TryGetValueFromQuery<string>(query, DataSourceRequestUrlParameters.Filter, filter =>
			{
        state.Filters = FilterDescriptorFactory.Create(filter);
			});

			TryGetValueFromQuery<string>(query, DataSourceRequestUrlParameters.Sort, sort =>
			{
				state.Sorts = DataSourceDescriptorSerializer.Deserialize<SortDescriptor>(sort);
			});
			
			return state;
		}

		public static void TryGetValueFromQuery<T>(NameValueCollection stateQuery, string key, Action<T> action)
		{
			string value = stateQuery.Get(key);
			// Absent keys are skipped; a present but empty value still reaches the action.
			if(value != null)
			{
				var typedValue = (T) Convert.ChangeType(value, typeof(T));
				action.Invoke(typedValue);
			}
		}

		/// <summary>
		/// Swiped from: https://stackoverflow.com/questions/14331189
		/// </summary>
		public static string Sha256(string targetString)
		{
			SHA256Managed hashCreator = new SHA256Managed();
			StringBuilder hash = new StringBuilder();

			byte[] data = hashCreator.ComputeHash(Encoding.UTF8.GetBytes(targetString));
			foreach(var b in data)
			{
				// Two lowercase hex digits per byte give a 64-character digest for any input,
				// including an empty string.
				hash.Append(b.ToString("x2"));
			}

			return hash.ToString();
		}
	}
}
