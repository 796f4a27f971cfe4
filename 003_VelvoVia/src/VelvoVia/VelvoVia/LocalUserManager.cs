/*
 * Keeps the signed-in user's session, profile and saved routes in step with the REST API, secure
 * account storage, a local route file and the TrackManager. Password, social-token and
 * stored-token logins all set the API token, fetch the profile, load cached routes from the file,
 * set LoggedIn, publish a LoggedInChangedMessage and then start ValidateUserRoutes without
 * awaiting it. Validation rebuilds the route list from the server, downloads coordinates for
 * tracks not yet registered, and deletes tracks and routes that no longer match. Route deletes and
 * changes call the server before rewriting the local file and publishing RoutesChangedMessage,
 * while adds only touch the local list and file.
 */
using System;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using System.Threading.Tasks;
using Common;
using VelvoVia.Api;
using System.Collections.Generic;
using System.Linq;

namespace VelvoVia
{
    [MvvmLazySingleton]
	public class LocalUserManager
    {
        /// <summary>
        /// Holds stored accounts by account name, each a string dictionary that carries the access
        /// token under accessTokenStorageKey.
        /// </summary>
        private readonly ISecureAccountStorage accountStorage;
        private readonly StorageService storageService;

        private readonly IRestApi restApi;
        private readonly IMvxMessenger messenger;
        private readonly TrackManager trackManager;

        /// <summary>
        /// Key of the access token inside a stored account's dictionary; written by StoreUser and
        /// read back by AutoLoginAsync.
        /// </summary>
        private const string accessTokenStorageKey = "access_token";

        //
        // Users local preferences (routes, colors, etc)
        //

        static string UserPreferencesFilename = "userroutes.dat";


		/// <summary>
		/// True only while ValidateUserRoutes is running; the finally block resets it even when
		/// validation throws.
		/// </summary>
		public bool IsValidating { get; private set; }


