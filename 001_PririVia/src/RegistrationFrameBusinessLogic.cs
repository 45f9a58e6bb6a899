/*
 * Keeps the app's registration record in a local database table and in a few in-memory fields,
 * driven entirely by handlers wired to the _SIGNALS singleton in the constructor. loadSettings
 * must run first: it stores the LocalStorage that every other handler queries through, creates the
 * registrationData table if missing and raises IS_REGISTERED. Server responses then arrive through
 * the other handlers. A full registration replaces the table contents, while user-data and
 * payment-data responses update subsets of the columns. All handlers share one command object, so
 * each sets its own CommandText and clears Parameters around parameterized statements.
 */
using System;
using System.Collections;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using Debugging;

namespace PririVia{
public class RegistrationFrameBusinessLogic
{
    
    private static string TAG = "PririVia/RegistrationFrameBusinessLogic";
    
	private LocalStorage localStorage;
    /// <summary>
    /// True once a login has been loaded or set; it chooses whether loadSettings reports registered
    /// or not registered.
    /// </summary>
    private bool hasRegistrationValues;
	/// <summary>
	/// Set by loadSettings after the table exists. Until then localStorage is unset and every
	/// handler that queries through it would throw.
	/// </summary>
	private bool _dataBaseReady;
    // Datenmodell
    private string loginname=string.Empty;
    /// <summary>
    /// After loadSettings this holds the Base64 SHA-256 digest, and after a reset it holds whatever
    /// the Passwort column contains.
    /// </summary>
    private string passwort=string.Empty;
    /// <summary>
    /// receivedIsAuthenticated compares this with the server's value as a plain string, so any
    /// difference triggers a data update request, not only a newer value.
    /// </summary>
    private string lastUpdate=string.Empty;
    /// <summary>
    /// Receives the failure reason passed in place of lastUpdate when authentication fails; it is
    /// only logged.
    /// </summary>
    private string statusMeldung=string.Empty;

    //
	// CONSTRUCTORS
	//    
    public RegistrationFrameBusinessLogic()
    {
        // These four subscribe with +=, so other listeners on the same signals keep receiving
        // them.
        _SIGNALS.Instance.IS_AUTHENTICATED += new Delegate_IS_AUTHENTICATED(receivedIsAuthenticated);
        _SIGNALS.Instance.LOAD_SETTINGS += new Delegate_LOAD_SETTINGS(loadSettings);
		_SIGNALS.Instance.SAVE_SETTINGS += new Delegate_SAVE_SETTINGS(saveSettings);
		_SIGNALS.Instance.NEW_REGISTRATION_DATA_RECEIVED += new Delegate_NEW_REGISTRATIONDATA_RECEIVED(newRegistrationDataReceived);
        _SIGNALS.Instance.NEW_REGISTRATION_USER_DATA_RECEIVED += new Delegate_RECEIVED_REGISTRATION_USER_DATA(newRegistrationUserData);
        _SIGNALS.Instance.NEW_REGISTRATION_PAYMENT_DATA_RECEIVED += new Delegate_RECEIVED_REGISTRATION_PAYMENT_DATA(newRegistrationPaymentData);
        // These two are assigned with =, which replaces any handler already set, so only the most
        // recently constructed instance answers delete and reset requests.
        _SIGNALS.Instance.DELETE_REGISTRATION_DATA = new Delegate_DELETE_REGISTRATION_DATA(deleteRegistrationData);
        _SIGNALS.Instance.RESET_REGISTRATION_DATA = new Delegate_RESET_REGISTRATION_DATA(resetRegistrationModelValues);
    }

    //
    // PUBLIC METHODS
    //
    /// <summary>
    /// Getter
    /// </summary>
    public bool DataBaseReady()
    {
      return(_dataBaseReady);
    }  
   
