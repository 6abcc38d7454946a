/*
 * Card row for the local SQLite table. It holds front and back text with hints, a box number, its
 * cardset id, expiry and review dates kept as strings, and four image byte arrays. The default
 * constructor puts a new card in box -1, sets every string to empty and gives each image a
 * one-byte array. SyncProperties copies every field from another card; the image arrays are shared
 * by reference, so changing bytes in one card's array changes the other's too.
 */
using Xamarin.Forms;
using System;
using Newtonsoft.Json;
using SQLite;

namespace Flashcard.Portable
{
	public class sf_card
	{
    [AutoIncrement]
    [PrimaryKey]
    public int card_id { get; set; }
    public int box_number { get; set; }
    public string front { get; set; }
    public string back { get; set; }
    public string front_hint { get; set; }
    public string back_hint { get; set; }
    public string expired_date { get; set; }
    public int cardset_id { get; set; }
    public string last_review { get; set; }
    
    /// <summary>
    /// Left out of Newtonsoft JSON, so serialised cards carry no image bytes.
    /// </summary>
    [JsonIgnore]
    public byte[] front_image { get; set; }

    [JsonIgnore]
    public byte[] front_hint_image { get; set; }

    [JsonIgnore]
    public byte[] back_image { get; set; }

    [JsonIgnore]
    public byte[] back_hint_image { get; set; }


		
    public sf_card()
		{
      card_id = 0;
      // New cards start at -1, not 0.
      box_number = -1;
      front = String.Empty;
      back = String.Empty;
      front_hint = String.Empty;
      back_hint = String.Empty;
      expired_date = String.Empty;
      cardset_id = 0;
      last_review = String.Empty;
      // Each image starts as a one-byte array rather than null.
      front_image = new byte[1];
      back_image = new byte[1];
      front_hint_image = new byte[1];
      back_hint_image = new byte[1];
		}
			
		/// <summary>
		/// A null card passed here throws in SyncProperties.
		/// </summary>
		public sf_card(sf_card card)
		{
      this.SyncProperties(card);
		}
		
		public void SyncProperties(sf_card card)
		{
      this.card_id = card.card_id;
      this.box_number = card.box_number;
      this.front = card.front;
      this.front_hint = card.front_hint;
      this.back = card.back;
      this.back_hint = card.back_hint;
      this.expired_date = card.expired_date;
      this.cardset_id = card.cardset_id;
      this.last_review = card.last_review;
      this.front_image = card.front_image;
      this.back_image = card.back_image;
      this.front_hint_image = card.front_hint_image;
      this.back_hint_image = card.back_hint_image;
		}
	}
}
