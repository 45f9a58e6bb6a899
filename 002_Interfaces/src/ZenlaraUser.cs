/*
 * Tracks the signed-in user of the TV backend and edits channel profiles kept in a local database.
 * The constructor subscribes handlers to _SIGNALS. Each request method stores a one-shot callback
 * and raises an outgoing signal, and the reply handler updates the public flags and ErrorMessage
 * before Fire runs and clears that callback. Profile edits change the in-memory list _profile,
 * which LoadActiveProfile refills from table favlists and SaveActiveProfile writes back. All SQL
 * goes through one shared LocalStorage command built by Command and ReadRow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using PririVia;
using UnityEngine;

/// <summary>
/// The user's side of the TV backend: login state, registration and payment data, tariffs and the
/// channel profiles (favourite lists). Requests go out as PririVia _SIGNALS; each one keeps its
/// callback until the matching answer signal arrives (on a network thread).
/// Profiles are the rows of table favlists (favlistname = profile); the active profile is the
/// setting EpgDataModel.favouritename, edited in a working copy until SaveActiveProfile.
/// </summary>
public class ZenlaraUser
{
	/// <summary>
	/// A parameterless one-shot callback; each request kind keeps at most one, and a newer request
	/// of the same kind replaces one still pending.
	/// </summary>
	public delegate void CallbackMethod();

	public struct ProfileEntry
	{
		public int ChannelId;
		public string ChannelName;
	}

	/// <summary>
	/// A tariff row as GetTarifInfos reads it; the text fields are the database values, empty when
	/// NULL or when no row matched.
	/// </summary>
	public struct TariffData
	{
		public int tariffId, channelCount;
		public string tariffName, speicher, recorder, speed, instantDownload, minDuration, pricePerDay, channelPackage, bannerAds, filmAds;
	}

	/// <summary>
	/// Filled by GetRegistrationData from the first row of registrationData; customerId stays 0
	/// when the stored value is not a number.
	/// </summary>
	public struct RegistrationData
	{
		public int customerId;
		public string vorname, nachname, anrede, strasse, wohnort, emailadresse, telefonnummer, geburtsdatum, loginname, passwort;
	}

	public struct PaymentData
	{
		public string zahlungsart, iban, bic, kartentyp, pan, karteninhaber, enddatum;
	}

	/// <summary>
	/// Used when the profile setting is empty, and switched to after the active profile is deleted.
	/// </summary>
	const string DefaultProfile = "Live-TV";
	const string ProfileSetting = "EpgDataModel.favouritename";

	/// <summary>
	/// isUpToDate starts true and only turns false once an online reply names a newer server
	/// version than this application's.
	/// </summary>
	public bool IsAuthenticated, isRegistered, isOnline, isUpToDate = true, hasLiveTv;
	public bool SendPaymentData, PasswordHasBeenSent, tariffIdSent;
	public bool ProfileDirty { get; set; }
	public string ErrorMessage = string.Empty;
	/// <summary>
	/// -1 means no packet is stored or the stored value is not a number.
	/// </summary>
	public int bookedTariffId = -1;
	public string bookedTariffDate = string.Empty;
	/// <summary>
	/// Server time minus local time, set by OnIsOnline; a server at 10:00:30 against a local
	/// 10:00:00 gives +30 s, which CurrentServerTime adds to the local clock.
	/// </summary>
	public TimeSpan ServerTimeOffset;
	public DateTime CurrentServerTime { get { return DateTime.Now.Add(ServerTimeOffset); } }

	CallbackMethod _loginCallback, _registerCallback, _paymentCallback, _resetCallback, _tariffCallback;
	/// <summary>
	/// Login plus newline plus hash of the last Login call; OnLoginReply drops any reply that does
	/// not match it exactly.
	/// </summary>
	string _loginSent;
	string _activeProfile = DefaultProfile;
	/// <summary>
	/// The working copy of the active profile in display order; edits stay here until
	/// SaveActiveProfile.
	/// </summary>
	List<ProfileEntry> _profile = new List<ProfileEntry>();

	/// <summary>Subscribes at once, so the signals raised while the models load are not missed.</summary>
	public ZenlaraUser()
	{
		_SIGNALS s = _SIGNALS.Instance;
		s.IS_ONLINE += OnIsOnline;
		s.IS_REGISTERED += (registered, login, password) => isRegistered = registered;
		s.IS_AUTHENTICATED += OnIsAuthenticated;
		s.MANAGEMENT_SERVER_IS_AUTHENTICATED += OnLoginReply;
		s.NEW_REGISTRATION_USER_DATA_RECEIVED += OnUserData;
		s.NEW_REGISTRATION_PAYMENT_DATA_RECEIVED += (ok, data) => { SendPaymentData = ok; SetError(ok, data); Fire(ref _paymentCallback); };
		s.RECEIVED_RESET_USER_PASSWORD += sent => { PasswordHasBeenSent = sent; Fire(ref _resetCallback); };
		// The booked packet is re-read from storage before the callback runs, so the callback
		// already sees the new bookedTariffId.
		s.RECEIVED_TARIFF_PACKET_SAVED_ACK_SIGNAL += (ok, data) => { tariffIdSent = ok; SetError(ok, data); GetCurrentTariffPacket(); Fire(ref _tariffCallback); };
		s.HAS_LIVE_TV += live => hasLiveTv = live;
		s.TARIFF_PACKETS_CHANGED += () => GetCurrentTariffPacket();
		s.CHANNEL_UPDATE_READY += LoadActiveProfile;
	}

	/// <summary>Reads the stored state; the database is open by now.</summary>
	public void Init()
	{
		// Only the exact stored text "true" turns live TV on.
		hasLiveTv = Storage.getSetting("Channeldatamodel.hasLiveTv") == "true";
		GetCurrentTariffPacket();
		LoadActiveProfile();
	}

	#region Login and registration
	public void Login(string login, string password, CallbackMethod callback)
	{
		_loginCallback = callback;
		// The server expects the Base64 form of the password's UTF-8 SHA-256 hash.
		string hash = Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)));
		// Set before the signal is raised, so any reply that comes after it can be matched.
		_loginSent = login + "\n" + hash;
		// With no subscriber nothing is sent and the callback stays pending until the next Login
		// replaces it.
		_SIGNALS.Instance.SEND_TRY_LOGIN?.Invoke(login, hash, false);
	}

	public void Logout()
	{
		// The flag is cleared locally at once; no callback fires for a logout.
		IsAuthenticated = false;
		_SIGNALS.Instance.DELETE_REGISTRATION_DATA?.Invoke();
		_SIGNALS.Instance.RESET_REGISTRATION_DATA?.Invoke();
	}

	public void Register(SortedList registrationData, CallbackMethod callback)
	{
		_registerCallback = callback;
		_SIGNALS.Instance.UPDATE_REGISTRATION_USER_DATA?.Invoke(registrationData);
	}

	public void SetPayment(SortedList paymentData, CallbackMethod callback)
	{
		_paymentCallback = callback;
		_SIGNALS.Instance.UPDATE_REGISTRATION_PAYMENT_DATA?.Invoke(paymentData);
	}

	public void ResetUserPassword(string email, CallbackMethod callback)
	{
		_resetCallback = callback;
		_SIGNALS.Instance.SEND_RESET_USER_PASSWORD?.Invoke(email);
	}

	public void SendCurrentTariffPacket(SortedList tariffData, CallbackMethod callback)
	{
		_tariffCallback = callback;
		_SIGNALS.Instance.SEND_CURRENT_TARIFF_PACKET?.Invoke(tariffData);
	}

	void OnIsOnline(bool online, DateTime serverTime, string version)
	{
		isOnline = online;
		if (!online)
			return;
		// Taken once per online reply, so the offset also carries the delay of that reply.
		ServerTimeOffset = serverTime.Subtract(DateTime.Now);
		Version mine, theirs;
		// An unparsable version on either side counts as up to date; app 1.3 against server 1.4
		// gives false, against 1.2 gives true.
		isUpToDate = !Version.TryParse(version, out theirs) || !Version.TryParse(Application.version, out mine) || mine >= theirs;
	}

	void OnIsAuthenticated(bool authenticated, string lastUpdateOrReason)
	{
		IsAuthenticated = authenticated;
		ErrorMessage = authenticated ? string.Empty : (lastUpdateOrReason ?? string.Empty);
		// An authentication reply also ends a pending registration, because OnUserData continues a
		// registration with a login.
		Fire(ref _registerCallback);
	}

	/// <summary>
	/// A login ends with the reply naming the login and hash it sent: MsServerGroup also logs in as the
	/// stored user, and that reply may come first.
	/// </summary>
	void OnLoginReply(bool authenticated, string lastUpdateOrReason, string login, string password)
	{
		if (login + "\n" + password != _loginSent)
			return;
		OnIsAuthenticated(authenticated, lastUpdateOrReason);
		// Runs after OnIsAuthenticated, so the register callback fires first if one is pending,
		// then the login callback.
		Fire(ref _loginCallback);
	}

	/// <summary>A successful registration is finished by logging in with the data the server returns.</summary>
	void OnUserData(bool ok, SortedList data)
	{
		SetError(ok, data);
		// The login sent here does not set _loginSent, so the registration callback waits for the
		// IS_AUTHENTICATED signal rather than OnLoginReply.
		if (ok && !IsAuthenticated && data != null && data.ContainsKey("Loginname") && data.ContainsKey("Passwort"))
			_SIGNALS.Instance.SEND_TRY_LOGIN?.Invoke(data["Loginname"].ToString(), data["Passwort"].ToString(), false);
		else
			Fire(ref _registerCallback);
	}

	void SetError(bool ok, SortedList data)
	{
		// The server's errorMessage is kept only on failure; a success, or a failure without that
		// key, leaves ErrorMessage empty.
		ErrorMessage = ok || data == null || !data.ContainsKey("errorMessage") ? string.Empty : data["errorMessage"].ToString();
	}

	public RegistrationData GetRegistrationData()
	{
		RegistrationData r = new RegistrationData();
		// With no registration row every field is empty and customerId is 0.
		string[] v = ReadRow("SELECT Kundennummer, Vorname, Nachname, Anrede, Strasse, Wohnort, Emailadresse, Telefonnummer, Geburtsdatum, Loginname, Passwort FROM registrationData", 11);
		int.TryParse(v[0], out r.customerId);
		r.vorname = v[1]; r.nachname = v[2]; r.anrede = v[3]; r.strasse = v[4]; r.wohnort = v[5];
		r.emailadresse = v[6]; r.telefonnummer = v[7]; r.geburtsdatum = v[8]; r.loginname = v[9]; r.passwort = v[10];
		return r;
	}

	public PaymentData GetPaymentData()
	{
		string[] v = ReadRow("SELECT paymentMethod, IBAN, BIC, CardType, TruncatedCardPan, CardHolder, CardExpireDate FROM registrationData", 7);
		return new PaymentData { zahlungsart = v[0], iban = v[1], bic = v[2], kartentyp = v[3], pan = v[4], karteninhaber = v[5], enddatum = v[6] };
	}
	#endregion

	#region Tariffs
	public int GetNumberOfTarifs()
	{
		int count;
		int.TryParse(ReadRow("SELECT count(*) FROM tariffPackets", 1)[0], out count);
		return count;
	}

	public TariffData GetTarifInfos(int tariffId, out bool exists)
	{
		string[] v = ReadRow("SELECT tarifId, tarifName, speicher, recorder, speed, instantDownload, minDuration, pricePerDay, channelPackage, bannerAds, filmAds FROM tariffPackets WHERE tarifId=@p0", 11, tariffId);
		// The first column is empty only when no row matched, which is how a missing tariff is
		// told apart.
		exists = v[0] != string.Empty;
		TariffData t = new TariffData { tariffId = tariffId, tariffName = v[1], speicher = v[2], recorder = v[3], speed = v[4], instantDownload = v[5],
			minDuration = v[6], pricePerDay = v[7], channelPackage = v[8], bannerAds = v[9], filmAds = v[10] };
		// Empty parts are dropped, so a package "3;7;;12;" counts 3 channels.
		t.channelCount = t.channelPackage.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Length;
		return t;
	}

	/// <summary>The booked packet as TariffPacketModel stored it; -1 when none.</summary>
	public int GetCurrentTariffPacket()
	{
		if (!int.TryParse(Storage.getSetting("TariffPacketModel::AktTarifPaket"), out bookedTariffId))
			bookedTariffId = -1;
		bookedTariffDate = Storage.getSetting("TariffPacketModel::AktTarifBuchungsdatum");
		return bookedTariffId;
	}
	#endregion

	#region Profiles
	public string GetActiveProfileFromDB()
	{
		string name = Storage.getSetting(ProfileSetting);
		// An unset setting reads as empty and falls back to the default profile.
		return name == string.Empty ? DefaultProfile : name;
	}

	public void SetActiveProfile(string name)
	{
		// Order matters: the setting is stored before LoadActiveProfile reads it back, so the
		// working copy is reloaded and unsaved edits are discarded.
		Storage.setSetting(ProfileSetting, name);
		_SIGNALS.Instance.NEW_FAVOURITE_NAME?.Invoke(name);
		LoadActiveProfile();
		ZenlaraBackend.getInstance.Channels.RefreshLiveChannelsList();
	}

	public List<string> GetProfileNames()
	{
		List<string> names = new List<string>();
		// Only names with at least one stored row are listed, so a profile from CreateProfile
		// appears only after it is saved with channels.
		IDataReader reader = Command("SELECT DISTINCT favlistname FROM favlists").ExecuteReader();
		while (reader.Read())
			names.Add(reader.GetString(0));
		reader.Close();
		return names;
	}

	public string GetProfileNameByIndex(int index)
	{
		List<string> names = GetProfileNames();
		return index >= 0 && index < names.Count ? names[index] : string.Empty;
	}

	public List<ProfileEntry> GetProfileChannelList() { return new List<ProfileEntry>(_profile); }
	public int GetActiveProfileChannelCount() { return _profile.Count; }
	/// <summary>
	/// 0 for an index outside the list, the same value AddChannel treats as no channel.
	/// </summary>
	public int GetChannelId(int index) { return index >= 0 && index < _profile.Count ? _profile[index].ChannelId : 0; }
	public void InitializeProfiles() { LoadActiveProfile(); }

	/// <summary>Replaces the working copy with the active profile as stored.</summary>
	public void LoadActiveProfile()
	{
		_activeProfile = GetActiveProfileFromDB();
		List<ProfileEntry> list = new List<ProfileEntry>();
		// Rows come in stored position order; the LEFT JOIN keeps profile channels that have no
		// row in channels.
		IDataReader reader = Command("SELECT f.channelid, c.displayname FROM favlists f LEFT JOIN channels c ON c.channelid = f.channelid WHERE f.favlistname=@p0 ORDER BY f.position", _activeProfile).ExecuteReader();
		while (reader.Read())
			list.Add(new ProfileEntry { ChannelId = reader.GetInt32(0), ChannelName = reader.GetString(1) ?? string.Empty });
		reader.Close();
		_profile = list;
		// Every change to the working copy sets ProfileDirty, loads included; nothing in this
		// class clears it.
		ProfileDirty = true;
	}

	/// <summary>Writes the working copy back as the active profile, positions counting from 1.</summary>
	public void SaveActiveProfile()
	{
		// The stored rows are replaced as a whole, so removed and reordered channels need no
		// separate handling; three entries are stored at positions 1, 2, 3.
		Command("DELETE FROM favlists WHERE favlistname=@p0", _activeProfile).ExecuteNonQuery();
		for (int i = 0; i < _profile.Count; i++)
			Command("INSERT INTO favlists (channelid, favlistname, position) VALUES (@p0, @p1, @p2)", _profile[i].ChannelId, _activeProfile, i + 1).ExecuteNonQuery();
		Storage.setSetting(ProfileSetting, _activeProfile);
		_SIGNALS.Instance.NEW_FAVOURITE_NAME?.Invoke(_activeProfile);
		ZenlaraBackend.getInstance.Channels.RefreshLiveChannelsList();
	}

	/// <summary>Moves the entry at position one place "up" or "down".</summary>
	public void MoveChannelEntry(int position, string movement)
	{
		// Position 2 with "up" gives target 1; any word other than up or down gives target equal
		// to position, which the check below turns into no change.
		int target = position + ("up".Equals(movement, StringComparison.OrdinalIgnoreCase) ? -1 : "down".Equals(movement, StringComparison.OrdinalIgnoreCase) ? 1 : 0);
		if (position < 0 || position >= _profile.Count || target < 0 || target >= _profile.Count || target == position)
			return;
		ProfileEntry entry = _profile[position];
		_profile[position] = _profile[target];
		_profile[target] = entry;
		ProfileDirty = true;
	}

	/// <summary>Adds the channel at listIndex of the channels not yet in the profile.</summary>
	public void AddChannel(int listIndex)
	{
		ZenlaraChannels channels = ZenlaraBackend.getInstance.Channels;
		int channelId = channels.GetChannelIdByIndex(listIndex);
		// Channel id 0 and channels already in the profile are ignored, so the list holds no
		// duplicates.
		if (channelId == 0 || _profile.Any(e => e.ChannelId == channelId))
			return;
		_profile.Add(new ProfileEntry { ChannelId = channelId, ChannelName = channels.GetLiveChannelDisplayNameById(channelId) });
		channels.FilterDisplayNamesWithProfile();
		ProfileDirty = true;
	}

	public void RemoveChannel(int index)
	{
		if (index < 0 || index >= _profile.Count)
			return;
		_profile.RemoveAt(index);
		ZenlaraBackend.getInstance.Channels.FilterDisplayNamesWithProfile();
		ProfileDirty = true;
	}

	/// <summary>Starts an empty working copy under the new name; it is stored by SaveActiveProfile.</summary>
	public void CreateProfile(string name)
	{
		// Only the working copy switches to the new name; the stored setting changes when
		// SaveActiveProfile runs.
		_activeProfile = name;
		_profile = new List<ProfileEntry>();
		ZenlaraBackend.getInstance.Channels.FilterDisplayNamesWithProfile();
		ProfileDirty = true;
	}

	public void DeleteActiveProfile()
	{
		// After the rows are deleted, switching to the default profile also reloads the working
		// copy from storage.
		Command("DELETE FROM favlists WHERE favlistname=@p0", _activeProfile).ExecuteNonQuery();
		SetActiveProfile(DefaultProfile);
	}
	#endregion

	#region Network addresses
	public string GetMAC()
	{
		// Takes the first up, non-loopback interface that has a hardware address, written as
		// colon-separated upper-case hex pairs such as 00:1A:2B:3C:4D:5E.
		NetworkInterface nic = Nics().FirstOrDefault(n => n.GetPhysicalAddress().GetAddressBytes().Length > 0);
		return nic == null ? string.Empty : string.Join(":", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")).ToArray());
	}

	public string GetIPv4() { return Address(a => a.AddressFamily == AddressFamily.InterNetwork); }
	/// <summary>
	/// Link-local addresses (fe80::/10) are skipped.
	/// </summary>
	public string GetIPv6() { return Address(a => a.AddressFamily == AddressFamily.InterNetworkV6 && !a.IsIPv6LinkLocal); }
	// An ISATAP address carries the interface identifier 0:5efe:<IPv4>.
	public string GetISATAP() { return Address(a => a.AddressFamily == AddressFamily.InterNetworkV6 && a.ToString().ToLowerInvariant().Contains(":5efe:")); }

	static IEnumerable<NetworkInterface> Nics()
	{
		return NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
	}

	static string Address(Func<IPAddress, bool> match)
	{
		// The first matching unicast address across the interfaces in enumeration order, or an
		// empty string when none matches.
		IPAddress address = Nics().SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(u => u.Address).FirstOrDefault(match);
		return address == null ? string.Empty : address.ToString();
	}
	#endregion

	#region Helpers
	static LocalStorage Storage { get { return ZenlaraBackend.getInstance.Storage; } }

	/// <summary>The shared command of LocalStorage with @p0, @p1 ... bound to args.</summary>
	static IDbCommand Command(string sql, params object[] args)
	{
		// Stamps epgDataModel.LockStamp with the time of each database use.
		ZenlaraInterface.Instance.epgDataModel.LockStamp = DateTime.Now;
		IDbCommand command = Storage.iDbCommand;
		// The command is shared, so parameters left from the previous call are removed before the
		// new ones are bound.
		command.Parameters.Clear();
		command.CommandText = sql;
		for (int i = 0; i < args.Length; i++)
		{
			IDbDataParameter parameter = command.CreateParameter();
			// Arguments (5, "Live-TV", 1) are bound as @p0, @p1 and @p2 in that order.
			parameter.ParameterName = "@p" + i;
			parameter.Value = args[i];
			command.Parameters.Add(parameter);
		}
		return command;
	}

	/// <summary>The first row as strings, empty strings when there is no row or a value is NULL.</summary>
	static string[] ReadRow(string sql, int columns, params object[] args)
	{
		// Prefilled so that callers can index every column even when no row comes back.
		string[] values = Enumerable.Repeat(string.Empty, columns).ToArray();
		IDataReader reader = Command(sql, args).ExecuteReader();
		if (reader.Read())
			for (int i = 0; i < columns; i++)
				values[i] = reader.IsDBNull(i) ? string.Empty : Convert.ToString(reader.GetValue(i));
		// The reader is closed before returning because the next call reuses the same command.
		reader.Close();
		return values;
	}

	static void Fire(ref CallbackMethod callback)
	{
		// The callback is cleared before it runs, so a callback that starts a new request of the
		// same kind keeps its new callback, and each callback runs at most once.
		CallbackMethod pending = callback;
		callback = null;
		if (pending != null)
			pending();
	}
	#endregion
}
