/*
 * Reads and writes sf_card rows in SQLite: lookups by cardset, by box_number and by review state,
 * counts, and single-row insert, update and delete. Every method holds a static lock shared by all
 * instances, so queries from different CardItemDatabase objects never overlap. Due cards are found
 * by comparing Datetime(expired_date) with the current local time written as yyyy-MM-dd HH:mm:ss.
 * InsertItem and DeleteItem also adjust the parent cardset's total_cards through
 * CardsetItemDatabase, so that count follows the rows added or removed here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Flashcard.Portable;
using Xamarin.Forms;

namespace Flashcard
{
	public class CardItemDatabase
	{
		private SQLiteConnection database;
		static object locker = new object();
		private SettingItemDatabase settingItemDatabase = new SettingItemDatabase();
		private CardsetItemDatabase cardsetItemDatabase = new CardsetItemDatabase();

		public CardItemDatabase()
		{
			database = DependencyService.Get<ISQLite>().GetConnection();
		}

		public IEnumerable<sf_card> GetCardByCardsetId(int cardsetId)
		{
			lock (locker)
			{
				// In ascending order SQLite puts null last_review values first, so unreviewed
				// cards lead.
				string query = "SELECT * FROM sf_card WHERE cardset_id = ? order by last_review ASC;";
				return database.Query<sf_card>(query, cardsetId);
			}
		}

		/// <summary>
		/// Works in three modes. isExpiredReview returns every card in all cardsets whose
		/// expired_date is strictly before now, ignoring cardsetId and boxNum. boxNum -1 returns
		/// the cardset's never-reviewed cards, then those due now or earlier, then those due later.
		/// Any other boxNum returns that box's due cards followed by its later ones.
		/// </summary>
		public IEnumerable<sf_card> GetCardsByCardsetIdAndBoxNum(int cardsetId, int boxNum, bool isShuffle, bool isExpiredReview)
		{
			lock (locker)
			{
				IEnumerable<sf_card> tempList;
				string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				//Start Review Expired
				if (isExpiredReview)
				{
					string queryExpired = "SELECT * FROM sf_card WHERE Datetime(sf_card.expired_date) < Datetime(?);";
					tempList = database.Query<sf_card>(queryExpired, timestamp);
				}
				//End Review Expired
				else if (boxNum == -1)
				{
					string queryNeverStudy = "SELECT * FROM sf_card WHERE cardset_id = ? AND (last_review is null OR last_review = '');";
					string queryExpiredCards = "SELECT * FROM sf_card WHERE cardset_id = ? AND Datetime(expired_date) <= Datetime(?);";
					// Rows whose expired_date is null or not a date match neither comparison, so
					// they are left out of these lists.
					string queryRecentlyReviewed = "SELECT * FROM sf_card WHERE cardset_id = ? AND Datetime(expired_date) > Datetime(?);";

					List<sf_card> neverStudy = database.Query<sf_card>(queryNeverStudy, cardsetId);
					List<sf_card> expiredCards = database.Query<sf_card>(queryExpiredCards, cardsetId, timestamp);
					List<sf_card> recentlyReviewed = database.Query<sf_card>(queryRecentlyReviewed, cardsetId, timestamp);
					tempList = neverStudy.Concat(expiredCards).Concat(recentlyReviewed);
				}
				else
				{
					string queryExpiredCards = "SELECT * FROM sf_card WHERE cardset_id = ? AND box_number = ? AND Datetime(expired_date) <= Datetime(?);";
					string queryRecentlyReviewed = "SELECT * FROM sf_card WHERE cardset_id = ? AND box_number = ? AND Datetime(expired_date) > Datetime(?);";

					List<sf_card> expiredCards = database.Query<sf_card>(queryExpiredCards, cardsetId, boxNum, timestamp);
					List<sf_card> recentlyReviewed = database.Query<sf_card>(queryRecentlyReviewed, cardsetId, boxNum, timestamp);

					tempList = expiredCards.Concat(recentlyReviewed);
				}

				// Ordering by a new Guid per row gives a random order. OrderBy is lazy, so the
				// shuffle runs when the caller enumerates, after the lock is released.
				if (isShuffle)
				{
					return tempList.OrderBy(a => (Guid.NewGuid()));
				}
				else
				{
					return tempList;
				}
			}
		}

		public IEnumerable<sf_card> GetNeverStudiesCardsByCardsetId(int cardsetId, bool isShuffle)
		{
			lock (locker)
			{
				IEnumerable<sf_card> tempList;

				string queryNeverStudy = "SELECT * FROM sf_card WHERE cardset_id = ? AND (last_review is null OR last_review = '');";
				tempList = database.Query<sf_card>(queryNeverStudy, cardsetId);

				if (isShuffle)
				{
					return tempList.OrderBy(a => (Guid.NewGuid()));
				}
				else
				{
					return tempList;
				}
			}
		}

		public IEnumerable<sf_card> GetCardsByCardsetId(int cardsetId)
		{
			lock (locker)
			{
				string query = "SELECT * FROM sf_card WHERE cardset_id = ? order by box_number ASC;";
				return database.Query<sf_card>(query, cardsetId);
			}
		}

		public IEnumerable<sf_card> GetExpiredCardsByCardsetId(int cardsetId)
		{
			lock (locker)
			{
				string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				string query = "SELECT * FROM sf_card WHERE cardset_id = ? AND Datetime(expired_date) <= Datetime(?);";

				return database.Query<sf_card>(query, cardsetId, timestamp);
			}
		}

		public int CountAllExpiredCards()
		{
			lock (locker)
			{
				string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				// This uses a strict <, so a card expiring in the current second counts as due in
				// GetExpiredCardsByCardsetId but not here.
				string queryExpired = "SELECT count(*) FROM sf_card WHERE Datetime(sf_card.expired_date) < Datetime(?);";
				return database.ExecuteScalar<int>(queryExpired, timestamp);
			}
		}

		public int CountAllExpiredCardsByCardsetId(int cardsetId)
		{
			lock (locker)
			{
				string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				string query = "SELECT count(*) FROM sf_card WHERE sf_card.cardset_id = ? AND Datetime(sf_card.expired_date) < Datetime(?);";
				return database.ExecuteScalar<int>(query, cardsetId, timestamp);
			}
		}

		public int CountCardsByCardsetIdAndBoxNum(int cardsetId, int boxNum)
		{
			lock (locker)
			{
				// Here -1 means never reviewed within the cardset, unlike CountCardsByBoxNum,
				// where -1 means box_number is null.
				if (boxNum == -1)
				{
					return database.ExecuteScalar<int>("SELECT count(*) FROM sf_card WHERE cardset_id = ? AND (last_review is null OR last_review = '')", cardsetId);
				}
				else
				{
					return database.ExecuteScalar<int>("SELECT count(*) FROM sf_card WHERE cardset_id = ? AND box_number = ?", cardsetId, boxNum);
				}
			}
		}

		public int CountCardsByBoxNum(int boxNum)
		{
			lock (locker)
			{
				if (boxNum == -1)
				{
					return database.ExecuteScalar<int>("SELECT count(*) FROM sf_card WHERE box_number is null");
				}
				else
				{
					return database.ExecuteScalar<int>("SELECT count(*) FROM sf_card WHERE box_number = ?", boxNum);
				}
			}
		}

		public int CountAllCardsHasLastReviewed()
		{
			lock (locker)
			{
				// Counts cards in every cardset whose last_review is neither null nor empty.
				string query = "SELECT COUNT(*) FROM sf_card WHERE last_review is not null AND last_review != ?;";
				return database.ExecuteScalar<int>(query, "");
			}
		}

		public sf_card GetItemById(int card_id)
		{
			lock (locker)
			{
				return database.Table<sf_card>().Where(x => x.card_id == card_id).FirstOrDefault();
			}
		}

		public int InsertItem(sf_card item)
		{
			int result;
			lock (locker)
			{
				// The parent cardset must exist: if GetItemById finds none, the increment throws
				// and the card is not inserted.
				sf_cardset cardset = cardsetItemDatabase.GetItemById(item.cardset_id);
				cardset.total_cards += 1;
				cardsetItemDatabase.UpdateItem(cardset);
				// Returns the value from Insert, not the new card_id.
				result = database.Insert(item);
			}
			return result;
		}

		public int UpdateItem(sf_card item)
		{
			lock (locker)
			{
				database.Update(item, typeof(sf_card));
				// Returns the card's id, not the number of rows changed.
				return item.card_id;
			}
		}

		public int DeleteItem(int id)
		{
			int result;
			lock (locker)
			{
				// A missing card or cardset only skips the count update; the row delete below
				// still runs. GetItemById takes the same lock again, which C# allows on the same
				// thread.
				try
				{
					sf_card card = GetItemById(id);
					sf_cardset cardset = cardsetItemDatabase.GetItemById(card.cardset_id);
					cardset.total_cards -= 1;
					cardsetItemDatabase.UpdateItem(cardset);
				}
				catch (Exception)
				{

				}				

				result = database.Delete<sf_card>(id);
			}
			return result;
		}
	}
}
