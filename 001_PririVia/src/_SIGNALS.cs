/*
 * Holds one shared set of public delegate fields through which parts of the program raise and
 * handle signals without holding references to each other. A sender invokes a field on
 * _SIGNALS.Instance, and every handler added to that same field with += runs synchronously, in the
 * order it was added, before the invocation returns. The fields are grouped by name: a
 * MANAGEMENT_SERVER_ group, a RECEIVED_ and similar group, a SEND_SIGNALS region, and a final
 * group covering live TV, registration, tariff and EPG notifications. Every field starts as null,
 * so a signal with no handler must be invoked with a null check such as
 * SEND_EPG_CHECK?.Invoke(...), or it throws NullReferenceException.
 */
using UnityEngine;

namespace PririVia
{
    /// <summary>
    /// The class declares no constructor, so the compiler's public parameterless one remains; an
    /// object made with new holds its own null delegates, and handlers added to it are never
    /// reached by code that goes through Instance.
    /// </summary>
    public class _SIGNALS
    {
        /// <summary>
        /// Stays null until Instance is first read; once set it is never replaced, so handlers
        /// added to it stay attached for the rest of the process unless removed.
        /// </summary>
        private static _SIGNALS _instance;

        public static _SIGNALS Instance
        {
            get
            {
                // Creation is lazy: the first read of Instance builds the object and each later
                // read returns that same one, so all callers share one set of delegate fields.
                if (_instance == null)
                {
                    _instance = new _SIGNALS();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Each field is a plain public delegate rather than an event, so any code can invoke it,
        /// and assigning with = instead of += drops every handler already added. A handler's target
        /// object stays reachable and keeps being called until it is removed with -=.
        /// </summary>
        public Delegate_MANAGEMENT_SERVER_IS_ONLINE MANAGEMENT_SERVER_IS_ONLINE;
        public Delegate_MANAGEMENT_SERVER_IS_AUTHENTICATED MANAGEMENT_SERVER_IS_AUTHENTICATED;
        public Delegate_MANAGEMENT_SERVER_HAS_NEW_MSSERVER MANAGEMENT_SERVER_HAS_NEW_MSSERVER;
        public Delegate_MANAGEMENT_SERVER_RECEIVED_REGISTRATION_USER_DATA MANAGEMENT_SERVER_RECEIVED_REGISTRATION_USER_DATA;
        public Delegate_MANAGEMENT_SERVER_RECEIVED_REGISTRATION_PAYMENT_DATA MANAGEMENT_SERVER_RECEIVED_REGISTRATION_PAYMENT_DATA;
        public Delegate_MANAGEMENT_SERVER_LOCATION_CHECK_RESULT MANAGEMENT_SERVER_LOCATION_CHECK_RESULT;
        public Delegate_MANAGEMENT_SERVER_LOCATION_UPDATE_RESULT MANAGEMENT_SERVER_LOCATION_UPDATE_RESULT;
        public Delegate_MANAGEMENT_SERVER_HAS_NEW_EPGSHOW MANAGEMENT_SERVER_HAS_NEW_EPGSHOW;
        public Delegate_MANAGEMENT_SERVER_NEW_REGISTRATIONDATA_RECEIVED MANAGEMENT_SERVER_NEW_REGISTRATIONDATA_RECEIVED;
        public Delegate_MANAGEMENT_SERVER_RECEIVED_TARIFF_PACKETS MANAGEMENT_SERVER_RECEIVED_TARIFF_PACKETS;
        public Delegate_MANAGEMENT_SERVER_RECEIVED_TARIFF_OPTIONS MANAGEMENT_SERVER_RECEIVED_TARIFF_OPTIONS;
        public Delegate_MANAGEMENT_SERVER_RECEIVED_CURRENT_TARIFF_PACKET MANAGEMENT_SERVER_RECEIVED_CURRENT_TARIFF_PACKET;
        public Delegate_MANAGEMENT_SERVER_RECEIVED_CURRENT_TARIFF_OPTIONS MANAGEMENT_SERVER_RECEIVED_CURRENT_TARIFF_OPTIONS;
        public Delegate_MANAGEMENT_SERVER_RECEIVED_TARIFF_PACKET_SAVED_ACK_SIGNAL MANAGEMENT_SERVER_RECEIVED_TARIFF_PACKET_SAVED_ACK_SIGNAL;
        public Delegate_MANAGEMENT_SERVER_RECEIVED_TARIFF_OPTION_SAVED_ACK_SIGNAL MANAGEMENT_SERVER_RECEIVED_TARIFF_OPTION_SAVED_ACK_SIGNAL;
        public Delegate_MANAGEMENT_SERVER_RECEIVED_RECORD_SHOW_SIGNAL MANAGEMENT_SERVER_RECEIVED_RECORD_SHOW_SIGNAL;
        public Delegate_MANAGEMENT_SERVER_RECEIVED_STOP_RECORDING_SIGNAL MANAGEMENT_SERVER_RECEIVED_STOP_RECORDING_SIGNAL;
        public Delegate_MANAGEMENT_SERVER_RECEIVED_GET_SHOW_DATA_SIGNAL MANAGEMENT_SERVER_RECEIVED_GET_SHOW_DATA_SIGNAL;
        public Delegate_MANAGEMENT_SERVER_RECEIVED_SHOW_DATA_LIST MANAGEMENT_SERVER_RECEIVED_SHOW_DATA_LIST;
        public Delegate_MANAGEMENT_SERVER_RECEIVED_DELETE_RECORDING_SIGNAL MANAGEMENT_SERVER_RECEIVED_DELETE_RECORDING_SIGNAL;
        public Delegate_MANAGEMENT_SERVER_RECEIVED_PREPARE_DOWNLOAD_SIGNAL MANAGEMENT_SERVER_RECEIVED_PREPARE_DOWNLOAD_SIGNAL;
        public Delegate_MANAGEMENT_SERVER_RECEIVED_GET_DEVICE_DATA_SIGNAL MANAGEMENT_SERVER_RECEIVED_GET_DEVICE_DATA_SIGNAL;
        public Delegate_MANAGEMENT_SERVER_RECEIVED_GET_DEVICE_COMMANDS_SIGNAL MANAGEMENT_SERVER_RECEIVED_GET_DEVICE_COMMANDS_SIGNAL;
        public Delegate_MANAGEMENT_SERVER_RECEIVED_NEW_DEVICE_COMMAND_SIGNAL MANAGEMENT_SERVER_RECEIVED_NEW_DEVICE_COMMAND_SIGNAL;
        public Delegate_MANAGEMENT_SERVER_RECEIVED_DELETE_DEVICE_SIGNAL MANAGEMENT_SERVER_RECEIVED_DELETE_DEVICE_SIGNAL;
        public Delegate_MANAGEMENT_SERVER_RECEIVED_RESET_USER_PASSWORD MANAGEMENT_SERVER_RECEIVED_RESET_USER_PASSWORD;
        public Delegate_MANAGEMENT_SERVER_RECEIVED_SAVE_STATISTICS MANAGEMENT_SERVER_RECEIVED_SAVE_STATISTICS;
        /// <summary>
        /// Shares its delegate type with RECEIVED_CHANNEL_PACKAGES at the end of the next group, so
        /// one handler method fits both fields.
        /// </summary>
        public Delegate_MANAGEMENT_SERVER_RECEIVED_CHANNELPACKAGES MANAGEMENT_SERVER_RECEIVED_CHANNELPACKAGES;

		/// <summary>
		/// If one handler in a multicast invocation throws, the handlers added after it do not run
		/// for that signal, and the exception reaches the code that invoked the field.
		/// </summary>
		public Delegate_IS_ONLINE IS_ONLINE;
        public Delegate_IS_REGISTERED IS_REGISTERED;
        public Delegate_IS_AUTHENTICATED IS_AUTHENTICATED;
        public Delegate_LOAD_SETTINGS LOAD_SETTINGS;
        public Delegate_SAVE_SETTINGS SAVE_SETTINGS;
        public Delegate_LOCATION_CHECK_RESULT LOCATION_CHECK_RESULT;
        public Delegate_LOCATION_UPDATE_RESULT LOCATION_UPDATE_RESULT;
        /// <summary>
        /// From here several field names differ from their delegate type names (HAS_NEW_EPG_SHOW,
        /// NEW_REGISTRATION_DATA_RECEIVED, NEW_REGISTRATION_USER_DATA_RECEIVED,
        /// NEW_REGISTRATION_PAYMENT_DATA_RECEIVED, RECEIVED_TARIFF_OPTIONS_SAVED_ACK_SIGNAL), so
        /// searching by the type name alone will not find where these fields are used.
        /// </summary>
        public Delegate_HAS_NEW_EPGSHOW HAS_NEW_EPG_SHOW;
        public Delegate_NEW_REGISTRATIONDATA_RECEIVED NEW_REGISTRATION_DATA_RECEIVED;
        public Delegate_RECEIVED_REGISTRATION_USER_DATA NEW_REGISTRATION_USER_DATA_RECEIVED;
        public Delegate_RECEIVED_REGISTRATION_PAYMENT_DATA NEW_REGISTRATION_PAYMENT_DATA_RECEIVED;
        public Delegate_RECEIVED_TARIFF_PACKETS RECEIVED_TARIFF_PACKETS;
        public Delegate_RECEIVED_CURRENT_TARIFF_PACKET RECEIVED_CURRENT_TARIFF_PACKET;
        public Delegate_RECEIVED_TARIFF_OPTIONS RECEIVED_TARIFF_OPTIONS;
        public Delegate_RECEIVED_CURRENT_TARIFF_OPTIONS RECEIVED_CURRENT_TARIFF_OPTIONS;
        public Delegate_RECEIVED_TARIFF_PACKET_SAVED_ACK_SIGNAL RECEIVED_TARIFF_PACKET_SAVED_ACK_SIGNAL;
        public Delegate_RECEIVED_TARIFF_OPTION_SAVED_ACK_SIGNAL RECEIVED_TARIFF_OPTIONS_SAVED_ACK_SIGNAL;
        public Delegate_RECEIVED_RECORD_SHOW_SIGNAL RECEIVED_RECORD_SHOW_SIGNAL;
        public Delegate_RECEIVED_STOP_RECORDING_SIGNAL RECEIVED_STOP_RECORDING_SIGNAL;
        public Delegate_RECEIVED_DELETE_RECORDING_SIGNAL RECEIVED_DELETE_RECORDING_SIGNAL;
        public Delegate_RECEIVED_PREPARE_DOWNLOAD_SIGNAL RECEIVED_PREPARE_DOWNLOAD_SIGNAL;
        public Delegate_RECEIVED_SHOW_DATA_LIST RECEIVED_SHOW_DATA_LIST;
        public Delegate_RECEIVED_GET_SHOW_DATA_SIGNAL RECEIVED_GET_SHOW_DATA_SIGNAL;
        public Delegate_RECEIVED_GET_DEVICE_DATA_SIGNAL RECEIVED_GET_DEVICE_DATA_SIGNAL;
        public Delegate_RECEIVED_GET_DEVICE_COMMANDS_SIGNAL RECEIVED_GET_DEVICE_COMMANDS_SIGNAL;
        public Delegate_RECEIVED_NEW_DEVICE_COMMAND_SIGNAL RECEIVED_NEW_DEVICE_COMMAND_SIGNAL;
        public Delegate_RECEIVED_DELETE_DEVICE_SIGNAL RECEIVED_DELETE_DEVICE_SIGNAL;
        public Delegate_RECEIVED_RESET_USER_PASSWORD RECEIVED_RESET_USER_PASSWORD;
        public Delegate_RECEIVED_SAVE_STATISTICS RECEIVED_SAVE_STATISTICS;
        /// <summary>
        /// Typed with the MANAGEMENT_SERVER_ delegate, unlike its neighbours whose types carry no
        /// such prefix, so its handlers must match that delegate's signature.
        /// </summary>
        public Delegate_MANAGEMENT_SERVER_RECEIVED_CHANNELPACKAGES RECEIVED_CHANNEL_PACKAGES;

        #region SEND_SIGNALS

        /// <summary>
        /// The SEND_SIGNALS region only groups lines in the editor; it changes nothing about how
        /// these fields are declared or invoked.
        /// </summary>
        public Delegate_UPDATE_REGISTRATION_USER_DATA UPDATE_REGISTRATION_USER_DATA;
        public Delegate_UPDATE_REGISTRATION_PAYMENT_DATA UPDATE_REGISTRATION_PAYMENT_DATA;
        public Delegate_SEND_LOCATION_CHECK SEND_LOCATION_CHECK;
        public Delegate_SEND_LOCATION_UPDATE SEND_LOCATION_UPDATE;
        public Delegate_SEND_EPG_CHECK SEND_EPG_CHECK;
        public Delegate_REQUEST_REGISTRATION_DATA_UPDATE REQUEST_REGISTRATION_DATA_UPDATE;
        public Delegate_SEND_CURRENT_TARIFF_OPTIONS SEND_CURRENT_TARIFF_OPTIONS;
        public Delegate_SEND_CURRENT_TARIFF_PACKET SEND_CURRENT_TARIFF_PACKET;
        public Delegate_GET_SHOW_DATA GET_SHOW_DATA;
        public Delegate_SEND_TRY_LOGIN SEND_TRY_LOGIN;
   
        public Delegate_SEND_RECORD_SHOW SEND_RECORD_SHOW;
        public Delegate_SEND_PREPARE_DOWNLOAD SEND_PREPARE_DOWNLOAD;
        public Delegate_SEND_DELETE_RECORDING SEND_DELETE_RECORDING;
        public Delegate_SEND_STOP_RECORDING SEND_STOP_RECORDING;

        public Delegate_SEND_GET_DEVICE_DATA SEND_GET_DEVICE_DATA;
        public Delegate_SEND_GET_DEVICE_COMMANDS SEND_GET_DEVICE_COMMANDS;
        public Delegate_SEND_NEW_DEVICE_COMMAND SEND_NEW_DEVICE_COMMAND;
        public Delegate_SEND_DELETE_DEVICE SEND_DELETE_DEVICE;
        public Delegate_SEND_RESET_USER_PASSWORD SEND_RESET_USER_PASSWORD;
        public Delegate_SEND_SAVE_STATISTICS SEND_SAVE_STATISTICS;        

        /// <summary>
        /// These five RECEIVED_ download and screenshot fields sit inside the SEND_SIGNALS region
        /// although their names follow the receive pattern; the region does not change how they
        /// behave.
        /// </summary>
        public Delegate_RECEIVED_START_DOWNLOAD_SIGNAL RECEIVED_START_DOWNLOAD_SIGNAL;
        public Delegate_RECEIVED_STOP_DOWNLOAD_SIGNAL RECEIVED_STOP_DOWNLOAD_SIGNAL;
        public Delegate_RECEIVED_SCREENSHOT_SIGNAL RECEIVED_SCREENSHOT_SIGNAL;
        public Delegate_RECEIVED_DOWNLOAD_FINISHED_SIGNAL RECEIVED_DOWNLOAD_FINISHED_SIGNAL;
        public Delegate_RECEIVED_DOWNLOAD_PACKET_SIGNAL RECEIVED_DOWNLOAD_PACKET_SIGNAL;


        #endregion

        /// <summary>
        /// The hub adds no queuing or thread switching, so each handler runs on the invoking thread
        /// and finishes before the invocation returns.
        /// </summary>
        public Delegate_HAS_LIVE_TV HAS_LIVE_TV;
        public Delegate_CHANNEL_UPDATE_READY CHANNEL_UPDATE_READY;

        public Delegate_DELETE_REGISTRATION_DATA DELETE_REGISTRATION_DATA;
        public Delegate_RESET_REGISTRATION_DATA RESET_REGISTRATION_DATA;
        public Delegate_NEW_FAVOURITE_NAME NEW_FAVOURITE_NAME;

        /// <summary>
        /// These are separate fields from the RECEIVED_ tariff signals above; raising one does not
        /// raise the other unless a handler forwards it.
        /// </summary>
        public Delegate_TARIFF_PACKETS_CHANGED TARIFF_PACKETS_CHANGED;
        public Delegate_TARIFF_OPTIONS_CHANGED TARIFF_OPTIONS_CHANGED;

        /// <summary>
        /// A new signal needs only another field of a delegate type here; no initialization is
        /// required, because += on a null field simply stores the added handler.
        /// </summary>
        public Delegate_EPG_DATABASE_ENTRIES EPG_DATABASE_ENTRIES;
        public Delegate_EPG_DATA_READY EPG_DATA_READY;
     
    }
}
