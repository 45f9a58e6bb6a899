/*
 * Keeps the catalogue of tariff packets in a local tariffPackets table, and the current packet id
 * with its Buchungsdatum in two settings. loadSettings must run first to supply the LocalStorage,
 * create the table and read the current values. receivedTariffPackets replaces the catalogue and
 * receivedCurrentTariffPacket replaces the current packet; both raise TARIFF_PACKETS_CHANGED.
 * deleteRegistrationData empties everything without raising it.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Collections.Generic;


using Debugging;

namespace PririVia
{
	public class TariffPacketModel
	{
		private static string TAG = "PririVia/TariffPacketModel";
		
		private LocalStorage localStorage;
		
		/// <summary>
		/// Current packet id and its Buchungsdatum, both kept as strings; empty after
		/// deleteRegistrationData.
		/// </summary>
		private string aktTarifPaket;
		private string aktTarifBuchungsdatum;
		
		private bool _dataBaseReady;
		
		public TariffPacketModel()
		{
			RalvavioDebug.Log(TAG + ": TariffPacketModel()");
			_SIGNALS.Instance.LOAD_SETTINGS += this.loadSettings;
			_SIGNALS.Instance.SAVE_SETTINGS += this.saveSettings;
			_SIGNALS.Instance.RECEIVED_TARIFF_PACKETS += this.receivedTariffPackets;
			_SIGNALS.Instance.RECEIVED_CURRENT_TARIFF_PACKET += this.receivedCurrentTariffPacket;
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

			// The table is created only when it is missing, so stored packets survive a restart.
			if (!localStorage.tableExists("tariffPackets"))
			{	
				localStorage.iDbCommand.CommandText = "CREATE TABLE tariffPackets (tarifId INTEGER, tarifName varchar(64), speicher varchar(32), recorder varchar(32), speed varchar(32), instantDownload INTEGER, minDuration INTEGER, pricePerDay INTEGER, channelPackage varchar(32), bannerAds INTEGER, filmAds INTEGER)";
				localStorage.iDbCommand.ExecuteNonQuery();		
			}

			_dataBaseReady = true;
			aktTarifPaket = localStorage.getSetting("TariffPacketModel::AktTarifPaket");
			aktTarifBuchungsdatum = localStorage.getSetting("TariffPacketModel::AktTarifBuchungsdatum");
		}
		
		public void saveSettings(LocalStorage localStorage)
		{
			RalvavioDebug.Log(TAG + ": saveSettings()");
			
			localStorage.setSetting("TariffPacketModel::AktTarifPaket", aktTarifPaket);
			localStorage.setSetting("TariffPacketModel::AktTarifBuchungsdatum", aktTarifBuchungsdatum);
		}

		public void receivedTariffPackets(SortedList tariffPackets)
		{
			RalvavioDebug.Log(TAG + ":receivedTariffPackets");
			// The whole catalogue is replaced: old rows go first, so only this list's packets
			// remain.
			localStorage.iDbCommand.CommandText = "DELETE FROM tariffPackets";
			localStorage.iDbCommand.ExecuteNonQuery();
			
			for(int i=0; i<tariffPackets.Count; i++)
			{
				// Each value must be a SortedList with all eleven column keys; a missing key
				// throws on ToString and leaves the earlier rows inserted.
				SortedList tempTariffPacket = (SortedList)tariffPackets.GetByIndex(i);
					
				string commandInsert = "INSERT INTO tariffPackets (tarifId, tarifName, speicher, recorder, speed, instantDownload, minDuration, pricePerDay, channelPackage, bannerAds, filmAds) " +
				                       "VALUES ('" + escapeSql(tempTariffPacket["tarifId"].ToString()) + "', '" + escapeSql(tempTariffPacket["tarifName"].ToString()) + "', '" +
				                       escapeSql(tempTariffPacket["speicher"].ToString()) + "', '" + escapeSql(tempTariffPacket["recorder"].ToString()) + "', '" +
				                       escapeSql(tempTariffPacket["speed"].ToString()) + "', '" + escapeSql(tempTariffPacket["instantDownload"].ToString()) + "', '" +
				                       escapeSql(tempTariffPacket["minDuration"].ToString()) + "', '" + escapeSql(tempTariffPacket["pricePerDay"].ToString()) + "', '" +
				                       escapeSql(tempTariffPacket["channelPackage"].ToString()) + "', '" + escapeSql(tempTariffPacket["bannerAds"].ToString()) + "', '" +
				                       escapeSql(tempTariffPacket["filmAds"].ToString()) + "')";
				localStorage.iDbCommand.CommandText = commandInsert;
				localStorage.iDbCommand.ExecuteNonQuery();
			}
			// Listeners are notified only after all rows are in, so a reader sees the complete new
			// catalogue.
			if (_SIGNALS.Instance.TARIFF_PACKETS_CHANGED != null)
			{
				_SIGNALS.Instance.TARIFF_PACKETS_CHANGED();
			}
			_dataBaseReady = true;
			
		}
		
		public void receivedCurrentTariffPacket(SortedList currentTariffPacket)
		{
			RalvavioDebug.Log(TAG + ":receivedCurrentTariffPacket");
							
			// The argument is a single packet, not a list of packets; tarifId and buchungsdatum
			// must both be present, or ToString on null throws before anything is stored.
			aktTarifPaket = currentTariffPacket["tarifId"].ToString();
			aktTarifBuchungsdatum = currentTariffPacket["buchungsdatum"].ToString();
			// Persisted immediately, using the same keys as saveSettings.
			localStorage.setSetting("TariffPacketModel::AktTarifPaket", aktTarifPaket);
			localStorage.setSetting("TariffPacketModel::AktTarifBuchungsdatum", aktTarifBuchungsdatum);
			
			if (_SIGNALS.Instance.TARIFF_PACKETS_CHANGED != null)
			{
				_SIGNALS.Instance.TARIFF_PACKETS_CHANGED();
			}
			
		}
		
		
	
		public void deleteRegistrationData()
		{
			// Needs localStorage from loadSettings; the catalogue and the current packet are both
			// cleared.
			RalvavioDebug.Log(TAG + "TariffPacketModel::deleteRegistrationData()");
			localStorage.iDbCommand.CommandText = "DELETE FROM tariffPackets";
			localStorage.iDbCommand.ExecuteNonQuery();
					
			aktTarifPaket = string.Empty;
			aktTarifBuchungsdatum = string.Empty;
			localStorage.setSetting("TariffPacketModel::AktTarifPaket", aktTarifPaket);
			localStorage.setSetting("TariffPacketModel::AktTarifBuchungsdatum", aktTarifBuchungsdatum);
		}
		
		private static string escapeSql(string value)
		{
			// Each ' becomes '' so the value fits a quoted SQL literal; null is returned
			// unchanged.
			return value == null ? value : value.Replace("'", "''");
		}
	}
}
