/*
 * SQLite row and JSON model for one study session, plus a copy constructor and SyncProperties for
 * copying another session's fields.
 */
using SQLite;
using Newtonsoft.Json;
namespace Flashcard.Portable
{
	public class study_session
	{
		public study_session ()
		{
			session_id = 0;
			start_time= string.Empty;
			end_time= string.Empty;
			study_type=0; 
			user_id= string.Empty;
			azure_id =string.Empty;
			is_dirty =false;
			cardset_id=0;
		}
		/// <summary>
		/// Local auto-incremented primary key.
		/// </summary>
		[PrimaryKeyAttribute, AutoIncrement]
		public int session_id {get; set; }
		public string start_time{ get; set; }
		public string end_time{ get; set; }
		public int study_type { get; set; }
		public int cardset_id { get; set; }
		public string user_id { get; set; }
		/// <summary>
		/// Serialized as "Id", so the remote record id maps to azure_id.
		/// </summary>
		[JsonProperty("Id")]
		public string azure_id { get; set; }
		public bool is_dirty { get; set; }
		/// <summary>
		/// Skips the defaults and fills every property from the given session; a null argument
		/// throws.
		/// </summary>
		public study_session(study_session study_session)
		{
			SyncProperties(study_session);
		}

		/// <summary>
		/// Copies all eight properties, including the key and is_dirty, so this object then matches
		/// the source row.
		/// </summary>
		public  void SyncProperties(study_session study_session)
		{
			session_id=study_session.session_id;
			start_time=study_session.start_time;
			end_time=study_session.end_time;
			study_type=study_session.study_type;
			user_id=study_session.user_id;
			azure_id=study_session.azure_id;
			is_dirty=study_session.is_dirty;
			cardset_id=study_session.cardset_id;
		}
	}
}