    /// <summary>
    /// Neu Laden der lokalen Registrierungsdaten aus der DB
    /// </summary>
    public void resetRegistrationModelValues()
    {
        RalvavioDebug.Log(TAG + ": resetRegistrationModelValues()");
        // neue registrierung in der DB prüfen
        localStorage.iDbCommand.CommandText = "SELECT Loginname, Passwort, lastUpdate FROM registrationData";
        // Only the first row is read, and the table is meant to hold at most one; the reader is
        // closed before the shared command is reused.
        IDataReader reader = localStorage.iDbCommand.ExecuteReader();
        if (reader.Read())
        {
            this.loginname = reader.GetString(0);
            this.passwort = reader.GetString(1);
            this.lastUpdate = reader.GetString(2);
            this.hasRegistrationValues=true;
        }
        // keine registrierung gefunden, datenmodell leeren
        else        
        {
            // With no row, the fields are emptied so credentials from an earlier load don't
            // survive, and the model is marked unregistered.
            clearAllDataModelFields();
            this.hasRegistrationValues=false;   
        }
        reader.Close();
    }
    /// <summary>
    /// wir setzen alle Felder des datamodels zurück
    /// </summary>
    public void clearAllDataModelFields()
    {
            // Leaves hasRegistrationValues unchanged; resetRegistrationModelValues sets that flag
            // separately.
            RalvavioDebug.Log(TAG + ": clearAllDataModelFields()");
            this.loginname=string.Empty;
            this.passwort=string.Empty;
            this.lastUpdate=string.Empty;           
    }
    //
    // RECEIVING SIGNALS
    //
    /// <summary>
    /// wir setzen die Zugangsdaten, legen die Registrierungstabelle an,
    /// falls nicht vorhanden, und melden den Registrierungsstatus
    /// </summary>
    public void loadSettings(LocalStorage localStorage)
    {
        RalvavioDebug.Log(TAG + ": loadSettings()");
        // Fixed demo values are set before any database access, so loadSettings reports a
        // registration whatever the table holds.
        lastUpdate="gestern!";
        loginname="demo-user";
        passwort="<PASSWORD>";
        // SHA256 !!!!!  
        SHA256Managed sha256 = new SHA256Managed(); 
        // Hashes the UTF-8 bytes of the whole password. SHA-256 gives 32 bytes, which Base64 turns
        // into 44 characters, within the VARCHAR(64) Passwort column.
        byte[] hash = sha256.ComputeHash( Encoding.UTF8.GetBytes( passwort ), 0, Encoding.UTF8.GetByteCount( passwort )); 
        passwort=Convert.ToBase64String(hash);               
        hasRegistrationValues=true;       // zum anzeigen
        // datenbank für registrierung anlegen, falls noch nicht vorhanden
        this.localStorage=localStorage;
        // Creates the table with all nineteen columns that the INSERT in
        // newRegistrationDataReceived fills. An existing table is kept as it is, so a schema
        // change here does not reach databases that already have the table.
        if (!localStorage.tableExists("registrationData"))
        {           
          localStorage.iDbCommand.CommandText = "CREATE TABLE registrationData (Kundennummer INTEGER, Vorname VARCHAR(64), Nachname VARCHAR(64), Anrede VARCHAR(16), Strasse VARCHAR(128), Wohnort VARCHAR(128), Emailadresse VARCHAR(128), Telefonnummer VARCHAR(32), Geburtsdatum VARCHAR(10), paymentMethod VARCHAR(3), IBAN VARCHAR(32), BIC VARCHAR(11), CardType VARCHAR(10), TruncatedCardPan VARCHAR(19), CardHolder VARCHAR(50), CardExpireDate VARCHAR(4), Loginname VARCHAR(64), Passwort VARCHAR(64), lastUpdate VARCHAR(64))";
          localStorage.iDbCommand.ExecuteNonQuery();
        }
        // Marked ready before IS_REGISTERED fires, so listeners that call DataBaseReady during the
        // signal already see true.
        this._dataBaseReady=true; 
		// Signal, dass die lokale DB geladen wurde 
        if (this.hasRegistrationValues)
        {
            // Raising a delegate with no subscribers would throw NullReferenceException, so each
            // signal is checked for null before it is raised.
            if (_SIGNALS.Instance.IS_REGISTERED!=null)
            {
                // Listeners receive the login and the hashed password, not the plain text.
                _SIGNALS.Instance.IS_REGISTERED(true,loginname,passwort);
            } 
        }
        // andernfalls melden, dass keine Registrierung vorliegt
        else
        {
            if (_SIGNALS.Instance.IS_REGISTERED!=null)
            {
                _SIGNALS.Instance.IS_REGISTERED(false,string.Empty,string.Empty);
            } 
          
        }
        this._dataBaseReady=true; 
    }
    /// <summary>
    /// userdaten speichern
    /// </summary>
    public void saveSettings(LocalStorage localStorage)
    {
        // Only logs; registration data is written by the signal handlers as it arrives, not here.
        RalvavioDebug.Log(TAG + ": saveSettings()");
    }

