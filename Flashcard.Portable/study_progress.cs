/*
 * Holds one study result for a card, stored as a row in the local SQLite table and serialized to
 * JSON, where azure_id travels as "Id". The default constructor sets strings to empty rather than
 * null and right_answer to true, while the copy constructor and SyncProperties copy all nine
 * properties.
 */
using SQLite;
using Newtonsoft.Json;

namespace Flashcard.Portable
{
	public class study_progress
	{
		public study_progress ()
		{
			study_id = 0; 
			study_date = string.Empty; 
			right_answer = true; 
			box_number = 0;
			box_time = string.Empty;
			user_id = string.Empty; 
			card_id = 0; 
			azure_id = string.Empty; 
			is_dirty = false;
		}

		#region local database properties

		[PrimaryKey, AutoIncrement]
		public int study_id { get; set; }

		public string study_date{ get; set; }

		public bool right_answer{ get; set; }

		public int box_number{ get; set; }

		public string box_time{ get; set; }

		public string user_id{ get; set; }

        public int card_id{ get; set; }

		[JsonProperty("Id")]
		public string azure_id { get; set; }

		public bool is_dirty { get; set; }

		#endregion 

		public study_progress (study_progress study_progress)
		{
			SyncProperties (study_progress);
		}

		/// <summary>
		/// Copies the keys too, so the target takes on the source's study_id and azure_id.
		/// </summary>
		public void SyncProperties (study_progress study_progress)
		{
			study_id = study_progress.study_id;
			study_date = study_progress.study_date;
			right_answer = study_progress.right_answer;
			box_number = study_progress.box_number;
			box_time = study_progress.box_time;
			user_id = study_progress.user_id;
			card_id = study_progress.card_id;
			azure_id = study_progress.azure_id;
			is_dirty = study_progress.is_dirty;
		}


	}
}