        async Task ValidateUserRoutes()
        {
            try
            {
                IsValidating = true;

                var routes = await restApi.GetRoutes();

                // When the server returns routes, the local list is rebuilt from them; an empty
                // response keeps the cached list untouched.
                if (routes != null && routes.Any())
                {
                    Profile.Routes.Clear();
                }

                // check if there are new remote routes;
                foreach (NewRouteDto remoteRoute in routes)
                {
                    // Because the list was just cleared, this lookup only matches a remote route
                    // that already appeared earlier in the same response.
                    UserRoute route = Profile.Routes.FirstOrDefault(r => r.Id == remoteRoute.Id);
                    if (route == null)
                    {
                        // route info not found in routeslist, it maybe new
                        Track track = trackManager.GetTrackWithId(remoteRoute.Id);
                        // A route whose track is missing locally is added only once its
                        // coordinates arrive and are non-empty; otherwise it stays out of
                        // Profile.Routes.
                        if (track == null)
                        {
                            // download new missing route
                            RouteLocationsDto coordsDto = await restApi.GetRouteCoordinates(remoteRoute.Id);
                            if (coordsDto != null && coordsDto.Locations.Any())
                            {
                                var coords = coordsDto.Locations.Select(x => x.ToLocation()).ToList();                                
                                await trackManager.RegisterAsync(new Track(coords, remoteRoute.Id));

                                // add the route to the route list
                                Profile.Routes.Add(new UserRoute(remoteRoute));
                            }
                        }
                        else
                        {
                            // add the route to the route list
                            Profile.Routes.Add(new UserRoute(remoteRoute));
                        }
                    }
                }

                // check if there are local routes deleted in the server
                List<UserRoute> pendingDeleteRoutes = new List<UserRoute>();
                List<Track> pendingDeleteTracks = new List<Track>();

                pendingDeleteRoutes.Clear();

                // Tracks whose ServerId matches no route are deleted locally only; invalid tracks
                // are deleted and their routes also removed locally and on the server. Example:
                // routes {1,2}, tracks {1,2,3} with track 2 invalid gives deletion of tracks 3 and
                // 2 and a DeleteRoute(2) call.
                foreach (Track track in trackManager.TrackList)
                {
                    if (!Profile.Routes.Exists(x => x.Id == track.ServerId))
                    {
                        pendingDeleteTracks.Add(track);
                        continue;
                    }
                    if (track.IsValid == false)
                    {
                        // First finds a match here because tracks without a matching route were
                        // skipped by the continue above.
                        pendingDeleteRoutes.Add(Profile.Routes.First(x => x.Id == track.ServerId));
                        pendingDeleteTracks.Add(track);
                    }
                }

                // Deletions run after the scan has finished, not while TrackList is being
                // enumerated.
                foreach (var pendingTrack in pendingDeleteTracks)
                {
                    await trackManager.DeleteTrackAsync(pendingTrack);
                }

                foreach (var pendingRoute in pendingDeleteRoutes)
                {
                    Profile.Routes.Remove(pendingRoute);
                    await restApi.DeleteRoute(pendingRoute.Id);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            finally
            {
                // Listeners get RoutesChangedMessage whether validation succeeded or failed, so
                // they refresh from whatever state Profile.Routes ended in.
                IsValidating = false;
				NotifyRoutesChanged();
			}
        }

        /// <summary>
        /// Set by ReloadState or Initialize and exposed as IsInitialized; the constructor leaves it
        /// false.
        /// </summary>
        bool validState;

        /// <summary>
        /// Only the logged-in flag survives a state save, stored as the strings "true" or "false".
        /// </summary>
        public void SaveState(IMvxBundle data)
        {
            data.Data["LocalUserManager_LoggedIn"] = LoggedIn ? "true" : "false";
        }

        public void ReloadState(IMvxBundle data)
        {
            string val;

            // Any value other than "true" restores as logged out; a missing key leaves LoggedIn
            // unchanged, yet the state still counts as valid.
            if (data.Data.TryGetValue("LocalUserManager_LoggedIn", out val))
            {
                LoggedIn = val == "true";
            }

            validState = true;
        }

        public bool IsInitialized => validState;

        public LocalUserManager(ISecureAccountStorage accStorage, StorageService lstorage, IRestApi api,
                            IMvxMessenger messenger, TrackManager trackManager)
        {
            accountStorage = accStorage;
            this.trackManager = trackManager;
            this.storageService = lstorage;
            restApi = api;
            this.messenger = messenger;

            // Starts logged out with UserProfile.Test as a placeholder profile until a login
            // replaces it.
            Profile = UserProfile.Test;
            LoggedIn = false;
        }


        public UserProfile Profile { get; private set; }


        public string AccountName { get; private set; }

        /// <summary>
        /// Server-issued identifier used while no user is logged in; set to an empty string if
        /// fetching it fails.
        /// </summary>
        private string FakeUserId;

        public async Task<bool> ChangePassword(string newPwd)
        {
            return await restApi.ChangePassword(new PasswordConfirmationDto { Password = newPwd });
        }

        public async Task<bool> PasswordReset(string email)
        {
            return await restApi.RequestPasswordReset(new EmailDto(email));
        }

        /// <summary>
        /// Sets the API up with an empty token, so requests go out without a user.
        /// </summary>
        public void Initialize()
        {
            restApi.Initialize("");
            validState = true;
        }

        /// <summary>
        /// Returns true only when auto-login with a stored token succeeded. Otherwise the fake id
        /// is fetched; when auto-login is not requested, stored accounts are erased first.
        /// </summary>
        public async Task<bool> ConnectAsync(bool tryAutoLogin)
        {
            if (tryAutoLogin)
            {
                bool loggedIn = await AutoLoginAsync();

                if (!loggedIn)
                {
                    await RetrieveFakeId();
                }

                return loggedIn;
            }
            else
            {
                ClearAutoLoginInfo();

                await RetrieveFakeId();

                return false;
            }
        }

        private void ClearAutoLoginInfo()
        {
            accountStorage.ClearAccounts();
        }

        /// <summary>
        /// Always returns true; a failed request is logged and leaves FakeUserId empty.
        /// </summary>
        public async Task<bool> RetrieveFakeId()
        {
            // obtain user fake id for unregistered state
            try
            {
                var fakeId = await restApi.GetUserId();
                FakeUserId = fakeId.Id;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                FakeUserId = "";
            }

            return true;
        }

        async Task<bool> AutoLoginAsync()
        {
            // Only the first stored account is tried.
            AccountName = accountStorage.FindFirstUser();

            Logger.Log(LogLevel.Info, "Autologin: searching for user...");

            if (AccountName != null)
            {
                var user = accountStorage.LoadAccount(AccountName);
                Logger.Log(LogLevel.Info, "Autologin: searching for user properties...");

                if (user != null)
                {
                    Logger.Log(LogLevel.Info, "Autologin: user found, retrieving access token...");

                    string accessToken;

                    if (user.TryGetValue(accessTokenStorageKey, out accessToken) && !string.IsNullOrWhiteSpace(accessToken))
                    {
                        // access token found
                        Logger.Log(LogLevel.Info, "Autologin: user found, access token retrieved");

                        restApi.Initialize(accessToken);

                        // Fetching the profile confirms the stored token is still accepted; a null
                        // result clears stored accounts.
                        var result = await restApi.GetMyProfile();
                        if (result != null)
                        {
                            Profile = new UserProfile(result);
							// Cached routes load before LoggedIn is set and the message goes out,
							// so subscribers see them on arrival.
							await LoadUserRoutesAsync();
							LoggedIn = true;

                            Logger.Log(LogLevel.Info, "Autologin: Logged in with stored token");

                            // Notify everyone that logged in
                            messenger.Publish(new LoggedInChangedMessage(this, true));
                            // Validate user routes
                            ValidateUserRoutes().Forget();
                            return true;
                        }
                        else
                        {
                            ClearAutoLoginInfo();
                            return false;
                        }

                    }
                    else
                    {
                        // invalid key
                        accessToken = null;
                    }
                }
            }

            // Reached when there is no stored account, its properties are missing, or its token is
            // blank.
            Logger.Log(LogLevel.Info, "Autologin: login failed. clearing info.");

            restApi.Initialize("");
            ClearAutoLoginInfo();
            return false;
        }

        public string GetRealOrFakeId()
        {
            // Logged-in users are identified by their profile id, others by the fake id from
            // RetrieveFakeId.
            if (LoggedIn)
            {
                return Profile.UserId;
            }

            return FakeUserId;
        }

        public async Task Logout()
        {
            // Captured before the state is cleared, so the logout message is only published if a
            // user was logged in.
            bool notify = LoggedIn;

            // An exception skips the remaining cleanup steps but is only logged, and the message
            // below is still published.
            try
            {

                accountStorage.RemoveAccount(AccountName);

                Profile = UserProfile.Test;
                AccountName = null;
                LoggedIn = false;

                restApi.ForgetAllTokens();

                await storageService.DeleteFileAsync(UserPreferencesFilename);

                await trackManager.DeleteAllTracks();

                // Facebook logout happens only if an implementation has been registered with Mvx.
                IFacebookInterface face;
                Mvx.TryResolve(out face);

                if (face != null)
                {
                    face.Logout();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, ex.ToString());
            }

            if (notify)
            {
                messenger.Publish(new LoggedInChangedMessage(this, false));
            }
        }

        public async Task<bool> LoginAsync(string name, string pwd)
        {
            // On a failed login the method returns the current LoggedIn value unchanged.
            TokenDto result = await restApi.Login(new UserCredentialsDto { Email = name, Password = pwd });

            if (result != null && !string.IsNullOrEmpty(result.Token))
            {
                // StoreUser saves whatever restApi.GetToken returns, not result.Token itself.
                FillUserData(name, result);

                var prof = await restApi.GetMyProfile();
				Profile = new UserProfile(prof);

				await LoadUserRoutesAsync();

                LoggedIn = true;

                // Notify everyone that logged in
                messenger.Publish(new LoggedInChangedMessage(this, LoggedIn));
                // Validate user routes
                ValidateUserRoutes().Forget();
            }

            return LoggedIn;
        }

        public async Task<bool> LoginSocialAsync(string accessToken)
        {
            TokenDto result = await restApi.LoginSocial(new SocialAuthDto() { SocialToken = accessToken });

            if (result != null && !string.IsNullOrEmpty(result.Token))
            {
                // The social token itself becomes the account name under which the account is
                // stored.
                FillUserData(accessToken, result);

                var prof = await restApi.GetMyProfile();
				Profile = new UserProfile(prof);

				await LoadUserRoutesAsync();

                LoggedIn = true;

                // Notify everyone that logged in
                messenger.Publish(new LoggedInChangedMessage(this, LoggedIn));
                // Validate user routes
                ValidateUserRoutes().Forget();

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Passing storeUser as false only sets AccountName without saving anything to account
        /// storage.
        /// </summary>
        private void FillUserData(string accountNameEmail, TokenDto token, bool storeUser = true)
        {
            AccountName = accountNameEmail;

            // store this user only if flag is true
            if (storeUser)
            {
                StoreUser();
            }
        }

        /// <summary>
        /// Returns false after logging any storage error instead of throwing it.
        /// </summary>
        private bool StoreUser()
        {
            try
            {
                Dictionary<string, string> user = new Dictionary<string, string>();
                user.Add(accessTokenStorageKey, restApi.GetToken());

                accountStorage.SaveAccount(AccountName, user);
            }
            catch (Exception e)
            {
                Logger.LogException(e);

                return false; // Error in transaction
            }

            return true;
        }

        public async Task<bool> RegisterUser(string name, string pwd, string pwdConfirm, bool needsNewsLetter)
        {
            return await restApi.SignUp(new UserCredentialsDto { Email = name, Password = pwd, PasswordConfirm = pwdConfirm, NeedsNewsLetter = needsNewsLetter });
        }

		public bool LoggedIn { get; set; }

		public async Task SaveProfileAsync()
		{
			await SaveUserRoutesAsync();
		}

        /// <summary>
        /// Only the local list and file change here; no API call is made.
        /// </summary>
        public async Task<UserRoute> AddRouteAsync(NewRouteDto routeDto, Track track)
        {
            var newRoute = new UserRoute(routeDto);

            Profile.Routes.Add(newRoute);

            await SaveUserRoutesAsync();

            NotifyRoutesChanged();
            return newRoute;
        }

        public async Task DeleteRouteAsync(UserRoute route)
        {
            // If the server call throws, the local list and file stay unchanged.
            await restApi.DeleteRoute(route.Id);

            Profile.Routes.Remove(route);
            await SaveUserRoutesAsync();

            NotifyRoutesChanged();
        }

        public async Task ChangeRouteAsync(UserRoute route)
        {
            // The server is updated first; the whole Profile.Routes list is then rewritten to the
            // file.
            await restApi.UpdateRoute(new NewRouteDto(route));

            await SaveUserRoutesAsync();

            NotifyRoutesChanged();
        }

        private void NotifyRoutesChanged()
        {
            messenger.Publish(new RoutesChangedMessage(this));
        }

		/// <summary>
		/// Replaces Profile.Routes with the list from the file; a null result or any error yields
		/// an empty list, so Routes is non-null afterwards.
		/// </summary>
		async Task LoadUserRoutesAsync()
        {
            try
			{
				UserProfile profile = Profile;

				profile.Routes = await storageService.LoadObjectAsync<List<UserRoute>>(UserPreferencesFilename);

				if (Profile.Routes == null)
				{
					Profile.Routes = new List<UserRoute>();
				}
			}
            catch (Exception ex)
            {
				Profile.Routes = new List<UserRoute>();
				Logger.LogException(ex);
			}
        }

        async Task SaveUserRoutesAsync()
        {
			// The whole list is written under UserPreferencesFilename, the same file Logout
			// deletes.
			await storageService.SaveObjectAsync(UserPreferencesFilename, Profile.Routes);
		}
	}
}
