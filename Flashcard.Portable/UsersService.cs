using System;
using System.Threading.Tasks;

namespace Flashcard.Portable
{
	public class UsersService:IUsersService
	{	
		private UserInfoItemDatabase db;
		private readonly ICloudService azureService;
		public UsersService()
		{
			db = new UserInfoItemDatabase ();
			azureService = ServiceContainer.Resolve<ICloudService> ();
		}
		/// <summary>
		/// Runs the synchronous database read on a worker task.
		/// </summary>
		public Task<sf_users> GetUsers()
		{
			return Task.Factory.StartNew(() =>db.GetUserInfo());
		}
		public async Task<bool> SyncUsers()
		{
			try{
				var user = await GetUsers();
				// No azure_id means the record was never uploaded, so it is inserted rather than
				// updated.
				if (string.IsNullOrEmpty (user.azure_id)) {
					user.user_id = db.GetUserInfo ().user_id;
					await azureService.InsertUserInfoAsync (user);
					user.is_dirty = false;
					db.SaveUserInfo (user);
				} else {
					// Records already on the backend are only sent when flagged dirty.
					if(user.is_dirty){
						await azureService.UpdateUserInfoAsync (user);
						user.is_dirty = false;
						db.SaveUserInfo (user);
					}
				}
			} catch (Exception) {
				return false;
			}
			return true;
		}
		public async Task<sf_users> UpdateUsers(sf_users userInfo)
		{
			// uid is set to 1 before the local save, so the single user row is the one written.
			await Task.Factory.StartNew (() => {
				userInfo.uid=1;
				db.SaveUserInfo(userInfo);
			});
			try{
				// Cleared before the call and set again on failure, so a failed update stays dirty
				// for a later sync; the flag is saved locally too.
				userInfo.is_dirty=false;
				await azureService.UpdateUserInfoAsync (userInfo);
			}	catch(Exception) {
				userInfo.is_dirty=true;
				db.SaveUserInfo(userInfo);
			}
			return userInfo;	
		}

	}
}
