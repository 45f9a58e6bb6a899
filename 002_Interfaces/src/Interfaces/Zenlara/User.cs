/*
 * Bridges commands named by a caller to the user side of ZenlaraBackend: login, registration,
 * payment data, tariffs, channel profiles, network details and form validation. Almost every
 * command method follows one pattern: it stores the error-handling parameters, converts the
 * callback and keeps it in _CallbackMethod, reads or changes backend state, writes its result
 * through SetVariableInDatabase or the Set...FromParameter helpers, and then invokes the callback.
 * Commands that contact the server hand a private completion method to the backend, which reads
 * the outcome later and invokes whatever _CallbackMethod holds at that moment.
 * VerifyZenlaraCommand is the separate checking path: it fills _ParameterDictionary and returns an
 * empty string when a command's parameter set fits, or a message otherwise.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;




namespace Interfaces.Zenlara 
{
	// -------------------------------------------------------------------
	// Class
	// -------------------------------------------------------------------
	public class User : ZenlaraIF 
	{
		private static Dictionary <string, int > rm;
		/// <summary>
		/// Runs Init and then records the type name, "User", in _ClassName.
		/// </summary>
		public User()
		{
			Init();
            _ClassName = typeof(User).Name;
		}

		/// <summary>
		/// Reads the backend's IsAuthenticated flag synchronously, stores it as the command's
		/// result and invokes the callback at once, with no server round trip.
		/// </summary>
		public void GetAuthentificationState(object callback,object errorHandlingParameters) 
		{
			SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);
			bool isAuthenticated = ZenlaraBackend.getInstance.User.IsAuthenticated;
			// save value in database
			SetVariableInDatabase(isAuthenticated);
            _CallbackMethod();
		}

        /// <summary>
        /// Same synchronous pattern as GetAuthentificationState, but the stored result is the
        /// backend's isRegistered flag.
        /// </summary>
        public void GetRegisteredState(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);
            bool isRegistered = ZenlaraBackend.getInstance.User.isRegistered;
            // save value in database
            SetVariableInDatabase(isRegistered);
            _CallbackMethod();
        }

        /// <summary>
        /// Same synchronous pattern, returning the backend user's isOnline flag.
        /// </summary>
        public void GetOnlineState(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);
            bool isOnline = ZenlaraBackend.getInstance.User.isOnline;
            // save value in database
            SetVariableInDatabase(isOnline);
            _CallbackMethod();
        }

        /// <summary>
        /// Only reads isUpToDate and logs it. Unlike the state getters above, it writes no result
        /// to the database, so the caller gets only the callback. When the flag is false, a fixed
        /// download page is opened through Application.OpenURL before the callback runs.
        /// </summary>
        public void CheckForUpdateAndNotify(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);
            bool isUpToDate = ZenlaraBackend.getInstance.User.isUpToDate;
            Debug.Log("isUptodate: " + isUpToDate);
            
            //Open URL if we are not up to date
            if (!isUpToDate)
            {
                Application.OpenURL("https://www.vendor.example/download/"); //open homepage for update
            }

            _CallbackMethod();
        }

		/// <summary>
		/// Starts an asynchronous login whose result is written later by LoginCallbackMethod. The
		/// offline check comes first, so nothing else in this method runs when the backend reports
		/// no connection.
		/// </summary>
		public void Login(object callback,object errorHandlingParameters) 
		{
			// first check whether the user is online
			if (ZenlaraBackend.getInstance.IsOnline == false) {
				// On the offline path the converted callback is called directly. It is not stored
				// in _CallbackMethod, SetErrorHandlingParameters is not called, and the error
				// message and the false result are written only after the callback has returned.
				ConvertCallback(callback)();

                SetStringFromParameter("errormessage", "Player is not online. Check your connection.");
				// save value in database
				SetVariableInDatabase(false);
				return;
			}

			// Settings are reloaded on every online login attempt, before the credentials are read
			// and the backend is called.
			ZenlaraInterface.Instance.LoadSettings ();

			// Marks the command as needing a network connection. This is set only on the online
			// path, after the offline check has already returned.
			_NeedsInternetConnectivity = true;
			SetErrorHandlingParameters(errorHandlingParameters);
            // _CallbackMethod must be set before the backend call, because LoginCallbackMethod
            // invokes whatever this field holds when the answer arrives. A second command started
            // in between replaces it.
            _CallbackMethod = ConvertCallback(callback);

            string username = GetStringFromParameter("username");
            string pw = GetStringFromParameter("password");
            
            // LoginCallbackMethod is passed as the completion. The login result is written there,
            // not here.
            ZenlaraBackend.getInstance.User.Login(username, pw, LoginCallbackMethod);
		}


        /// <summary>
        /// Completion for Login. The outcome is not passed in; it is read back from
        /// IsAuthenticated. The stored result is therefore whatever the backend's flag says when
        /// this runs.
        /// </summary>
        private void LoginCallbackMethod()
        {
            bool isAuthenticated = ZenlaraBackend.getInstance.User.IsAuthenticated;

            // save value in database
            SetVariableInDatabase(isAuthenticated);
            _CallbackMethod();
        }

		/// <summary>
		/// Logout is treated as synchronous: the backend call returns before IsAuthenticated is
		/// read. The stored result tells whether the user still counts as authenticated afterwards.
		/// </summary>
		public void Logout(object callback,object errorHandlingParameters) 
		{
			SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

			ZenlaraBackend.getInstance.User.Logout();

			bool isAuthenticated = ZenlaraBackend.getInstance.User.IsAuthenticated;

			// save value in database
			SetVariableInDatabase (isAuthenticated);
            _CallbackMethod();
		}

		/// <summary>
		/// Collects the registration form into a SortedList keyed by the backend's field names and
		/// sends it asynchronously, and RegisterCallbackMethod finishes the command. The offline
		/// branch behaves exactly as in Login.
		/// </summary>
		public void Register(object callback,object errorHandlingParameters) 
		{
            // first check whether the user is online
            if (ZenlaraBackend.getInstance.IsOnline == false)
            {
                ConvertCallback(callback)();

                SetStringFromParameter("errormessage", "Player is not online. Check your connection.");
                // save value in database
                SetVariableInDatabase(false);
                return;
            }

			_NeedsInternetConnectivity = true;
			SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);
		
			// prepare data
			SortedList registrationData = new SortedList();

            // Keys on the left are the backend field names, and values come from parameters with
            // similar names, e.g. parameter kundenNummer goes to key Kundennummer. SortedList.Add
            // throws on a duplicate key, so each key may be added only once.
            registrationData.Add("Kundennummer", GetStringFromParameter("kundenNummer"));
            registrationData.Add("Vorname", GetStringFromParameter("vorname"));
            registrationData.Add("Nachname", GetStringFromParameter("nachname"));

            // The anrede parameter carries a string-database key, which is resolved to its text
            // through StringDatabase before it is sent.
            registrationData.Add("Anrede", StringDatabase.getInstance.GetDatabaseString(GetStringFromParameter("anrede")));
            
            registrationData.Add("Strasse", GetStringFromParameter("strasse"));
            registrationData.Add("Wohnort", GetStringFromParameter("wohnort"));
            registrationData.Add("Emailadresse", GetStringFromParameter("emailAdresse"));
            registrationData.Add("Telefonnummer", GetStringFromParameter("telefonNummer"));
            registrationData.Add("Geburtsdatum", GetStringFromParameter("geburtsdatum"));
            registrationData.Add("Loginname", GetStringFromParameter("loginName"));

            Debug.Log("Kundennummer: " + GetStringFromParameter("kundenNummer"));
            Debug.Log("Loginname: " + GetStringFromParameter("loginName"));
            
			// The password sent is passwort unless newPasswort differs from the fixed literal
			// compared below, in which case newPasswort wins. For example, passwort "abcd" with
			// newPasswort "efgh" sends "efgh".
			string pw = GetStringFromParameter("passwort");
            string newPw = GetStringFromParameter("newPasswort");
            if (newPw != "xxxxx"){
                pw = newPw;
            }
            registrationData.Add("Passwort", pw);

            // Registration completes in RegisterCallbackMethod, which reads the backend's state
            // once the server has answered.
            ZenlaraBackend.getInstance.User.Register(registrationData, RegisterCallbackMethod);
		}

		/// <summary>
		/// Sends payment data for one of two methods, chosen by the paymentMethod parameter after
		/// its string-database prefix is removed. "$db.HZPaymentMethod.elv" becomes "elv" and sends
		/// IBAN and BIC, while "cc" sends the card fields. Any other value logs an error and
		/// invokes the callback without writing a result. Offline handling matches Login.
		/// </summary>
		public void SetPaymentData(object callback,object errorHandlingParameters) 
		{
            // first check whether the user is online
            if (ZenlaraBackend.getInstance.IsOnline == false)
            {
                ConvertCallback(callback)();

                SetStringFromParameter("errormessage", "Player is not online. Check your connection.");
                // save value in database
                SetVariableInDatabase(false);
                return;
            }

			_NeedsInternetConnectivity = true;
			SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);
		
			// prepare data
			SortedList paymentData = new SortedList();

			// Remove the string-database prefix
			string paymentMethod = GetStringFromParameter("paymentMethod").Replace("$db.HZPaymentMethod.", string.Empty);
			
			paymentData.Add("paymentMethod", paymentMethod);
			// For elv only IBAN and BIC are added; any card parameters the caller passed are
			// ignored.
			if (paymentMethod == "elv"){
				paymentData.Add("IBAN", GetStringFromParameter("IBAN"));
				paymentData.Add("BIC", GetStringFromParameter("BIC"));

                ZenlaraBackend.getInstance.User.SetPayment(paymentData, PaymentCallbackMethod);
			}
			else if (paymentMethod == "cc"){
				// The card type is reduced to one letter. Exactly "MasterCard" gives "M", and any
				// other value, including an empty one or a different casing, gives "V".
				if (GetStringFromParameter("CardType").Equals("MasterCard"))
                {
                    paymentData.Add("CardType", "M");
                }else
                {
                    paymentData.Add("CardType", "V");
                }
                paymentData.Add("CardHolder", GetStringFromParameter("CardHolder"));
                paymentData.Add("CardPan", GetStringFromParameter("CardPan"));
                paymentData.Add("CardExpireDate", GetStringFromParameter("CardExpireDate"));
                paymentData.Add("CardCVC", GetStringFromParameter("CardCVC"));


                ZenlaraBackend.getInstance.User.SetPayment(paymentData, PaymentCallbackMethod);
			}
            else{
                // There is no backend call and no SetVariableInDatabase on this path, so no result
                // is written before the callback.
                Debug.LogError("Unknown paymentMethod: " + paymentMethod);
                _CallbackMethod();
			}
		}

		/// <summary>
		/// Copies the backend's stored registration record into the same parameter names that
		/// Register reads, so a form can be refilled from it. customerId is converted with
		/// ToString, and the other fields are passed through as they are.
		/// </summary>
		public void GetRegistrationData(object callback,object errorHandlingParameters) 
		{
			SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);
		
			// prepare data
			ZenlaraUser.RegistrationData registrationData = ZenlaraBackend.getInstance.User.GetRegistrationData();

			SetStringFromParameter("kundenNummer", registrationData.customerId.ToString());
			SetStringFromParameter("vorname", registrationData.vorname);
			SetStringFromParameter("nachname", registrationData.nachname);
			
			SetStringFromParameter("anrede", registrationData.anrede);
			
			SetStringFromParameter("strasse", registrationData.strasse);
			SetStringFromParameter("wohnort", registrationData.wohnort);
			SetStringFromParameter("emailAdresse", registrationData.emailadresse);
			SetStringFromParameter("telefonNummer", registrationData.telefonnummer);
			SetStringFromParameter("geburtsdatum", registrationData.geburtsdatum);
			SetStringFromParameter("loginName", registrationData.loginname);
			SetStringFromParameter("passwort", registrationData.passwort);

            _CallbackMethod();
		}

		/// <summary>
		/// Copies stored payment data into output parameters. zahlungsart gets the
		/// "$db.HZPaymentMethod." prefix added, the reverse of the strip in SetPaymentData, so
		/// "elv" comes back as "$db.HZPaymentMethod.elv". The card number is written to
		/// TruncatedCardPan, and no CVC is returned.
		/// </summary>
		public void GetPaymentData(object callback,object errorHandlingParameters) 
		{
			SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);
		
			// prepare data
			ZenlaraUser.PaymentData paymentData = ZenlaraBackend.getInstance.User.GetPaymentData();
            paymentData.zahlungsart = "$db.HZPaymentMethod." + paymentData.zahlungsart;

			SetStringFromParameter("paymentMethod", paymentData.zahlungsart);
			SetStringFromParameter("IBAN", paymentData.iban);
			SetStringFromParameter("BIC", paymentData.bic);
			SetStringFromParameter("CardType", paymentData.kartentyp);
			SetStringFromParameter("TruncatedCardPan", paymentData.pan);
			SetStringFromParameter("CardHolder", paymentData.karteninhaber);
			SetStringFromParameter("CardExpireDate", paymentData.enddatum);

            _CallbackMethod();
		}

        /// <summary>
        /// Completion for Register. The success flag written is IsAuthenticated, so registration
        /// counts as successful only when the backend has authenticated the user by now. The
        /// backend's ErrorMessage is copied to errorMessage in both cases.
        /// </summary>
        private void RegisterCallbackMethod()
        {
            if (ZenlaraBackend.getInstance.User.IsAuthenticated)
            {
                Debug.Log("User authenticated. Registration success!");
            }else
            {
                Debug.Log("User not authenticated. Registration failed!");
            }
            bool isRegistered = ZenlaraBackend.getInstance.User.IsAuthenticated;
            SetVariableInDatabase(isRegistered);
            SetStringFromParameter("errorMessage", ZenlaraBackend.getInstance.User.ErrorMessage);
            _CallbackMethod();
        }

        /// <summary>
        /// Completion for SetPaymentData. SendPaymentData becomes the result, and the backend's
        /// ErrorMessage is copied to errorMessage whether or not sending worked.
        /// </summary>
        private void PaymentCallbackMethod()
        {
            bool paymentDataSent = ZenlaraBackend.getInstance.User.SendPaymentData;
            SetVariableInDatabase(paymentDataSent);
            SetStringFromParameter("errorMessage", ZenlaraBackend.getInstance.User.ErrorMessage);
            _CallbackMethod();
        }

        /// <summary>
        /// Asks the backend to send a password reset for the emailAdresse parameter.
        /// ResetUserPasswordCallbackMethod then writes PasswordHasBeenSent as the result. Offline
        /// handling matches Login.
        /// </summary>
        public void ResetUserPassword(object callback, object errorHandlingParamters)
        {
            
            // first check whether the user is online
            if (ZenlaraBackend.getInstance.IsOnline == false)
            {
                ConvertCallback(callback)();

                SetStringFromParameter("errormessage", "Player is not online. Check your connection.");
                // save value in database
                SetVariableInDatabase(false);
                return;
            }

			_NeedsInternetConnectivity = true;
			SetErrorHandlingParameters(errorHandlingParamters);
			
            _CallbackMethod = ConvertCallback(callback);

            string emailAdress = GetStringFromParameter("emailAdresse");

            ZenlaraBackend.getInstance.User.ResetUserPassword(emailAdress, ResetUserPasswordCallbackMethod);
        }

        /// <summary>
        /// Public completion for ResetUserPassword. It depends on _CallbackMethod having been set
        /// by that command before the backend answered.
        /// </summary>
        public void ResetUserPasswordCallbackMethod()
        {
            bool passwordHasBeenSent = ZenlaraBackend.getInstance.User.PasswordHasBeenSent;
            SetVariableInDatabase(passwordHasBeenSent);
            _CallbackMethod();
        }

		/// <summary>
		/// Returns the active profile name, formatted according to the optional format parameter. A
		/// null or empty name from the database falls back to "Live-TV". Only "Live-TV" is affected
		/// by formatting; custom profile names pass through unchanged.
		/// </summary>
		public void GetActiveProfile(object callback,object errorHandlingParamters)
		{
			SetErrorHandlingParameters(errorHandlingParamters);
			_CallbackMethod = ConvertCallback(callback);

			string activeProfile = ZenlaraBackend.getInstance.User.GetActiveProfileFromDB();
			
			if((activeProfile == null) || (activeProfile == string.Empty)){
				activeProfile = "Live-TV";
			}

			// check if the caller requested it in the database string db format
			string format = GetStringFromParameter("format");
			
			// An empty format or "localized" (in any case) resolves "$db.Live-TV" through
			// StringDatabase, giving the translated text. "withdbprefix" (in any case) returns
			// "$db.Live-TV" itself, and any other format returns plain "Live-TV". For example,
			// format "WithDbPrefix" with an empty stored name yields "$db.Live-TV".
			if((format == string.Empty) || format.ToLower().Equals("localized"))
			{
				// localize the profile if it is not a custom profile created by the user
				if(activeProfile.Equals("Live-TV")){
					activeProfile = StringDatabase.getInstance.GetDatabaseString("$db." + activeProfile);
				}
			}
			else if(format.ToLower().Equals("withdbprefix"))
			{
				// set it if the profile is a database-string and not a custom profile
				if(activeProfile.Equals("Live-TV"))
				{
					activeProfile =	"$db." + activeProfile; 
				}
			}
			
			SetVariableInDatabase(activeProfile);
			
			_CallbackMethod();
		}

        /// <summary>
        /// Returns one boolean chosen by the type parameter. isOnline, isAuthenticated, isUptodate
        /// and hasLiveTv each read the matching backend flag. An unknown type falls through to
        /// default and writes false.
        /// </summary>
        public void GetStatus(object callback, object errorHandlingParamters)
        {
            SetErrorHandlingParameters(errorHandlingParamters);
            _CallbackMethod = ConvertCallback(callback);

            string type = GetStringFromParameter("type");
            bool result = false;
            switch (type)
            {
                case "isOnline":
                    Debug.Log("isOnline: " + result);
                    result = ZenlaraBackend.getInstance.User.isOnline;
                    break;
                case "isRegistered":
                    Debug.Log("isRegistered: " + result);
                    result = true;
                    break;
                case "isAuthenticated":
                    Debug.Log("isAuthenticated: " + result);
                    result = ZenlaraBackend.getInstance.User.IsAuthenticated;
                    break;
                case "isUptodate":
                    result = ZenlaraBackend.getInstance.User.isUpToDate;
                    Debug.Log("isUptodate: " + result);
                    break;
                case "hasLiveTv":
                    result = ZenlaraBackend.getInstance.User.hasLiveTv;
                    break;
                default:
                    break;
            }

            SetVariableInDatabase(result);
            _CallbackMethod();
        }

		/// <summary>
		/// Returns the backend's MAC string through SetVariableInDatabase. GetIPv4, GetIPv6 and
		/// GetISATAP below follow the same synchronous pattern, each with its own backend getter.
		/// </summary>
		public void GetMAC(object callback,object errorHandlingParamters)
		{
			SetErrorHandlingParameters(errorHandlingParamters);
			_CallbackMethod = ConvertCallback(callback);
			
			string mac = ZenlaraBackend.getInstance.User.GetMAC();
			SetVariableInDatabase(mac);
			
			_CallbackMethod();
			
		}

		public void GetIPv4(object callback,object errorHandlingParamters)
		{
			SetErrorHandlingParameters(errorHandlingParamters);
			_CallbackMethod = ConvertCallback(callback);
			
			string ip = ZenlaraBackend.getInstance.User.GetIPv4();
			SetVariableInDatabase(ip);
			
			_CallbackMethod();
		}

		public void GetIPv6(object callback,object errorHandlingParamters)
		{
			SetErrorHandlingParameters(errorHandlingParamters);
			_CallbackMethod = ConvertCallback(callback);

			string ip = ZenlaraBackend.getInstance.User.GetIPv6();
			SetVariableInDatabase(ip);

			_CallbackMethod();
		}

		public void GetISATAP(object callback,object errorHandlingParamters)
		{
			SetErrorHandlingParameters(errorHandlingParamters);
			_CallbackMethod = ConvertCallback(callback);
			
			string ip = ZenlaraBackend.getInstance.User.GetISATAP();
			SetVariableInDatabase(ip);
			
			_CallbackMethod();
		}

		/// <summary>
		/// The language comes from StringDatabase's current language, not from the backend user.
		/// </summary>
		public void GetLanguage(object callback,object errorHandlingParamters)
		{
			SetErrorHandlingParameters(errorHandlingParamters);
			_CallbackMethod = ConvertCallback(callback);
			
			string language = StringDatabase.getInstance.getCurrentLanguage();
			SetVariableInDatabase(language);
			
			_CallbackMethod();
		}

		/// <summary>
		/// Stores the channel count of the active profile as an integer result, read synchronously
		/// from the backend.
		/// </summary>
		public void GetActiveProfileChannelCount(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);

			int count = ZenlaraBackend.getInstance.User.GetActiveProfileChannelCount();

			SetVariableInDatabase(count);
			_CallbackMethod();
		}

		/// <summary>
		/// Selects the profile to activate either by index or by name. A profileIndex of -1 means
		/// the profileName parameter is used; any other index is turned into a name by
		/// GetProfileNameByIndex. Verify_SetActiveProfile accepts exactly one of these two
		/// parameters, and no result is written.
		/// </summary>
		public void SetActiveProfile(object callback,object errorHandlingParamters)
		{
			SetErrorHandlingParameters(errorHandlingParamters);
			_CallbackMethod = ConvertCallback(callback);

			string profileName = string.Empty;

			int profileIndex = GetIntegerFromParameter("profileIndex");
			
			if(profileIndex == -1) {
				profileName = GetStringFromParameter("profileName");
			}else{
				profileName = ZenlaraBackend.getInstance.User.GetProfileNameByIndex(profileIndex);
			}

			ZenlaraBackend.getInstance.User.SetActiveProfile(profileName);

			_CallbackMethod();
		}

		/// <summary>
		/// Has the backend load the active profile. It takes no parameters and writes no result,
		/// only invoking the callback.
		/// </summary>
		public void LoadActiveProfile(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);

			ZenlaraBackend.getInstance.User.LoadActiveProfile();

			_CallbackMethod();
		}

		/// <summary>
		/// Has the backend save the active profile. Like LoadActiveProfile, it has no parameters
		/// and no result.
		/// </summary>
		public void SaveActiveProfile(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			
			ZenlaraBackend.getInstance.User.SaveActiveProfile();
			
			_CallbackMethod();
		}

		/// <summary>
		/// Has the backend set up the profiles, with no parameters and no result.
		/// </summary>
		public void InitializeProfiles(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			
			ZenlaraBackend.getInstance.User.InitializeProfiles();
			
			_CallbackMethod();

		}

		/// <summary>
		/// Moves a channel entry at currentPosition in the direction named by movement. Unlike most
		/// commands, the backend call runs first, and the error handling and callback are set up
		/// only afterwards, right before the callback is invoked.
		/// </summary>
		public void MoveChannelEntry(object callback,object errorHandlingParameters)
		{
			string movement = GetStringFromParameter("movement");
			int position = GetIntegerFromParameter("currentPosition");
		
			ZenlaraBackend.getInstance.User.MoveChannelEntry(position, movement);
			
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			_CallbackMethod();

		}

		/// <summary>
		/// Same order as MoveChannelEntry: the backend adds the channel at listIndex before the
		/// callback is prepared and called.
		/// </summary>
		public void AddChannel(object callback,object errorHandlingParameters)
		{
			int listIndex = GetIntegerFromParameter ("listIndex");
			ZenlaraBackend.getInstance.User.AddChannel (listIndex);

			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			_CallbackMethod();
		}

		/// <summary>
		/// Same order as MoveChannelEntry, removing the channel at index.
		/// </summary>
		public void RemoveChannel(object callback,object errorHandlingParameters)
		{
			int index = GetIntegerFromParameter("index");
			 ZenlaraBackend.getInstance.User.RemoveChannel (index);

			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			_CallbackMethod();

		}

		/// <summary>
		/// Same order as MoveChannelEntry: the profile named by profileName is created first. Name
		/// checks are done separately by ValidateProfile.
		/// </summary>
		public void CreateProfile(object callback, object errorHandlingParameters)
		{
			string profileName = GetStringFromParameter("profileName");
			ZenlaraBackend.getInstance.User.CreateProfile(profileName);
			
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			_CallbackMethod();

		}

		/// <summary>
		/// Same order as MoveChannelEntry: the active profile is deleted before the callback is
		/// prepared.
		/// </summary>
		public void DeleteActiveProfile(object callback, object errorHandlingParameters)
		{
			ZenlaraBackend.getInstance.User.DeleteActiveProfile();

			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			_CallbackMethod();
		}

		/// <summary>
		/// Looks up the name of the profile at profileIndex, the same lookup SetActiveProfile uses,
		/// and returns it. Here the result is written before the callback is set up.
		/// </summary>
		public void GetOriginalProfileName(object callback, object errorHandlingParameters)
		{
			int index = GetIntegerFromParameter("profileIndex");
			string originalName = ZenlaraBackend.getInstance.User.GetProfileNameByIndex(index);

			SetVariableInDatabase(originalName);
			
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			_CallbackMethod();
		}

		/// <summary>
		/// Checks a proposed profile name and writes valid together with an errorMessage text. The
		/// checks run in a fixed order and each failure overwrites errorMessage, so the last
		/// failing check decides the text: unknown database key, then a clash with an existing
		/// profile, then a clash with the active profile, then an empty name.
		/// </summary>
		public void ValidateProfile(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);

			bool valid = true;
			string errorMessage = string.Empty;
			
			string proposedProfileName = GetStringFromParameter("Profile");
			
			// unprefixed keeps the name exactly as the caller sent it, before any lookup, for the
			// active-profile comparisons further down.
			string unprefixed = proposedProfileName;

			// A name starting with "$db." is a string-database key. If the lookup returns the key
			// unchanged, the key counts as unknown and the name is rejected. Either way the name
			// continues as the looked-up text, so a key whose translation is "Sport" is checked
			// from here on as "Sport".
			if(proposedProfileName.StartsWith("$db.")){
				string localizedName = StringDatabase.getInstance.GetDatabaseString(proposedProfileName);
				if(proposedProfileName == localizedName){
					valid = false;
					errorMessage = StringDatabase.getInstance.GetDatabaseString("$db.PageNewProfileNotValid");
				}
				proposedProfileName = localizedName;
			}

			// prefixed is the text with "$db." added, so a stored profile kept as a database key
			// also counts as a clash. For example, a proposed "Live-TV" clashes with a stored
			// "$db.Live-TV".
			string prefixed = "$db." + proposedProfileName;

			List<string> profiles = ZenlaraBackend.getInstance.User.GetProfileNames();
			
			// The loop does not stop at the first match; a repeated match only writes the same
			// result again.
			foreach(string profile in profiles){
				if((proposedProfileName.Equals(profile)) || (prefixed.Equals(profile)))
				{
					valid = false;
					errorMessage = StringDatabase.getInstance.GetDatabaseString("$db.PageNewProfileProfileExists");
				}
			}

			//check active profile to reject duplicates of active profile name
			string activeProfile = ZenlaraBackend.getInstance.User.GetActiveProfileFromDB ();
			// The active profile is compared in two forms: as stored, and as its looked-up text
			// when it is a database key. Both forms are tested against the proposed text, its
			// prefixed form and the original input, six comparisons in all.
			string activeProfileUnprefixed = activeProfile;
			if (activeProfile.StartsWith ("$db.")) {
				activeProfileUnprefixed = StringDatabase.getInstance.GetDatabaseString (activeProfile);
			}
			if ((proposedProfileName.Equals (activeProfile))||(prefixed.Equals(activeProfile))||(unprefixed.Equals(activeProfile))
			|| (proposedProfileName.Equals (activeProfileUnprefixed))||(prefixed.Equals(activeProfileUnprefixed))||(unprefixed.Equals(activeProfileUnprefixed))) {
				valid = false;
				errorMessage = StringDatabase.getInstance.GetDatabaseString ("$db.PageNewProfileProfileExists");
			}
	
			//check empty
			if((proposedProfileName == string.Empty) || (proposedProfileName == null))
			{
				// This check runs last, so an empty name always reports the no-name message, even
				// if an earlier check also failed.
				valid = false;
				errorMessage = StringDatabase.getInstance.GetDatabaseString("$db.PageNewProfileNoProfileName");
			}
			
			SetStringFromParameter("errorMessage", errorMessage);
			SetVariableInDatabase(valid);
			_CallbackMethod();
		}

		//validate email data 
		public void ValidateEmailData(object callback,object errorHandlingParameters){

			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);

			string emailValue  = GetStringFromParameter("email");

			string errorMessage = string.Empty;
			bool valid = true;
			
			Regex rg = new Regex("^\\w+[\\w\\.]+@[a-z0-9\\-]+(\\.[a-z]+)+$");			
			
			if (!rg.IsMatch(emailValue))
			{
				valid = false;
				errorMessage = StringDatabase.getInstance.GetDatabaseString("$db.ValidateEmail");
			}

			SetStringFromParameter("errorMessage", errorMessage);
			SetVariableInDatabase(valid);
			_CallbackMethod();

			}

		/// <summary>
		/// Only checks that both fields are non-empty. The login check runs second, so when both
		/// are empty the login-name message is the one reported.
		/// </summary>
		public void ValidateLoginData(object callback,object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);

			string passwordName  = GetStringFromParameter("PasswordName");
			string loginName = GetStringFromParameter("LoginName");

			bool valid = true;
			string errorMessage = string.Empty;

			//check password length
			if (passwordName.Length == 0) {
				errorMessage= StringDatabase.getInstance.GetDatabaseString("$db.ValidatePasswordName");
				valid = false;
			}
			
			if (loginName.Length == 0) {
				errorMessage= StringDatabase.getInstance.GetDatabaseString("$db.ValidateLoginName");
				valid = false;
			}

			SetStringFromParameter("errorMessage", errorMessage);
			SetVariableInDatabase(valid);
			_CallbackMethod();
		}

		/// <summary>
		/// Validates the registration form fields and writes valid plus an error text. Every check
		/// runs, and each failure overwrites the text, so only the last failing field in the order
		/// below is reported. For example, an empty first name together with a bad phone number
		/// reports the phone message. The text goes to the lowercase errormessage key, which is the
		/// key Verify_ValidateRegistrationData requires.
		/// </summary>
		public void ValidateRegistrationData(object callback,object errorHandlingParameters) 
		{
			SetErrorHandlingParameters (errorHandlingParameters);
			_CallbackMethod = ConvertCallback (callback);

			string firstname = GetStringFromParameter ("firstname");
			string lastname = GetStringFromParameter ("lastname");
			string street = GetStringFromParameter ("street");
			string location = GetStringFromParameter ("location");
			string email = GetStringFromParameter ("email");
			string phonenumber = GetStringFromParameter ("phonenumber");
			string birthday = GetStringFromParameter ("birthday");
			string password = GetStringFromParameter ("password");
			string loginname = GetStringFromParameter ("loginname");

			bool valid = true;
			string errorMessage = string.Empty;

			// check whether firstname,lastname are not empty
			if (firstname.Length == 0) {
				errorMessage = StringDatabase.getInstance.GetDatabaseString ("$db.ValidateFirstName");
				valid = false;
			}

			if (loginname.Length == 0) {
				errorMessage = StringDatabase.getInstance.GetDatabaseString ("$db.ValidateLoginName");
				valid = false;
			}
			
			if (lastname.Length == 0) {
				errorMessage = StringDatabase.getInstance.GetDatabaseString ("$db.ValidatelastName");
				valid = false;
			}

			//check password
			if (password.Length< 4) {
					// Passwords shorter than four characters are rejected: "abc" fails and "abcd"
					// passes. There is no upper limit.
					errorMessage = StringDatabase.getInstance.GetDatabaseString("$db.ValidatePasswordName");
				valid = false;
			}
		
			//regex rules for validation
			Regex rg;
			Match mt;

			// check whether Street + No. is not empty, Street may contain letters and spaces
			rg = new Regex("[-.A-Za-zÄÖÜäöüß ]+");
			// The pattern has no ^ or $ and Match is used, so the street passes if any letter,
			// space, dot or hyphen appears anywhere in it. "Hauptstraße 5" and even "5a" pass;
			// only strings without such a character, such as "12" or an empty string, fail.
			mt =rg.Match(street);
			if (!mt.Success) {
				valid = false;
				errorMessage = StringDatabase.getInstance.GetDatabaseString("$db.ValidatestreetNo");
			}
			
			//check form of the location string
			rg = new Regex("[0-9]{5} [-.A-Za-zÄÖÜäöüß ]+");
			// This pattern is also unanchored: somewhere in the string there must be five digits,
			// a single space, and then letters, spaces, dots or hyphens. "12345 Berlin" passes,
			// while "1234 Berlin" and "12345Berlin" fail.
			mt = rg.Match(location);
			if (!mt.Success) {
				valid = false;
				errorMessage = StringDatabase.getInstance.GetDatabaseString("$db.ValidateLocation");
			}
			
			// check email
			rg = new Regex("^[\\w]+[\\w\\.\\-]*@[a-z0-9\\-]+(\\.[a-z]+)+$");		
			if (!rg.IsMatch(email)) {
				valid = false;
				errorMessage = StringDatabase.getInstance.GetDatabaseString("$db.ValidateEmail");
			}
			
			//check form of the phonenumber string
			rg = new Regex("^[0-9]+[\\.\\-\\s]?[0-9]+$");		
			// The number must be digits, then at most one dot, hyphen or whitespace, then digits,
			// so it needs at least two digits overall. "030-1234567" passes, while "030 123 4567"
			// and "+49301234" fail.
			if (!rg.IsMatch(phonenumber)) {
				valid = false;
				errorMessage = StringDatabase.getInstance.GetDatabaseString("$db.ValidatephoneNumber");
			}

			// check date format
			DateTime value;
			// The birthday must be an exact date with a four-digit year, month and day, in
			// invariant culture. "1990-02-28" passes, while "28.02.1990" and the nonexistent
			// "1990-02-30" fail.
			if (!DateTime.TryParseExact(birthday, "yyyy-MM-dd", CultureInfo.InvariantCulture,
			                            DateTimeStyles.None, out value)) {
				valid = false;
				errorMessage = StringDatabase.getInstance.GetDatabaseString("$db.Validatebirthday");
			}

			SetStringFromParameter ("errormessage", errorMessage);
			SetVariableInDatabase(valid);
			_CallbackMethod();
		}


		/// <summary>
		/// Checks the fields of the chosen payment method. The method is the text after the last
		/// dot of paymentMethod, so both "elv" and "$db.HZPaymentMethod.elv" select the IBAN/BIC
		/// checks, and "cc" selects the card checks. Any other value is rejected with a general
		/// payment error. As in the other validators, the last failing check writes the error text.
		/// </summary>
		public void ValidatePaymentData(object callback,object errorHandlingParameters) 
		{
			SetErrorHandlingParameters (errorHandlingParameters);
			_CallbackMethod = ConvertCallback (callback);
			
			string errorMessage = string.Empty; 
			bool valid = true;

			string paymentMethod = GetStringFromParameter("paymentMethod");
			// Split on '.' always yields at least one element, so temp[temp.Length-1] is the whole
			// string when it contains no dot.
			string [] temp = paymentMethod.Split('.');
			paymentMethod = temp[temp.Length-1];
		
			if (paymentMethod.Equals("elv")){
				string iban = GetStringFromParameter("IBAN");
				string bic = GetStringFromParameter("BIC");

				//IBAN is max length 34 and is built out of countryCode with length=2, subCode length=2 and remaining string contains only
				//alphanumeric characters
				Regex regexIban = new Regex ("^[A-Z]{2}[0-9]{2}[0-9a-zA-Z]{1,30}$");
				// The pattern accepts 5 to 34 characters: two uppercase letters, two digits, then
				// 1 to 30 letters or digits. "AB12XYZ789" passes, while lowercase country letters
				// or spaces inside the value fail.
				if(!regexIban.IsMatch(iban))
				{
					errorMessage = StringDatabase.getInstance.GetDatabaseString("$db.ValidateIBAN");
					valid = false;
				}
				
				Regex regexBic = new Regex ("^[A-Z0-9]{8,11}$");
				// Eight to eleven uppercase letters or digits. "ABCDEFGH" passes, and a lowercase
				// BIC fails.
				if(!regexBic.IsMatch(bic))
				{
					errorMessage = StringDatabase.getInstance.GetDatabaseString("$db.ValidateBIC");
					valid = false;
				}
				
			}else if(paymentMethod.Equals("cc"))
			{
				string cardholder = GetStringFromParameter("CardHolder");
				string pan = GetStringFromParameter("CardPan");
				string cardexpdate = GetStringFromParameter("CardExpireDate");
				string cardcvc = GetStringFromParameter("CardCVC");
				// The holder must be at least two words separated by single whitespace, matched
				// without regard to case. Words use the letters a to z plus ä, ö and ü, and may
				// have hyphenated parts. "Anna Maria-Lena" passes, a single name such as "Anna"
				// fails, and ß is not in the letter set.
				string regex = @"^(([a-zäöü]+(\-[a-zäüö]+)?)\s)+([a-zäöü]+((\-[a-zäöü]+)?)+)$"; 
				if(!Regex.IsMatch(cardholder, regex, RegexOptions.IgnoreCase))
				{
					errorMessage = StringDatabase.getInstance.GetDatabaseString("$db.ValidateCardHolder");
					valid = false;
				}
				
				Regex regexPan = new Regex ("^[0-9]{16}$");
				// The card number must be exactly 16 digits with no spaces; 15- or 19-digit
				// numbers fail.
				if(!regexPan.IsMatch(pan))
				{
					errorMessage = StringDatabase.getInstance.GetDatabaseString("$db.ValidateCardNumber");
					valid = false;
				}
				
				DateTime value;
				// The expiry date is expected as a two-digit year followed by a two-digit month,
				// e.g. "2612".
				if (!DateTime.TryParseExact(cardexpdate, "yyMM", CultureInfo.InvariantCulture,
				                            DateTimeStyles.None, out value)) 
				{
					valid = true;
					errorMessage = StringDatabase.getInstance.GetDatabaseString("$db.ValidateCardExpireDate");
				}
				
				Regex regexCardCvc = new Regex ("^[0-9]{3}$");
				// The CVC must be exactly three digits, so a four-digit code fails.
				if(!regexCardCvc.IsMatch(cardcvc))
				{
					errorMessage = StringDatabase.getInstance.GetDatabaseString("$db.ValidateCardCVC");
					valid = false;
				}
				
				
			} else {
				errorMessage = StringDatabase.getInstance.GetDatabaseString("$db.ValidatePaymentError");
				
				valid = false;
			}
			SetStringFromParameter ("errorMessage", errorMessage);
			SetVariableInDatabase(valid);
			_CallbackMethod();
		}

		/// <summary>
		/// Reports true only when all eight data models on ZenlaraInterface.Instance report
		/// DataBaseReady. There is no early exit, so every DataBaseReady call runs even after one
		/// has returned false.
		/// </summary>
		public void GetDataBaseReady(object callback,object errorHandlingParameters)
		{
			bool ready = true;

			SetErrorHandlingParameters (errorHandlingParameters);
			_CallbackMethod = ConvertCallback (callback);
			
			if (!ZenlaraInterface.Instance.channelDataModel.DataBaseReady()) 
			{
				ready = false;
			};
			if (!ZenlaraInterface.Instance.localStorage.DataBaseReady()) 
			{
				ready = false;
			};
			if (!ZenlaraInterface.Instance.msServerGroup.DataBaseReady()) 
			{
				ready = false;
			};
			if (!ZenlaraInterface.Instance.recorderDataModel.DataBaseReady()) 
			{
				ready = false;
			};
			if (!ZenlaraInterface.Instance.registrationFrameBusinessLogic.DataBaseReady()) 
			{
				ready = false;
			};
			if (!ZenlaraInterface.Instance.tariffOptionModel.DataBaseReady()) 
			{
				ready = false;
			};
			if (!ZenlaraInterface.Instance.tariffPacketModel.DataBaseReady()) 
			{
				ready = false;
			}
			if (!ZenlaraInterface.Instance.epgDataModel.DataBaseReady()) 
			{
				ready = false;
			}
		
			SetVariableInDatabase(ready);
			_CallbackMethod();
		}

		/// <summary>
		/// Only localStorage is asked whether its database has been created.
		/// </summary>
		public void GetDataBaseCreated(object callback,object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			
			bool databaseCreated = ZenlaraInterface.Instance.localStorage.DataBaseCreated();
			
			SetVariableInDatabase(databaseCreated);
			_CallbackMethod();
		}

		//number of tariffs that will be shown in the webpage
		public void GetTarifCount(object callback,object errorHandlingParameters) 
		{
			// The count goes to the numEntries integer parameter rather than through
			// SetVariableInDatabase, which matches what Verify_GetTarifCountCommand expects.
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			
			int count = ZenlaraBackend.getInstance.User.GetNumberOfTarifs();

			SetIntegerFromParameter("numEntries", count);
			_CallbackMethod();
		}

		/// <summary>
		/// Fills the tariff output parameters for the tarifId parameter. The name and speed texts
		/// are looked up as "$db.&lt;tariffName&gt;.name" and "$db.&lt;tariffName&gt;.speed" before
		/// exists is checked. The output fields are written only when the tariff exists, and exists
		/// itself becomes the result.
		/// </summary>
		public void GetTarifData(object callback,object errorHandlingParameters) 
		{
			SetErrorHandlingParameters (errorHandlingParameters);
			_CallbackMethod = ConvertCallback (callback);

			int id = GetIntegerFromParameter ("tarifId");
			bool exists;
			ZenlaraUser.TariffData tarifdata = ZenlaraBackend.getInstance.User.GetTarifInfos(id, out exists);

			string name = StringDatabase.getInstance.GetDatabaseString("$db."+ tarifdata.tariffName +".name");
			string speed = StringDatabase.getInstance.GetDatabaseString("$db."+ tarifdata.tariffName +".speed");
			if (exists) 
			{
				SetIntegerFromParameter ("tarifId", tarifdata.tariffId);
				SetStringFromParameter("tarifName", name);
				SetStringFromParameter("speicher", tarifdata.speicher);
				SetStringFromParameter("recorder", tarifdata.recorder);
				SetStringFromParameter("speed", speed);
				SetStringFromParameter("instantDownload", tarifdata.instantDownload);
				SetStringFromParameter("minDuration", tarifdata.minDuration);
				SetStringFromParameter("pricePerDay", tarifdata.pricePerDay);
				SetStringFromParameter("channelPackage", tarifdata.channelPackage);
				SetStringFromParameter("bannerAds", tarifdata.bannerAds);
				SetStringFromParameter("filmAds", tarifdata.filmAds);
				SetStringFromParameter("channelCount", tarifdata.channelCount.ToString ());
				// bookedTariffId is filled from GetCurrentTariffPacket, while the date comparison
				// below uses the backend's bookedTariffId property.
				SetIntegerFromParameter("bookedTariffId", ZenlaraBackend.getInstance.User.GetCurrentTariffPacket());

				// Only the booked tariff gets the real booking date; every other tariff gets "-".
				// For example, with tariff 3 booked, asking for 3 gives the date and asking for 5
				// gives "-".
				if (id == ZenlaraBackend.getInstance.User.bookedTariffId){
					SetStringFromParameter("bookedTariffDate", ZenlaraBackend.getInstance.User.bookedTariffDate);
				}else{
					SetStringFromParameter("bookedTariffDate", "-");
				}
			}

			SetVariableInDatabase(exists);
			_CallbackMethod();
		}
		
		/// <summary>
		/// Sends the chosen tarifId to the backend in a SortedList, and
		/// SendCurrentTariffPacketCallbackMethod finishes the command. This command sets the
		/// callback before the error-handling parameters and has no offline check.
		/// </summary>
		public void SendCurrentTariffPacket(object callback,object errorHandlingParameters) 
		{
			_CallbackMethod = ConvertCallback (callback);
			SetErrorHandlingParameters (errorHandlingParameters);
		
			SortedList tariffData = new SortedList();
			int tarifId = GetIntegerFromParameter("tarifId");
			tariffData.Add ("tarifId", tarifId);

            ZenlaraBackend.getInstance.User.SendCurrentTariffPacket(tariffData, SendCurrentTariffPacketCallbackMethod);
		}
        /// <summary>
        /// Completion for SendCurrentTariffPacket. The result is tariffIdSent as reported by the
        /// backend. errorMessage starts as the backend's ErrorMessage and may be replaced by two
        /// local checks, with the later one winning.
        /// </summary>
        public void SendCurrentTariffPacketCallbackMethod()
        {
            bool tariffIdSent = ZenlaraBackend.getInstance.User.tariffIdSent;

            string errorText = ZenlaraBackend.getInstance.User.ErrorMessage;
            ZenlaraUser.TariffData tarifdataOld;
            ZenlaraUser.TariffData tarifdataNew;
            bool found;

            // tarifdataOld is the currently booked tariff and tarifdataNew is the requested one.
            // tarifId is read from the parameters again here, after the backend has answered.
            // found is overwritten by the second lookup and not used after it.
            tarifdataOld = ZenlaraBackend.getInstance.User.GetTarifInfos(ZenlaraBackend.getInstance.User.GetCurrentTariffPacket(), out found);
            int tarifId = GetIntegerFromParameter("tarifId");
            tarifdataNew = ZenlaraBackend.getInstance.User.GetTarifInfos(tarifId, out found);
            string minDuration = tarifdataOld.minDuration;
            // Minimum-duration check: the time since bookedTariffDate, measured against
            // CurrentServerTime, is compared with the old tariff's minDuration parsed as a
            // TimeSpan. With minDuration "30.00:00:00" (30 days) and a booking made 10 days ago,
            // 10 < 30, so ErrorMinExpireDate is reported. DateTime.Parse and TimeSpan.Parse throw
            // if these strings cannot be parsed.
            DateTime bookedTariffDate = DateTime.Parse(ZenlaraBackend.getInstance.User.bookedTariffDate);
            TimeSpan bookedTariffDuration = ZenlaraBackend.getInstance.User.CurrentServerTime.Subtract(bookedTariffDate);
            if (bookedTariffDuration < TimeSpan.Parse(minDuration))
            {
                errorText = StringDatabase.getInstance.GetDatabaseString("$db.ErrorMinExpireDate");
            }

            string paymentIban = ZenlaraBackend.getInstance.User.GetPaymentData().iban;
            string paymentCardHolder = ZenlaraBackend.getInstance.User.GetPaymentData().karteninhaber;
            // pricePerDay must be an integer string, because int.Parse throws otherwise. When no
            // IBAN and no card holder are stored and the new tariff costs more than 0 per day,
            // ErrorNoPaymentMethod replaces any earlier text. A tariff with a price of 0 never
            // triggers this check.
            int pricePerDay = int.Parse(tarifdataNew.pricePerDay);
            if (paymentCardHolder == string.Empty && paymentIban == string.Empty && pricePerDay > 0)
            {
                errorText = StringDatabase.getInstance.GetDatabaseString("$db.ErrorNoPaymentMethod");
            }
            // Neither check changes the boolean result; they only change the message.
            SetVariableInDatabase(tariffIdSent);
            SetStringFromParameter("errorMessage", errorText);
            _CallbackMethod();
        }

        /// <summary>
        /// Checks a command before it runs. The parameters are converted into _ParameterDictionary,
        /// and the command name picks a verifier. Every verifier returns an empty string when the
        /// parameter set fits and otherwise a message describing the first problem it finds.
        /// Unknown names go to HandleCommandNotKnown.
        /// </summary>
        public string VerifyZenlaraCommand(object methodName, object parameters)
		{
			string commandName = (string)methodName;
			
			// _ParameterDictionary is shared instance state: each call replaces it, and all the
			// verifiers below read it.
			_ParameterDictionary = ConvertParameters(parameters);

			string retVal = string.Empty;
			
			// Dispatch command to verifier
			switch (commandName) {
			case "SendCurrentTariffPacket":
				retVal = Verifiy_SendCurrentTariffPacket(commandName);
				break;
			case "GetAuthentificationState":
				retVal = Verifiy_GetAuthentificationStateCommand(commandName);
				break;
			case "Login":
				retVal = Verify_LoginCommand(commandName);
				break;
			case "Logout":
				retVal = Verify_LogoutCommand(commandName);
				break;	
			case "Register":
				retVal = Verify_RegisterCommand(commandName);
				break;	
			case "GetRegistrationData":
				retVal = Verify_GetRegistrationDataCommand(commandName);
				break;	
			case "GetPaymentData":
				retVal = Verify_GetPaymentDataCommand(commandName);
				break;
			case "SetPaymentData":
				retVal = Verify_SetPaymentDataCommand(commandName);
				break;
			case "GetTarifCount":
				retVal = Verify_GetTarifCountCommand(commandName);
				break;
			case "GetTarifData":
				retVal = Verify_GetTarifDataCommand(commandName);
				break;
			case "ResetUserPassword":
				retVal = Verify_ResetUserPassword(commandName);
				break;
			case "GetActiveProfile":
				retVal = Verify_GetActiveProfile(commandName);
				break;
			case "SetActiveProfile":
				retVal = Verify_SetActiveProfile(commandName);
				break;
			case "GetMAC":
				retVal = Verify_GetMAC(commandName);
				break;
			case "GetIPv4":
				retVal = Verify_GetIPv4(commandName);
				break;
			case "GetIPv6":
				retVal = Verify_GetIPv6(commandName);
				break;
			case "GetISATAP":
				retVal = Verify_GetISATAP(commandName);
				break;
			case "GetStatus":
				retVal = Verify_GetStatus(commandName);
				break;
			case "GetLanguage":
				retVal = Verify_GetLanguage(commandName);
				break;
			case "LoadActiveProfile":
				retVal = Verify_LoadActiveProfile(commandName);
				break;
			case "SaveActiveProfile":
				retVal = Verify_SaveActiveProfile(commandName);
				break;
			case "InitializeProfiles":
				retVal = Verify_InitializeProfiles(commandName);
				break;
			case "MoveChannelEntry":
				retVal = Verify_MoveChannelEntry(commandName);
				break;
			case "AddChannel":
				retVal = Verify_AddChannel(commandName);
				break;
			case "RemoveChannel":
				retVal = Verify_RemoveChannel(commandName);
				break;
			case "CreateProfile":
				retVal = Verify_CreateProfile(commandName);
				break;
			case "DeleteActiveProfile":
				retVal = Verify_DeleteActiveProfile(commandName);
				break;
			case "GetActiveProfileChannelCount":
				retVal = Verify_GetActiveProfileChannelCount(commandName);
				break;
			case "GetOriginalProfileName":
				retVal = Verify_GetOriginalProfileName(commandName);
				break;
			case "ValidateRegistrationData":
				retVal = Verify_ValidateRegistrationData(commandName);
				break;
			case "ValidatePaymentData":
				retVal = Verify_ValidatePaymentData(commandName);
				break;
			case "GetSmartstreamAd":
				retVal = Verify_GetSmartstreamAd(commandName);
				break;
			case "ValidateLoginData":
				retVal = Verify_ValidateLoginData(commandName);
				break;
			case "ValidateEmailData":
				retVal = Verify_ValidateEmailData(commandName);
				break;
			case "GetDataBaseReady":
				retVal = Verify_GetDataBaseReady(commandName);
				break;
			case "GetDataBaseCreated":
				retVal = Verify_GetDataBaseCreated(commandName);
				break;
			case "ValidateProfile":
				retVal = Verify_ValidateProfile(commandName);
				break;
            case "GetRegisteredState":
                retVal = Verify_GetRegisteredStateCommand(commandName);
                break;
            case "GetOnlineState":
                retVal = Verify_GetOnlineStateCommand(commandName);
                break;
            case "CheckForUpdateAndNotify":
                retVal = Verify_CheckForUpdateAndNotifyCommand(commandName);
                break;
			default:
				retVal = HandleCommandNotKnown(commandName);
				break;
			}
			
			return retVal;
		}

        /// <summary>
        /// Every verifier has the same shape. The parameter count is checked first, so an extra or
        /// missing parameter is reported before any name check; then each required name is checked
        /// in turn, and the first missing one is reported. Here exactly one parameter, returnValue,
        /// is required.
        /// </summary>
        private string Verify_GetRegisteredStateCommand(string commandName)
        {
            string retVal = string.Empty;

            if (_ParameterDictionary.Count != 1) { retVal = "Command: " + commandName + " doesn't have the correct number of parameters. Expected parameters is: 'returnValue'."; }
            else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName + " is missing the required parameter: 'returnValue'."; }

            return retVal;
        }

        /// <summary>
        /// Same single returnValue check as Verify_GetRegisteredStateCommand.
        /// </summary>
        private string Verify_GetOnlineStateCommand(string commandName)
        {
            string retVal = string.Empty;

            if (_ParameterDictionary.Count != 1) { retVal = "Command: " + commandName + " doesn't have the correct number of parameters. Expected parameters is: 'returnValue'."; }
            else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName + " is missing the required parameter: 'returnValue'."; }

            return retVal;
        }

        /// <summary>
        /// Same single returnValue check.
        /// </summary>
        private string Verify_CheckForUpdateAndNotifyCommand(string commandName)
        {
            string retVal = string.Empty;

            if (_ParameterDictionary.Count != 1) { retVal = "Command: " + commandName + " doesn't have the correct number of parameters. Expected parameters is: 'returnValue'."; }
            else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName + " is missing the required parameter: 'returnValue'."; }

            return retVal;
        }

		private string Verifiy_GetAuthentificationStateCommand (string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 1) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameters. Expected parameters is: 'returnValue'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'returnValue'."; }
			
			return retVal;
		}

		/// <summary>
		/// Requires exactly username, password and returnValue. Three parameters under other names
		/// pass the count but fail on the first missing name.
		/// </summary>
		private string Verify_LoginCommand (string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 3) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameters. Expected parameters is: 'username', 'password', 'returnValue'."; }
			else if (!_ParameterDictionary.ContainsKey("username")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'username'."; }
			else if (!_ParameterDictionary.ContainsKey("password")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'password'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'returnValue'."; }
			
			return retVal;
		}

		private string Verify_LogoutCommand (string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 1) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameters. Expected parameters is: 'returnValue'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'returnValue'."; }
			
			return retVal;
		}

		/// <summary>
		/// Requires exactly 14 parameters. newPasswort is part of the count but is not checked by
		/// name, while the other thirteen names are.
		/// </summary>
		private string Verify_RegisterCommand (string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 14) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameters. Expected parameters is: 'kundenNummer', 'vorname', 'nachname', 'anrede', 'strasse', 'wohnort', 'emailAdresse', 'telefonnummer', 'geburtsdatum', 'loginName', 'passwort', 'newPasswort', 'errorMessage', 'returnValue'."; }
			else if (!_ParameterDictionary.ContainsKey("kundenNummer")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'kundenNumer'."; }
			else if (!_ParameterDictionary.ContainsKey("vorname")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'vorname'."; }
			else if (!_ParameterDictionary.ContainsKey("nachname")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'nachname'."; }
			else if (!_ParameterDictionary.ContainsKey("anrede")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'anrede'."; }
			else if (!_ParameterDictionary.ContainsKey("strasse")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'strasse'."; }
			else if (!_ParameterDictionary.ContainsKey("wohnort")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'wohnort'."; }
			else if (!_ParameterDictionary.ContainsKey("emailAdresse")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'emailAdresse'."; }
			else if (!_ParameterDictionary.ContainsKey("telefonNummer")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'telefonNummer'."; }
			else if (!_ParameterDictionary.ContainsKey("geburtsdatum")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'geburtsdatum'."; }
			else if (!_ParameterDictionary.ContainsKey("loginName")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'loginName'."; }
			else if (!_ParameterDictionary.ContainsKey("passwort")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'passwort'."; }
			else if (!_ParameterDictionary.ContainsKey("errorMessage")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'errorMessage'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'returnValue'."; }
			
			return retVal;
		}

		/// <summary>
		/// Requires eleven parameters, the same names that GetRegistrationData writes.
		/// </summary>
		private string Verify_GetRegistrationDataCommand (string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 11) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameters. Expected parameters is: 'kundenNummer', 'vorname', 'nachname', 'anrede', 'strasse', 'wohnort', 'emailAdresse', 'telefonnummer', 'geburtsdatum', 'loginName', 'passwort'."; }
			else if (!_ParameterDictionary.ContainsKey("kundenNummer")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'kundenNumer'."; }
			else if (!_ParameterDictionary.ContainsKey("vorname")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'vorname'."; }
			else if (!_ParameterDictionary.ContainsKey("nachname")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'nachname'."; }
			else if (!_ParameterDictionary.ContainsKey("anrede")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'anrede'."; }
			else if (!_ParameterDictionary.ContainsKey("strasse")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'strasse'."; }
			else if (!_ParameterDictionary.ContainsKey("wohnort")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'wohnort'."; }
			else if (!_ParameterDictionary.ContainsKey("emailAdresse")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'emailAdresse'."; }
			else if (!_ParameterDictionary.ContainsKey("telefonNummer")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'telefonNummer'."; }
			else if (!_ParameterDictionary.ContainsKey("geburtsdatum")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'geburtsdatum'."; }
			else if (!_ParameterDictionary.ContainsKey("loginName")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'loginName'."; }
			else if (!_ParameterDictionary.ContainsKey("passwort")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'passwort'."; }
			
			return retVal;
		}

		/// <summary>
		/// Requires the seven output names that GetPaymentData writes.
		/// </summary>
		private string Verify_GetPaymentDataCommand (string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 7) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameters. Expected parameters is: 'paymentMethod', 'IBAN', 'BIC', 'CardType', 'TruncatedCardPan', 'CardHolder', 'CardExpireDate', "; }
			else if (!_ParameterDictionary.ContainsKey("paymentMethod")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'paymentMethod'."; }
			else if (!_ParameterDictionary.ContainsKey("IBAN")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'IBAN'."; }
			else if (!_ParameterDictionary.ContainsKey("BIC")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'BIC'."; }
			else if (!_ParameterDictionary.ContainsKey("CardType")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'CardType'."; }
			else if (!_ParameterDictionary.ContainsKey("TruncatedCardPan")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'TruncatedCardPan'."; }
			else if (!_ParameterDictionary.ContainsKey("CardHolder")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'CardHolder'."; }
			else if (!_ParameterDictionary.ContainsKey("CardExpireDate")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'CardExpireDate'."; }
			
			return retVal;
		}
		
		/// <summary>
		/// Requires ten names. Both the IBAN/BIC fields and the card fields are needed, whichever
		/// method is chosen, plus errorMessage and returnValue.
		/// </summary>
		private string Verify_SetPaymentDataCommand (string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 10) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameters. Expected parameters is: 'paymentMethod', 'IBAN', 'BIC', 'CardType', 'CardPan', 'CardHolder', 'CardExpireDate', 'CardCVC', 'returnValue', 'errorMessage' "; }
			else if (!_ParameterDictionary.ContainsKey("paymentMethod")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'paymentMethod'."; }
			else if (!_ParameterDictionary.ContainsKey("IBAN")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'IBAN'."; }
			else if (!_ParameterDictionary.ContainsKey("BIC")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'BIC'."; }
			else if (!_ParameterDictionary.ContainsKey("CardType")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'CardType'."; }
			else if (!_ParameterDictionary.ContainsKey("CardPan")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'CardPan'."; }
			else if (!_ParameterDictionary.ContainsKey("CardHolder")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'CardHolder'."; }
			else if (!_ParameterDictionary.ContainsKey("CardExpireDate")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'CardExpireDate'."; }
			else if (!_ParameterDictionary.ContainsKey("CardCVC")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'CardCVC'."; }
			else if (!_ParameterDictionary.ContainsKey("errorMessage")) { retVal = "Command: " + commandName + " is missing the required parameter: 'errorMessage'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName+ " is missing required parameter: 'returnValue'."; }
			
			return retVal;
		}
		
		private string Verify_GetTarifCountCommand (string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 1) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameters. Expected parameters is: 'numEntries', "; }
			else if (!_ParameterDictionary.ContainsKey("numEntries")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'numEntries'."; }
			
			return retVal;
		}
		
		/// <summary>
		/// Requires fifteen parameters. tarifId is part of the count, and the other fourteen names
		/// are checked individually.
		/// </summary>
		private string Verify_GetTarifDataCommand (string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 15) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameters. Expected parameters is: 'tarifId', 'tarifName', 'speicher', 'recorder', 'speed', 'instantDownload', 'minDuration', 'pricePerDay', 'channelPackage', 'bannerAds', 'filmAds', 'channelCount', 'returnValue','bookedTariffDate','bookedTariffId' "; }
			else if (!_ParameterDictionary.ContainsKey("tarifName")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'tarifName'."; }
			else if (!_ParameterDictionary.ContainsKey("speicher")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'speicher'."; }
			else if (!_ParameterDictionary.ContainsKey("recorder")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'recorder'."; }
			else if (!_ParameterDictionary.ContainsKey("speed")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'speed'."; }
			else if (!_ParameterDictionary.ContainsKey("instantDownload")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'instantDownload'."; }
			else if (!_ParameterDictionary.ContainsKey("minDuration")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'minDuration'."; }
			else if (!_ParameterDictionary.ContainsKey("pricePerDay")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'pricePerDay'."; }
			else if (!_ParameterDictionary.ContainsKey("channelPackage")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'channelPackage'."; }
			else if (!_ParameterDictionary.ContainsKey("bannerAds")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'bannerAds'."; }
			else if (!_ParameterDictionary.ContainsKey("filmAds")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'filmAds'."; }
			else if (!_ParameterDictionary.ContainsKey("channelCount")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'channelCount'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'returnValue'."; }
			else if (!_ParameterDictionary.ContainsKey("bookedTariffDate")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'bookedTariffDate'."; }
			else if (!_ParameterDictionary.ContainsKey("bookedTariffId")) { retVal = "Command:  " + commandName+ " is missing required parameter: 'bookedTariffId'."; }
			
			return retVal;
		}
		
		private string Verify_ResetUserPassword (string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 2) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameters. Expected parameters is: 'emailAdresse', 'passwordHasBeenSent'."; }
			else if (!_ParameterDictionary.ContainsKey("emailAdresse")) { retVal = "Command: " + commandName+ " is missing required parameter: 'emailAdresse'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName+ " is missing required parameter: 'returnValue'."; }
			
			return retVal;
		}

		/// <summary>
		/// Accepts one or two parameters, so the optional format read by GetActiveProfile may be
		/// present. Only returnValue is required by name.
		/// </summary>
		private string Verify_GetActiveProfile(string commandName)
		{
			string retVal = string.Empty;
			
			if ((_ParameterDictionary.Count < 1) || (_ParameterDictionary.Count > 2)) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameter. Expected parameters is:'returnValue'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'returnValue'."; }
			
			return retVal;
		}

		private string Verify_GetMAC (string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 1) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameter. Expected parameters is:'returnValue'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'returnValue'."; }
			
			return retVal;
		}
		
		private string Verify_GetIPv4 (string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 1) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameter. Expected parameters is:'returnValue'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'returnValue'."; }
			
			return retVal;
		}

		private string Verify_GetIPv6 (string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 1) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameters. Expected parameter is:'returnValue'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'returnValue'."; }
			
			return retVal;
		}
		
		private string Verify_GetISATAP (string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 1) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameters. Expected parameter is:'returnValue'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'returnValue'."; }
			
			return retVal;
		}

		private string Verify_GetLanguage(string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 1) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameters. Expected parameters is:'returnValue'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'returnValue'."; }
			
			return retVal;
		}

		/// <summary>
		/// Requires type and returnValue, the two keys GetStatus uses.
		/// </summary>
		private string Verify_GetStatus(string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 2) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameters. Expected parameter is: type, returnValue"; }
			else if (!_ParameterDictionary.ContainsKey("type")) { retVal = "Command: " + commandName+ " is missing required parameter: 'type'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName+ " is missing required parameter: 'returnValue'."; }
			
			return retVal;
		}

		/// <summary>
		/// Requires exactly one parameter. The exclusive-or makes it either profileIndex or
		/// profileName, never neither.
		/// </summary>
		private string Verify_SetActiveProfile(string commandName)
		{
			string retVal = string.Empty;

			if (_ParameterDictionary.Count != 1) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameters. Expected parameter is: 'profileName'."; }
			else if(!(_ParameterDictionary.ContainsKey("profileIndex") ^ _ParameterDictionary.ContainsKey("profileName"))) { retVal = "Command: " + commandName+ " is missing the required parameter: EITHER 'profileIndex' OR 'profileName'."; }

			return retVal;
		}

		/// <summary>
		/// LoadActiveProfile, SaveActiveProfile, InitializeProfiles and DeleteActiveProfile take no
		/// parameters, so any parameter at all fails the count.
		/// </summary>
		private string Verify_LoadActiveProfile(string commandName)
		{
			string retVal = string.Empty;

			if (_ParameterDictionary.Count != 0) { retVal = "Command: " + commandName + " doesn't have the correct number of parameters. No parameters were expected."; }

			return retVal;
		}

		private string Verify_SaveActiveProfile(string commandName)
		{
			string retVal = string.Empty;

			if (_ParameterDictionary.Count != 0) { retVal = "Command: " + commandName + " doesn't have the correct number of parameters. No parameters were expected."; }
			
			return retVal;
		}

		private string Verify_InitializeProfiles(string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 0) { retVal = "Command: " + commandName + " doesn't have the correct number of parameters. No parameters were expected."; }
			
			return retVal;
		}

		/// <summary>
		/// Requires movement and currentPosition, as read by MoveChannelEntry.
		/// </summary>
		private string Verify_MoveChannelEntry(string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 2) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameters. Expected parameters is: 'movement', 'currentPosition'."; }
			else if (!_ParameterDictionary.ContainsKey("movement")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'movement'."; }
			else if (!_ParameterDictionary.ContainsKey("currentPosition")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'currentPosition'."; }

			return retVal;
		}

		/// <summary>
		/// Requires only listIndex, as read by AddChannel.
		/// </summary>
		private string Verify_AddChannel(string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 1) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameters. Expected parameter is: 'listIndex'."; }
			else if (!_ParameterDictionary.ContainsKey("listIndex")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'listIndex'."; }
			
			return retVal;
		}

		/// <summary>
		/// Requires only index, as read by RemoveChannel.
		/// </summary>
		private string Verify_RemoveChannel(string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 1) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameters. Expected parameter is: 'index'."; }
			else if (!_ParameterDictionary.ContainsKey("index")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'index'."; }
			
			return retVal;
		}

		/// <summary>
		/// Requires only profileName, as read by CreateProfile.
		/// </summary>
		private string Verify_CreateProfile(string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 1) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameters. Expected parameter is: 'profileName'."; }
			else if (!_ParameterDictionary.ContainsKey("profileName")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'profileName'."; }
			
			return retVal;
		}

		private string Verify_DeleteActiveProfile(string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 0) { retVal = "Command: " + commandName + " doesn't have the correct number of parameters. No parameters were expected."; }
			
			return retVal;
		}
		
		private string Verify_GetActiveProfileChannelCount(string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 1) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameter. Expected parameters is:'returnValue'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'returnValue'."; }
			
			return retVal;
		}

		private string Verify_GetDataBaseReady(string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 1) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameter. Expected parameters is:'returnValue'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'returnValue'."; }
			
			return retVal;
		}

		private string Verify_GetDataBaseCreated(string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 1) { retVal = "Command: " + commandName+ " doesn't have the correct number of parameter. Expected parameters is:'returnValue'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName+ " is missing the required parameter: 'returnValue'."; }
			
			return retVal;
		}

		/// <summary>
		/// Requires profileIndex and returnValue, as used by GetOriginalProfileName.
		/// </summary>
		private string Verify_GetOriginalProfileName(string commandName)
		{
			string retVal = string.Empty;

			if (_ParameterDictionary.Count != 2) { retVal = "Command: " + commandName + " doesn't have the correct number of parameters. Expeceted paramter is: 'profileIndex', 'returnValue'."; }
			else if (!_ParameterDictionary.ContainsKey("profileIndex")) { retVal = "Command: " + commandName + " is missing the required parameter: 'profileIndex'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName + " is missing the required parameter: 'returnValue'."; }

			return retVal;
		}

		/// <summary>
		/// Requires twelve names, including salutation, which ValidateRegistrationData does not
		/// read. The error text key is the lowercase errormessage.
		/// </summary>
		private string Verify_ValidateRegistrationData(string commandName)
		{
			string retVal = string.Empty;

			if (_ParameterDictionary.Count != 12) { retVal = "Command: " + commandName + " doesn't have the correct number of parameters. Expeceted paramter is: 'salutation', 'firstname', 'lastname', 'street', 'location', 'email', 'phonenumber', 'birthday', 'password', 'errormessage', 'returnValue', 'loginname'."; }
			else if (!_ParameterDictionary.ContainsKey("salutation")) { retVal = "Command: " + commandName + " is missing the required parameter: 'salutation'."; }
			else if (!_ParameterDictionary.ContainsKey("firstname")) { retVal = "Command: " + commandName + " is missing the required parameter: 'firstname'."; }
			else if (!_ParameterDictionary.ContainsKey("lastname")) { retVal = "Command: " + commandName + " is missing the required parameter: 'lastname'."; }
			else if (!_ParameterDictionary.ContainsKey("street")) { retVal = "Command: " + commandName + " is missing the required parameter: 'street'."; }
			else if (!_ParameterDictionary.ContainsKey("location")) { retVal = "Command: " + commandName + " is missing the required parameter: 'location'."; }
			else if (!_ParameterDictionary.ContainsKey("email")) { retVal = "Command: " + commandName + " is missing the required parameter: 'email'."; }
			else if (!_ParameterDictionary.ContainsKey("phonenumber")) { retVal = "Command: " + commandName + " is missing the required parameter: 'phonenumber'."; }
			else if (!_ParameterDictionary.ContainsKey("birthday")) { retVal = "Command: " + commandName + " is missing the required parameter: 'birthday'."; }
			else if (!_ParameterDictionary.ContainsKey("password")) { retVal = "Command: " + commandName + " is missing the required parameter: 'password'."; }
			else if (!_ParameterDictionary.ContainsKey("errormessage")) { retVal = "Command: " + commandName + " is missing the required parameter: 'errormessage'."; }
			else if (!_ParameterDictionary.ContainsKey("loginname")) { retVal = "Command: " + commandName + " is missing the required parameter: 'loginname'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName + " is missing the required parameter: 'returnValue'."; }
			
			return retVal;
		}

		/// <summary>
		/// Uses a lower bound of three instead of an exact count, so the method-specific fields
		/// (IBAN and BIC, or the card fields) may be added without failing. Those fields are not
		/// checked by name here.
		/// </summary>
		private string Verify_ValidatePaymentData(string commandName)
		{
			string retVal = string.Empty;

			if (_ParameterDictionary.Count < 3) { retVal = "Command: " + commandName + " doesn't have the correct number of parameters. Expeceted paramter is: 'paymentMethod', 'errormessage', 'returnValue'."; }
			else if (!_ParameterDictionary.ContainsKey("paymentMethod")) { retVal = "Command: " + commandName + " is missing the required parameter: 'paymentMethod'."; }
			else if (!_ParameterDictionary.ContainsKey("errorMessage")) { retVal = "Command: " + commandName + " is missing the required parameter: 'errorMessage'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName + " is missing the required parameter: 'returnValue'."; }

			return retVal;
		}

        /// <summary>
        /// Requires three parameters: tarifId, errorMessage and returnValue.
        /// </summary>
        private string Verifiy_SendCurrentTariffPacket(string commandName)
        {
            string retVal = string.Empty;

            if (_ParameterDictionary.Count != 3) { retVal = "Command: " + commandName + " doesn't have the correct number of parameters. Expeceted paramter is: 'tarifId', 'returnValue'."; }
            else if (!_ParameterDictionary.ContainsKey("tarifId")) { retVal = "Command: " + commandName + " is missing the required parameter: 'tarifId'."; }
            else if (!_ParameterDictionary.ContainsKey("errorMessage")) { retVal = "Command: " + commandName + " is missing the required parameter: 'errorMessage'."; }
            else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName + " is missing the required parameter: 'returnValue'."; }

            return retVal;
        }

		/// <summary>
		/// Requires two parameters, module and returnValue.
		/// </summary>
		private string Verify_GetSmartstreamAd(string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 2) { retVal = "Command: " + commandName + " doesn't have the correct number of parameters. Expeceted paramter is: 'module', 'returnValue'."; }
			else if (!_ParameterDictionary.ContainsKey("module")) { retVal = "Command: " + commandName + " is missing the required parameter: 'module'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName + " is missing the required parameter: 'returnValue'."; }
			
			return retVal;
		}

		/// <summary>
		/// Requires four parameters; after the count check come the name checks, with the error key
		/// spelled errorMessage.
		/// </summary>
		private string Verify_ValidateLoginData(string commandName)
		{
			string retVal = string.Empty;
			
			if (_ParameterDictionary.Count != 4) { retVal = "Command: " + commandName + " doesn't have the correct number of parameters. Expeceted paramter is: 'PasswordName', 'LoginName', 'errormessage', 'returnValue'."; }
			else if (!_ParameterDictionary.ContainsKey("PasswordName")) { retVal = "Command: " + commandName + " is missing the required parameter: 'PasswordName'."; }
			else if (!_ParameterDictionary.ContainsKey("LoginName")) { retVal = "Command: " + commandName + " is missing the required parameter: 'LoginName'."; }
			else if (!_ParameterDictionary.ContainsKey("errorMessage")) { retVal = "Command: " + commandName + " is missing the required parameter: 'errorMessage'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName + " is missing the required parameter: 'returnValue'."; }

			return retVal;
		}

		/// <summary>
		/// Requires three parameters, Profile, errorMessage and returnValue, the keys that
		/// ValidateProfile reads and writes.
		/// </summary>
		private string Verify_ValidateProfile(string commandName)
		{
			string retVal = string.Empty;

			if (_ParameterDictionary.Count != 3) { retVal = "Command: " + commandName + " doesn't have the correct number of parameters. Expeceted paramter is: 'Profile', 'message', 'returnValue'."; }
			else if (!_ParameterDictionary.ContainsKey("Profile")) { retVal = "Command: " + commandName + " is missing the required parameter: 'Profile'."; }
			else if (!_ParameterDictionary.ContainsKey("errorMessage")) { retVal = "Command: " + commandName + " is missing the required parameter: 'errorMessage'."; }
            else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName + " is missing the required parameter: 'returnValue'."; }

			return retVal;
		}

		/// <summary>
		/// Requires three parameters, email, errorMessage and returnValue, matching
		/// ValidateEmailData.
		/// </summary>
		private string Verify_ValidateEmailData(string commandName)
		{
			string retVal = string.Empty;

			if (_ParameterDictionary.Count != 3) { retVal = "Command: " + commandName + " doesn't have the correct number of parameters. Expeceted paramter is: 'email', 'errorMessage', 'returnValue'."; }
			else if (!_ParameterDictionary.ContainsKey("email")) { retVal = "Command: " + commandName + " is missing the required parameter: 'email'."; }
			else if (!_ParameterDictionary.ContainsKey("errorMessage")) { retVal = "Command: " + commandName + " is missing the required parameter: 'errorMessage'."; }
			else if (!_ParameterDictionary.ContainsKey("returnValue")) { retVal = "Command: " + commandName + " is missing the required parameter: 'returnValue'."; }

            return retVal;
        }
	}
}