    /// <summary>
    /// beim start gecheckt, ob wir bereits authentifiziert sind
    /// überprüfen, ob wir noch authentifiziert sind, wenn es daten gibt
    /// </summary>
    public void receivedIsAuthenticated(bool isAuthenticated,string lastUpdate)
    {  
        RalvavioDebug.Log(TAG + ": receivedIsAuthenticated");
        if (isAuthenticated)
        {
            RalvavioDebug.Log(TAG + ": lastUpdate="+lastUpdate);
            // Any difference from the locally known value asks the server for fresh registration
            // data, for example when the server sends a different timestamp string than the one
            // held in the field. Equal strings do nothing.
            if (lastUpdate!=this.lastUpdate)
            {
                if (_SIGNALS.Instance.REQUEST_REGISTRATION_DATA_UPDATE!=null)
                {
                _SIGNALS.Instance.REQUEST_REGISTRATION_DATA_UPDATE();
                }
            }
        }
        else
        {
            
            // On failure the second argument carries a status message instead of a timestamp; the
            // stored row and the fields are left untouched.
            statusMeldung=lastUpdate;
            RalvavioDebug.Log(TAG+"Authentication failed due to: "+statusMeldung);
            // authentifizerung fehlgeschlagen, userdaten halten wir noch fest
        }
    }
    /// <summary>
    /// als antwort auf den auth-request erhalten wir die regitrierungsdaten
    /// </summary>
    public void newRegistrationDataReceived(SortedList registrationData)
    { 
        RalvavioDebug.Log(TAG + ": newRegistrationDataReceived");
        // alte registrierungsdaten verwerfen
        localStorage.iDbCommand.Parameters.Clear();
        // Deleting every row first keeps the table at one registration. The unfiltered UPDATEs and
        // the single-row read in resetRegistrationModelValues rely on this.
        localStorage.iDbCommand.CommandText = "DELETE FROM registrationData";
        localStorage.iDbCommand.ExecuteNonQuery();
        // empfangene registrierungsdaten speichern
        string param_Kundennummer=registrationData["Kundennummer"].ToString();
        string param_Vorname=registrationData["Vorname"].ToString();
        string param_Nachname=registrationData["Nachname"].ToString();
        string param_Anrede=registrationData["Anrede"].ToString();
        string param_Strasse=registrationData["Strasse"].ToString();
        string param_Wohnort=registrationData["Wohnort"].ToString();
        string param_Emailadresse=registrationData["Emailadresse"].ToString();
        string param_Telefonnummer=registrationData["Telefonnummer"].ToString();
        string param_Geburtsdatum=registrationData["Geburtsdatum"].ToString();
        string param_paymentMethod=registrationData["paymentMethod"].ToString();
        string param_IBAN=registrationData["IBAN"].ToString();
        string param_BIC=registrationData["BIC"].ToString();
        string param_CardType=registrationData["CardType"].ToString();
        string param_TruncatedCardPan=registrationData["TruncatedCardPan"].ToString();
        string param_CardHolder=registrationData["CardHolder"].ToString();
        string param_CardExpireDate=registrationData["CardExpireDate"].ToString();
        string param_Loginname=registrationData["Loginname"].ToString();
        string param_Passwort=registrationData["Passwort"].ToString();
        string param_lastUpdate=registrationData["lastUpdate"].ToString();
        // 
        string meldung="Neue Registrierungsdaten vom Server erhalten";
        RalvavioDebug.Log(TAG +": "+meldung);
        // Values are bound as named parameters rather than concatenated into the SQL text. Every
        // value is bound as a string, including Kundennummer.
        localStorage.iDbCommand.CommandText="INSERT INTO registrationData (Kundennummer, Vorname, Nachname, Anrede, Strasse, Wohnort, Emailadresse, Telefonnummer, Geburtsdatum, paymentMethod, IBAN, BIC, CardType, TruncatedCardPan, CardHolder, CardExpireDate, Loginname, Passwort, lastUpdate) VALUES (@Kundennummer, @Vorname, @Nachname, @Anrede, @Strasse, @Wohnort, @Emailadresse, @Telefonnummer, @Geburtsdatum, @paymentMethod, @IBAN, @BIC, @CardType, @TruncatedCardPan, @CardHolder, @CardExpireDate, @Loginname, @Passwort, @lastUpdate)";
        addParameter("@Kundennummer",param_Kundennummer);
        addParameter("@Vorname",param_Vorname);
        addParameter("@Nachname",param_Nachname);
        addParameter("@Anrede",param_Anrede);
        addParameter("@Strasse",param_Strasse);
        addParameter("@Wohnort",param_Wohnort);
        addParameter("@Emailadresse",param_Emailadresse);
        addParameter("@Telefonnummer",param_Telefonnummer);
        addParameter("@Geburtsdatum",param_Geburtsdatum);
        addParameter("@paymentMethod",param_paymentMethod);
        addParameter("@IBAN",param_IBAN);
        addParameter("@BIC",param_BIC);
        addParameter("@CardType",param_CardType);
        addParameter("@TruncatedCardPan",param_TruncatedCardPan);
        addParameter("@CardHolder",param_CardHolder);
        addParameter("@CardExpireDate",param_CardExpireDate);
        addParameter("@Loginname",param_Loginname);
        addParameter("@Passwort",param_Passwort);
        addParameter("@lastUpdate",param_lastUpdate);
        int rowsInserted = localStorage.iDbCommand.ExecuteNonQuery();
        // Cleared right after execution so the next statement on the shared command starts with an
        // empty parameter list.
        localStorage.iDbCommand.Parameters.Clear();
        // Only a successful insert announces the new login. With zero rows inserted the old row is
        // already gone, and only a log line records it.
        if(rowsInserted>0)
        {
            if (_SIGNALS.Instance.IS_REGISTERED!=null)
            {
                _SIGNALS.Instance.IS_REGISTERED(true,param_Loginname,param_Passwort);                    
            }
        }
        else
        {
            RalvavioDebug.Log(TAG+": localStorage INSERT INTO registrationData failed!");  
        }
    }
    // Trigger fürs löschen der registrierung
    public void deleteRegistrationData()
    {
            RalvavioDebug.Log(TAG + ": deleteRegistrationData()");
            // Removes every row, then IS_REGISTERED(false) tells listeners the login is gone; the
            // in-memory fields are not cleared here.
            localStorage.iDbCommand.CommandText = "DELETE FROM registrationData";
            localStorage.iDbCommand.ExecuteNonQuery();
            if (_SIGNALS.Instance.IS_REGISTERED!=null)
            {
                _SIGNALS.Instance.IS_REGISTERED(false,string.Empty,string.Empty);                    
            } 
    }
    // in antwort auf den server update response erhalten wir die neuen userdaten
    public void newRegistrationUserData(bool success, SortedList datamap)
    {
        RalvavioDebug.Log(TAG + ": newRegistrationUserData");
        if(success)
        {
            // Only the personal and login columns are taken from the map; the payment columns keep
            // their stored values.
            string param_Vorname=datamap["Vorname"].ToString();
            string param_Nachname=datamap["Nachname"].ToString();
            string param_Anrede=datamap["Anrede"].ToString();
            string param_Strasse=datamap["Strasse"].ToString();
            string param_Wohnort=datamap["Wohnort"].ToString();
            string param_Emailadresse=datamap["Emailadresse"].ToString();
            string param_Telefonnummer=datamap["Telefonnummer"].ToString();
            string param_Geburtsdatum=datamap["Geburtsdatum"].ToString();
            string param_Loginname=datamap["Loginname"].ToString();
            string param_Passwort=datamap["Passwort"].ToString();
            string param_lastUpdate=datamap["lastUpdate"].ToString();
            RalvavioDebug.Log(TAG +": Neue Userdata vom Server erhalten");
            localStorage.iDbCommand.Parameters.Clear();
            // With no WHERE clause every row is updated, which is the single row left by
            // newRegistrationDataReceived. With an empty table nothing changes and no error is
            // raised.
            localStorage.iDbCommand.CommandText="UPDATE registrationData SET Vorname=@Vorname, Nachname=@Nachname, Anrede=@Anrede, Strasse=@Strasse, Wohnort=@Wohnort, Emailadresse=@Emailadresse, Telefonnummer=@Telefonnummer, Geburtsdatum=@Geburtsdatum, Loginname=@Loginname, Passwort=@Passwort, lastUpdate=@lastUpdate";
            addParameter("@Vorname",param_Vorname);
            addParameter("@Nachname",param_Nachname);
            addParameter("@Anrede",param_Anrede);
            addParameter("@Strasse",param_Strasse);
            addParameter("@Wohnort",param_Wohnort);
            addParameter("@Emailadresse",param_Emailadresse);
            addParameter("@Telefonnummer",param_Telefonnummer);
            addParameter("@Geburtsdatum",param_Geburtsdatum);
            addParameter("@Loginname",param_Loginname);
            addParameter("@Passwort",param_Passwort);
            addParameter("@lastUpdate",param_lastUpdate);
            int rowsUpdated= localStorage.iDbCommand.ExecuteNonQuery();
            localStorage.iDbCommand.Parameters.Clear();
        }
        // returnere fehlercode
        else 
        {
            RalvavioDebug.Log(TAG +": newRegistrationUserData rejected!");     
            // On rejection the map must carry errorMessage; a missing key throws
            // NullReferenceException, as with the other lookups.
            string errorMessage=datamap["errorMessage"].ToString();
            RalvavioDebug.Log(TAG +": errorMessage -"+errorMessage);   
        }
    }
    // in antwort auf den server update response erhalten wir die neuen paymentdata
    public void newRegistrationPaymentData(bool success, SortedList paymentdata)
    {
        RalvavioDebug.Log(TAG + ": newRegistrationPaymentData");
        if(success)
        {
            // Only the payment columns and lastUpdate are taken from the map; the personal and
            // login columns keep their stored values.
            string param_paymentMethod=paymentdata["paymentMethod"].ToString();
            string param_IBAN=paymentdata["IBAN"].ToString();
            string param_BIC=paymentdata["BIC"].ToString();
            string param_CardType=paymentdata["CardType"].ToString();
            string param_TruncatedCardPan=paymentdata["TruncatedCardPan"].ToString();
            string param_CardHolder=paymentdata["CardHolder"].ToString();
            string param_CardExpireDate=paymentdata["CardExpireDate"].ToString();
            string param_lastUpdate=paymentdata["lastUpdate"].ToString();
            RalvavioDebug.Log(TAG +": Neue Paymentdata vom Server erhalten");
            localStorage.iDbCommand.Parameters.Clear();
            // Writes lastUpdate to the table only. The in-memory lastUpdate used by
            // receivedIsAuthenticated changes only when resetRegistrationModelValues reloads it.
            localStorage.iDbCommand.CommandText="UPDATE registrationData SET paymentMethod=@paymentMethod, IBAN=@IBAN, BIC=@BIC, CardType=@CardType, TruncatedCardPan=@TruncatedCardPan, CardHolder=@CardHolder, CardExpireDate=@CardExpireDate, lastUpdate=@lastUpdate";
            addParameter("@paymentMethod",param_paymentMethod);
            addParameter("@IBAN",param_IBAN);
            addParameter("@BIC",param_BIC);
            addParameter("@CardType",param_CardType);
            addParameter("@TruncatedCardPan",param_TruncatedCardPan);
            addParameter("@CardHolder",param_CardHolder);
            addParameter("@CardExpireDate",param_CardExpireDate);
            addParameter("@lastUpdate",param_lastUpdate);
            int rowsUpdated= localStorage.iDbCommand.ExecuteNonQuery();
            localStorage.iDbCommand.Parameters.Clear();
        }
        // returnere fehlercode
        else 
        {
            RalvavioDebug.Log(TAG +": newRegistrationPaymentData rejected!");     
            string errorMessage=paymentdata["errorMessage"].ToString();
            RalvavioDebug.Log(TAG +": errorMessage -"+errorMessage);   
        }
    }  
    // fuegt dem aktuellen DB-Kommando einen benannten Parameter hinzu
    private void addParameter(string name, string value)
    {
        // Creates the parameter from the shared command so it matches that command's provider,
        // then adds it to the command's collection. Callers must clear Parameters between
        // statements.
        IDbDataParameter parameter = localStorage.iDbCommand.CreateParameter();
        parameter.ParameterName = name;
        parameter.Value = value;
        localStorage.iDbCommand.Parameters.Add(parameter);
    }
}}
