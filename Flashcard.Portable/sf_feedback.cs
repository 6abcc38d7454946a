/*
 * A feedback entry with an email and a comment, all starting empty; Json.NET serializes azure_id
 * under the name "Id".
 */
using Newtonsoft.Json;

namespace Flashcard.Portable
{
	public class sf_feedback
	{
		public sf_feedback()
		{
			this.email = string.Empty;
			this.comment = string.Empty;
			this.azure_id = string.Empty;
		}

		public string email { get; set; }
		public string comment { get; set; }
		[JsonProperty(PropertyName = "Id")]
		public string azure_id { get; set; }
	}
}
