/*
 * Keeps the catalogue of tariff options in a local tariffOptions table, and the customer's current
 * option per category in ten settings. loadSettings must come first: it supplies the LocalStorage,
 * creates the table if it is missing and reads the current values back. receivedTariffOptions
 * replaces the whole catalogue. receivedCurrentTariffOptions updates the current values and raises
 * TARIFF_OPTIONS_CHANGED. deleteRegistrationData empties both the table and the settings. Each
 * category holds an option id and its Buchungsdatum value, and the code always writes the two
 * together.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Collections.Generic;


using Debugging;

namespace PririVia
{
	public class TariffOptionModel 
	{		
		private static string TAG = "PririVia/TariffOptionModel";
		
		
		private LocalStorage localStorage;
		
		/// <summary>
		/// One id and Buchungsdatum pair for each category matched in receivedCurrentTariffOptions:
		/// speicher, recorder, speed, instantDownload and channelPackage; all are empty strings
		/// after deleteRegistrationData.
		/// </summary>
		private string currentSpeicherOption;
		private string currentSpeicherBuchungsdatum;
		private string currentRecorderOption;
		private string currentRecorderBuchungsdatum;
		private string currentDownloadSpeedOption;
		private string currentDownloadSpeedBuchungsdatum;
		private string currentInstantDowloadOption;
		private string currentInstantDownloadBuchungsdatum;
		private string currentChannelPackage;
		private string currentChannelPackageBuchungsdatum;
		
		/// <summary>
		/// Set once loadSettings has made sure the table exists; nothing in this class clears it
		/// again.
		/// </summary>
		private bool _dataBaseReady;

		/// <summary>
		/// Subscribes all handlers at construction; each of them except loadSettings needs
		/// localStorage, so LOAD_SETTINGS has to fire before the others.
		/// </summary>
		public TariffOptionModel ()
		{
			RalvavioDebug.Log(TAG + ": TariffOptionModel()");
			_SIGNALS.Instance.LOAD_SETTINGS += this.loadSettings;
			_SIGNALS.Instance.SAVE_SETTINGS += this.saveSettings;
			_SIGNALS.Instance.RECEIVED_TARIFF_OPTIONS += this.receivedTariffOptions;
			_SIGNALS.Instance.RECEIVED_CURRENT_TARIFF_OPTIONS += this.receivedCurrentTariffOptions;
			_SIGNALS.Instance.DELETE_REGISTRATION_DATA += this.deleteRegistrationData;
		}
		
		public bool DataBaseReady()
		{
			return _dataBaseReady;
		}
		
		public void loadSettings(LocalStorage localStorage)
		{
			RalvavioDebug.Log(TAG + ": loadSettings()");
			this.localStorage = localStorage;
			
			// CREATE runs only when the table is missing, so existing catalogue rows survive a
			// restart.
			if (!localStorage.tableExists("tariffOptions"))
			{
				localStorage.iDbCommand.CommandText = "CREATE TABLE tariffOptions (optionId INTEGER, optionKategorie varchar(64), optionWert varchar(32), pricePerDay INTEGER)";
	 			localStorage.iDbCommand.ExecuteNonQuery();				
			}
			
			_dataBaseReady = true;
			// These keys share the TariffPacketModel:: prefix with the packet model's settings but
			// use different suffixes, so the two models do not overwrite each other.
			currentSpeicherOption = localStorage.getSetting("TariffPacketModel::CurrentTarifOption_speicher");
			currentSpeicherBuchungsdatum = localStorage.getSetting("TariffPacketModel::CurrentTarifOption_speicherBuchungsdatum");
			currentRecorderOption = localStorage.getSetting("TariffPacketModel::CurrentTarifOption_recorder");
			currentRecorderBuchungsdatum = localStorage.getSetting("TariffPacketModel::CurrentTarifOption_recorderBuchungsdatum");
			currentDownloadSpeedOption = localStorage.getSetting("TariffPacketModel::CurrentTarifOption_speed");
			currentDownloadSpeedBuchungsdatum = localStorage.getSetting("TariffPacketModel::CurrentTarifOption_speedBuchungsdatum");
			currentInstantDowloadOption = localStorage.getSetting("TariffPacketModel::CurrentTarifOption_instantDownload");
			currentInstantDownloadBuchungsdatum = localStorage.getSetting("TariffPacketModel::CurrentTarifOption_instantDownloadBuchungsdatum");
			currentChannelPackage = localStorage.getSetting("TariffPacketModel::CurrentTarifOption_channelPackage");
			currentChannelPackageBuchungsdatum = localStorage.getSetting("TariffPacketModel::CurrentTarifOption_channelPackageBuchungsdatum");
		}
		
		public void saveSettings(LocalStorage localStorage)
		{
			RalvavioDebug.Log(TAG + ": saveSettings()");
			// Writes the same ten keys that loadSettings reads; receivedCurrentTariffOptions and
			// deleteRegistrationData already persist changes as they happen, so this repeats the
			// latest values.
			localStorage.setSetting("TariffPacketModel::CurrentTarifOption_speicher", currentSpeicherOption);
			localStorage.setSetting("TariffPacketModel::CurrentTarifOption_speicherBuchungsdatum", currentSpeicherBuchungsdatum);
			localStorage.setSetting("TariffPacketModel::CurrentTarifOption_recorder", currentRecorderOption);
			localStorage.setSetting("TariffPacketModel::CurrentTarifOption_recorderBuchungsdatum", currentRecorderBuchungsdatum);
			localStorage.setSetting("TariffPacketModel::CurrentTarifOption_speed", currentDownloadSpeedOption);
			localStorage.setSetting("TariffPacketModel::CurrentTarifOption_speedBuchungsdatum", currentDownloadSpeedBuchungsdatum);
			localStorage.setSetting("TariffPacketModel::CurrentTarifOption_instantDownload", currentInstantDowloadOption);
			localStorage.setSetting("TariffPacketModel::CurrentTarifOption_instantDownloadBuchungsdatum", currentInstantDownloadBuchungsdatum);
			localStorage.setSetting("TariffPacketModel::CurrentTarifOption_channelPackage", currentChannelPackage);
			localStorage.setSetting("TariffPacketModel::CurrentTarifOption_channelPackageBuchungsdatum", currentChannelPackageBuchungsdatum);
			

		}
		
		public void receivedTariffOptions(SortedList tariffOptions)
		{
			RalvavioDebug.Log(TAG + ": receivedTariffOptions");
			// The old catalogue is dropped first, so the table ends up holding only the entries of
			// this list.
			localStorage.iDbCommand.CommandText = "DELETE FROM tariffOptions";
			localStorage.iDbCommand.ExecuteNonQuery();
			
			// Each value of the outer list must itself be a SortedList with optionId,
			// optionKategorie, optionWert and pricePerDay; a missing key gives null from the
			// indexer, ToString then throws, and the rows inserted so far stay in place.
			for(int i=0; i<tariffOptions.Count; i++)
			{				
				SortedList tempTariffOptions = (SortedList)tariffOptions.GetByIndex(i);
					
				// Every value, the INTEGER columns included, is quote-escaped and written inside
				// quotes.
				string commandInsert = "INSERT INTO tariffOptions (optionId, optionKategorie, optionWert, pricePerDay)  VALUES ('" + escapeSql(tempTariffOptions["optionId"].ToString()) + "', '" + 
				                        escapeSql(tempTariffOptions["optionKategorie"].ToString()) + "', '" + escapeSql(tempTariffOptions["optionWert"].ToString()) + "', '" + 
				                        escapeSql(tempTariffOptions["pricePerDay"].ToString()) + "')";
				localStorage.iDbCommand.CommandText = commandInsert;
				localStorage.iDbCommand.ExecuteNonQuery();
			}
		}

		public void receivedCurrentTariffOptions(SortedList currentTariffOptions)
		{
			RalvavioDebug.Log(TAG + ": receivedCurrentTariffOptions: " + currentTariffOptions.Count);
		
			// Entries are matched on optionKategorie: an unknown category is skipped, and when two
			// entries share a category, the later one in the list's key order wins.
			for(int i=0; i<currentTariffOptions.Count; i++)
			{
				SortedList tempTariffOptions = (SortedList)currentTariffOptions.GetByIndex(i);
				
				// Example: a list holding one speed entry and one recorder entry updates those two
				// pairs and leaves speicher, instantDownload and channelPackage as they were.
				if(tempTariffOptions["optionKategorie"].ToString() == "speicher")
				{
					currentSpeicherOption = tempTariffOptions["optionId"].ToString();
					// For a matched category, buchungsdatum must be present; otherwise ToString on
					// null throws before the settings below are written.
					currentSpeicherBuchungsdatum = tempTariffOptions["buchungsdatum"].ToString();

					// Persisted right away rather than waiting for saveSettings.
					localStorage.setSetting("TariffPacketModel::CurrentTarifOption_speicher", currentSpeicherOption);
					localStorage.setSetting("TariffPacketModel::CurrentTarifOption_speicherBuchungsdatum", currentSpeicherBuchungsdatum);
				}
				else if(tempTariffOptions["optionKategorie"].ToString() == "recorder")
				{
					currentRecorderOption = tempTariffOptions["optionId"].ToString();
					currentRecorderBuchungsdatum = tempTariffOptions["buchungsdatum"].ToString();

					localStorage.setSetting("TariffPacketModel::CurrentTarifOption_recorder", currentRecorderOption);
					localStorage.setSetting("TariffPacketModel::CurrentTarifOption_recorderBuchungsdatum", currentRecorderBuchungsdatum);
				}
				else if(tempTariffOptions["optionKategorie"].ToString() == "speed")
				{
					currentDownloadSpeedOption = tempTariffOptions["optionId"].ToString();
					currentDownloadSpeedBuchungsdatum = tempTariffOptions["buchungsdatum"].ToString();

					localStorage.setSetting("TariffPacketModel::CurrentTarifOption_speed", currentDownloadSpeedOption);
					localStorage.setSetting("TariffPacketModel::CurrentTarifOption_speedBuchungsdatum", currentDownloadSpeedBuchungsdatum);
				}
				else if(tempTariffOptions["optionKategorie"].ToString() == "instantDownload")
				{
					currentInstantDowloadOption = tempTariffOptions["optionId"].ToString();
					currentInstantDownloadBuchungsdatum = tempTariffOptions["buchungsdatum"].ToString();
					
					localStorage.setSetting("TariffPacketModel::CurrentTarifOption_instantDownload", currentInstantDowloadOption);
					localStorage.setSetting("TariffPacketModel::CurrentTarifOption_instantDownloadBuchungsdatum", currentInstantDownloadBuchungsdatum);
				}
				else if(tempTariffOptions["optionKategorie"].ToString() == "channelPackage")
				{
					currentChannelPackage = tempTariffOptions["optionId"].ToString();
					currentChannelPackageBuchungsdatum = tempTariffOptions["buchungsdatum"].ToString();
					
					localStorage.setSetting("TariffPacketModel::CurrentTarifOption_channelPackage", currentChannelPackage);
					localStorage.setSetting("TariffPacketModel::CurrentTarifOption_channelPackageBuchungsdatum", currentChannelPackageBuchungsdatum);
				}

			}
			// Raised once after the whole list, even when it was empty or matched nothing; the
			// null check skips it when there are no subscribers.
			if (_SIGNALS.Instance.TARIFF_OPTIONS_CHANGED != null)
			{
				_SIGNALS.Instance.TARIFF_OPTIONS_CHANGED();
			}
			
		}

		public void deleteRegistrationData()
		{
			RalvavioDebug.Log (TAG + ": deleteRegistrationData");

			// Precondition: loadSettings has run, since localStorage is otherwise null.
			localStorage.iDbCommand.CommandText = "DELETE FROM tariffOptions";
			localStorage.iDbCommand.ExecuteNonQuery();
			
			// Clears all five pairs and persists them, so a later loadSettings reads empty values;
			// no TARIFF_OPTIONS_CHANGED is raised here.
			currentSpeicherOption = string.Empty;
			currentSpeicherBuchungsdatum = string.Empty;
			currentRecorderOption = string.Empty;
			currentRecorderBuchungsdatum = string.Empty;
			currentDownloadSpeedOption = string.Empty;
			currentDownloadSpeedBuchungsdatum = string.Empty;
			currentInstantDowloadOption = string.Empty;
			currentInstantDownloadBuchungsdatum = string.Empty;
			currentChannelPackage = string.Empty;
			currentChannelPackageBuchungsdatum = string.Empty;
			
			localStorage.setSetting("TariffPacketModel::CurrentTarifOption_speicher", currentSpeicherOption);
			localStorage.setSetting("TariffPacketModel::CurrentTarifOption_speicherBuchungsdatum", currentSpeicherBuchungsdatum);
			localStorage.setSetting("TariffPacketModel::CurrentTarifOption_recorder", currentRecorderOption);
			localStorage.setSetting("TariffPacketModel::CurrentTarifOption_recorderBuchungsdatum", currentRecorderBuchungsdatum);
			localStorage.setSetting("TariffPacketModel::CurrentTarifOption_speed", currentDownloadSpeedOption);
			localStorage.setSetting("TariffPacketModel::CurrentTarifOption_speedBuchungsdatum", currentDownloadSpeedBuchungsdatum);
			localStorage.setSetting("TariffPacketModel::CurrentTarifOption_instantDownload", currentInstantDowloadOption);
			localStorage.setSetting("TariffPacketModel::CurrentTarifOption_instantDownloadBuchungsdatum", currentInstantDownloadBuchungsdatum);
			localStorage.setSetting("TariffPacketModel::CurrentTarifOption_channelPackage", currentChannelPackage);
			localStorage.setSetting("TariffPacketModel::CurrentTarifOption_channelPackageBuchungsdatum", currentChannelPackageBuchungsdatum);

		}
		
		private static string escapeSql(string value)
		{
			// Same quote doubling as in the other models: each ' becomes '' and null passes
			// through.
			return value == null ? value : value.Replace("'", "''");
		}

	}
}
