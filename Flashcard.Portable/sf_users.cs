/*
 * Record of one user and their settings, stored in SQLite under a key set in code. It holds
 * account, login and sync strings, a plan id, upgrade and ad flags, and usage counters. The
 * default constructor sets uid to 1, every string to empty, every number to 0 and every flag to
 * false. SyncProperties copies another record, replacing null strings with empty ones, and sets
 * plan_id to 0 when the source has no user_id.
 */
using Xamarin.Forms;
using System;
using Newtonsoft.Json;
using SQLite;

namespace Flashcard.Portable
{
	public class sf_users 
	{
    /// <summary>
    /// PrimaryKey without AutoIncrement, so SQLite does not assign uid; the default constructor
    /// sets it to 1.
    /// </summary>
    [PrimaryKey]
    public int uid { get; set; }
    public string user_id { get; set; }
    public string email { get; set; }
    public string provider { get; set; }
    public string first_open_date { get; set; }
    public string register_date { get; set; }
    public string last_login_date { get; set; }
    public string last_sync { get; set; }
    public string check_rate { get; set; }
    public string user_quizlet { get; set; }
    public string mail_quizlet { get; set; }
    public int plan_id { get; set; }
    
    public int cards_studied { get; set; }
    public bool login_click { get; set; }
    public bool upgraded { get; set; }
    public bool is_dirty { get; set; }

    public bool sound_upgraded { get; set; }

    public bool backup_upgraded { get; set; }

    public int app_run_count { get; set; }
    public int card_reviewed_count { get; set; }
    public int check_first_sound { get; set; }
    public int check_first_backup { get; set; }

    public int sound_clicked_count { get; set; }
    


    /// <summary>
    /// Serialised to JSON under the name Id instead of azure_id.
    /// </summary>
    [JsonProperty(PropertyName = "Id")]
		public string azure_id { get; set; }
    public bool ads_removed { get; set; }
		
    public sf_users()
		{
      uid = 1;
      user_id = String.Empty;
      email = String.Empty;
			provider = String.Empty;
			first_open_date = String.Empty;
			register_date= String.Empty;
			last_login_date = String.Empty;
			last_sync = String.Empty;
			plan_id = 0;
			login_click = false;
			upgraded = false;
			is_dirty = false;
			azure_id = String.Empty;
			ads_removed = false;
			check_rate = String.Empty;
			user_quizlet = String.Empty;
			mail_quizlet = String.Empty;
			cards_studied = 0;
			sound_upgraded = false;
			backup_upgraded = false;
      app_run_count = 0;
      card_reviewed_count = 0;
      sound_clicked_count = 0;
      check_first_sound = 0;
      check_first_backup = 0;

		}
			
		/// <summary>
		/// Copies through SyncProperties, so null strings in the source become empty here.
		/// </summary>
		public sf_users(sf_users user)
		{
			this.SyncProperties(user);
		}
		
		public void SyncProperties(sf_users user)
		{
      this.uid = user.uid;  
      this.user_id = String.IsNullOrEmpty(user.user_id) ? String.Empty : user.user_id; 
			this.email = String.IsNullOrEmpty(user.email) ? String.Empty : user.email; 
			this.provider = String.IsNullOrEmpty(user.provider) ? String.Empty : user.provider; 
			this.first_open_date = String.IsNullOrEmpty(user.first_open_date) ? String.Empty : user.first_open_date;
			this.register_date = String.IsNullOrEmpty(user.register_date) ? String.Empty : user.register_date;
			this.last_login_date = String.IsNullOrEmpty(user.last_login_date) ? String.Empty : user.last_login_date;
			this.last_sync = String.IsNullOrEmpty(user.last_sync) ? String.Empty : user.last_sync;
			this.check_rate = String.IsNullOrEmpty(user.check_rate) ? String.Empty : user.check_rate;
			this.user_quizlet = String.IsNullOrEmpty(user.user_quizlet) ? String.Empty : user.user_quizlet;
			this.mail_quizlet = String.IsNullOrEmpty(user.mail_quizlet) ? String.Empty : user.mail_quizlet;
			// The plan depends on user_id, not on plan_id: a source with user_id "" and plan_id 2
			// gives plan_id 0 here.
			this.plan_id = String.IsNullOrEmpty(user.user_id) ? 0 : user.plan_id;
			// An int or bool ToString never gives null or an empty string, so this test and the
			// ones like it below are always false, and the source value is copied unchanged.
			this.cards_studied = String.IsNullOrEmpty(user.cards_studied.ToString()) ? 0 : user.cards_studied;
			this.login_click = String.IsNullOrEmpty(user.login_click.ToString())  ? false : user.login_click;
			this.upgraded = String.IsNullOrEmpty(user.upgraded.ToString()) ? false : user.upgraded;
			this.is_dirty = String.IsNullOrEmpty(user.is_dirty.ToString()) ? false : user.is_dirty;
			this.azure_id = String.IsNullOrEmpty(user.azure_id) ? String.Empty : user.azure_id; 
			this.ads_removed = String.IsNullOrEmpty(user.ads_removed.ToString()) ? false : user.ads_removed;
			this.sound_upgraded = String.IsNullOrEmpty(user.sound_upgraded.ToString()) ? false : user.sound_upgraded;
			this.backup_upgraded = String.IsNullOrEmpty(user.backup_upgraded.ToString())  ? false : user.backup_upgraded;
      this.app_run_count = String.IsNullOrEmpty(user.app_run_count.ToString()) ? 0 : user.app_run_count;
      this.card_reviewed_count = String.IsNullOrEmpty(user.card_reviewed_count.ToString()) ? 0 : user.card_reviewed_count;
      this.sound_clicked_count = String.IsNullOrEmpty(user.sound_clicked_count.ToString()) ? 0 : user.sound_clicked_count;
      this.check_first_sound = String.IsNullOrEmpty(user.check_first_sound.ToString()) ? 0 : user.check_first_sound;
      this.check_first_backup = String.IsNullOrEmpty(user.check_first_backup.ToString()) ? 0 : user.check_first_backup;

		}
	}
}
