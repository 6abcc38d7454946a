/*
 * Cardset row for the local SQLite table, holding a name, a description, the id of the folder it
 * sits in, a total card count, a forgotten-card count and the last review time as a string. The
 * default constructor sets numbers to 0 and strings to empty. SyncProperties copies all seven
 * fields from another cardset, and the copy constructor uses it.
 */
using Xamarin.Forms;
using System;
using Newtonsoft.Json;
using SQLite;

namespace Flashcard.Portable
{
	public class sf_cardset {

    [PrimaryKey]
    [AutoIncrement]
    public int cardset_id { get; set; }
    public string cardset_name { get; set; }
    public string cardset_description { get; set; }
    /// <summary>
    /// CardsetItemDatabase uses this id to find the folder whose total_cardsets it adjusts.
    /// </summary>
    public int folder_id { get; set; }
    public int total_cards { get; set; }
    public int total_forgot_cards { get; set; }
    public string last_review { get; set; }

		
    public sf_cardset()
		{
      cardset_id = 0;
      cardset_name = String.Empty;
      cardset_description = String.Empty;
      folder_id = 0;
      total_cards = 0;
      total_forgot_cards = 0;
      last_review = String.Empty;
		}
			
		/// <summary>
		/// No defaults run here; a null cardset throws in SyncProperties.
		/// </summary>
		public sf_cardset(sf_cardset cardset)
		{
      this.SyncProperties(cardset);
		}
		
		public void SyncProperties(sf_cardset cardset)
		{
      this.cardset_id = cardset.cardset_id;
			this.cardset_name = cardset.cardset_name;
      this.cardset_description = cardset.cardset_description; 
      this.folder_id = cardset.folder_id; 
			this.total_cards = cardset.total_cards;
			this.total_forgot_cards = cardset.total_forgot_cards;
			this.last_review = cardset.last_review;
		}
	}
}
