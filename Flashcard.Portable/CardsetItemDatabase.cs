/*
 * Reads and writes cardset rows through a SQLite connection obtained from the Xamarin.Forms
 * dependency service. Inserting or deleting a cardset also adjusts the total_cardsets count on the
 * cardset's folder through a FolderItemDatabase, before the cardset row itself is written or
 * removed. Every method holds a lock on one static object shared by all instances of this class,
 * so database work from separate instances runs one call at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;

namespace Flashcard.Portable
{
  public class CardsetItemDatabase
  {
    /// <summary>
    /// Static, so the lock spans every instance, not just this one.
    /// </summary>
    static object locker = new object();
    SQLiteConnection database;
    FolderItemDatabase folderItemDatabase = new FolderItemDatabase();

    public CardsetItemDatabase()
    {
      this.database = DependencyService.Get<ISQLite>().GetConnection();
    }

    public IEnumerable<sf_cardset> GetCardsetByFolderId(int folderId)
    {
      lock (locker)
      {
        // The ? placeholder is bound to folderId, so the id is passed as a parameter rather than
        // pasted into the SQL.
        string sql = "SELECT * FROM sf_cardset WHERE folder_id = ? order by cardset_name;";
        return database.Query<sf_cardset>(sql, new object[] { folderId });
      }
    }

    public sf_cardset GetItemById(int cardsetId)
    {
      lock (locker)
      {
        return database.Table<sf_cardset>().Where(x => x.cardset_id == cardsetId).FirstOrDefault();
      }
    }

    public bool CheckCardsetNameExist(string cardsetName)
    {
      lock (locker)
      {
        return database.Table<sf_cardset>().Any(x => x.cardset_name == cardsetName);
      }
    }

    public IEnumerable<sf_cardset> GetRecentCardsets()
    {
      lock (locker)
      {
        // Keeps only cardsets with a last_review value, newest first, and at most five of them.
        string sql = "SELECT * FROM sf_cardset WHERE last_review is not null ORDER BY last_review DESC LIMIT 5";
        return database.Query<sf_cardset>(sql);
      }
    }

    public int InsertItem(sf_cardset item)
    {
      lock (locker)
      {
        // If no folder has this id, the count step is skipped and the cardset is still inserted.
        var folderItem = folderItemDatabase.GetItemById(item.folder_id);
        if (folderItem != null)
        {
          folderItem.total_cardsets += 1;
          folderItemDatabase.UpdateItem(folderItem);
        }

        return database.Insert(item);
      }
    }

    public int UpdateItem(sf_cardset item)
    {
      lock (locker)
      {
        database.Update(item, typeof(sf_cardset));
        // Returns the cardset's own id, not the result of Update.
        return item.cardset_id;
      }
    }

    public int DeleteItem(int id)
    {
      lock (locker)
      {
        // Any exception in the count step, such as a missing cardset or folder, is swallowed so
        // the row delete below still runs.
        try{
          // GetItemById takes the same lock again; C# locks are re-entrant on one thread, so this
          // nested call does not block.
          var cardsetItem = GetItemById(id);
          var folderItem = folderItemDatabase.GetItemById(cardsetItem.folder_id);
          folderItem.total_cardsets -= 1;
          folderItemDatabase.UpdateItem(folderItem);
        }catch(Exception){
          
        }
        return database.Delete<sf_cardset>(id);
      }
    }
  }
}
