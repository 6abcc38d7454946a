/*
 * Folder row for the local SQLite table, with an auto-incremented key, a parent folder id and a
 * stored count of its cardsets. The copy constructor and SyncProperties copy all four fields from
 * another folder.
 */
using Xamarin.Forms;
using System;
using Newtonsoft.Json;
using SQLite;

namespace Flashcard.Portable
{
	public class folder 
	{
    [AutoIncrement]
    [PrimaryKey]
    public int folder_id { get; set; }
    public string folder_name { get; set; }
    public int folder_parent { get; set; }
    public int total_cardsets { get; set; }

		
    public folder()
		{
      folder_id = 0;
      folder_name = String.Empty;
      folder_parent = 0;
      total_cardsets = 0;
		}
			
		/// <summary>
		/// Skips the default initialisers; every field comes from the source, and a null source
		/// throws.
		/// </summary>
		public folder(folder folder)
		{
      this.SyncProperties(folder);
		}
		
		public void SyncProperties(folder folder)
		{
      this.folder_id = folder.folder_id;  
      this.folder_name = folder.folder_name;
      this.folder_parent = folder.folder_parent;
      this.total_cardsets = folder.total_cardsets;
		}
	}
}
