/*
 * Keeps study sessions in a local database and mirrors them to a cloud service taken from the
 * service container. An empty azure_id or a set is_dirty flag marks a session the cloud still
 * lacks. Sync and insert clear the flag and save the row only after the remote call returns.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Flashcard.Portable {
	public class StudySessionService: IStudySessionService {
		private StudySessionItemDatabase db;
		private readonly ICloudService azureService;
		private UserInfoItemDatabase userDb = new UserInfoItemDatabase ();

		public StudySessionService() {
			this.db = new StudySessionItemDatabase ();
			this.azureService = ServiceContainer.Resolve<ICloudService> ();

		}

		public Task<IEnumerable<study_session>> GetStudySessions () {
			return Task.Factory.StartNew (() => {
				return db.GetStudySession ();
			});
		}
		public async Task<bool> SyncStudySession () {
			try{
				IEnumerable<study_session> _study_sessions = await GetStudySessions ();
				foreach (var item in _study_sessions) {
					// A session that was never sent to the cloud is given the local user's id
					// before its first remote insert.
					if (String.IsNullOrEmpty (item.azure_id)) {
						item.user_id = userDb.GetUserInfo ().user_id;
						await azureService.InsertStudySessionAsync (item);
						item.is_dirty = false;
						db.UpdateItem (item);
					} else {
						if (item.is_dirty) {
							await azureService.UpdateStudySessionAsync (item);
							item.is_dirty = false;
							db.UpdateItem (item);
						}
					}
				}
			}catch(Exception){
				return false;
			}
			return true;
		}
		public async Task<study_session> InsertStudySession (study_session item) {
			await Task.Factory.StartNew (()=>{
				int id = db.InsertItem (item);
				item.session_id = id;
			});

			try{
				item.is_dirty = false;
				if(String.IsNullOrWhiteSpace(item.azure_id)){
					await this.azureService.InsertStudySessionAsync(item);
				}
				this.db.UpdateItem(item);
			}catch(Exception){
				// If the cloud call fails, the row is saved as dirty so a later sync picks it up.
				item.is_dirty = true;
				db.UpdateItem(item);
			}
			return item;
		}
	}
}
