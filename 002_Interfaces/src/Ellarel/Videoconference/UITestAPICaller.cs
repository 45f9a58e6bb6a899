/*
 * Drives a videoconference device controller from public, UI-bound methods, and keeps a
 * DeviceState as the record of what was last sent. Awake starts a coroutine that, after the first
 * frame, makes sure a DeviceState exists and moves the camera to its base position. Step controls
 * read a current value from DeviceState, compute and clamp a new value, send it through
 * VideoconferenceAPI and then store it back. Toggles flip the stored value first and then send the
 * command that matches the new value.
 */
using System.Collections;
using UnityEngine;


namespace Ellarel.Videoconference
{
	public class UITestAPICaller : MonoBehaviour
	{
		public DeviceState DeviceState;
		public GenericDeviceController VideoconferenceAPI;
		/// <summary>
		/// Camera target tracked locally. It is seeded from DeviceState.CameraBasePosition, each
		/// move changes it by one step, and the whole position is sent each time, not the change.
		/// </summary>
		private Vector2 currentCameraPosition;

		public void Awake()
		{
			Application.targetFrameRate = 30;

			if (VideoconferenceAPI == null)
			{
				// The check only logs. Execution continues and the initialization coroutine is
				// still started.
				Debug.LogError("To use UITestAPICaller, the VideoconferenceAPI may not be null!");
			}

			StartCoroutine(InitializeVideoConferencingSystem());
		}


		private IEnumerator InitializeVideoConferencingSystem()
		{
			// Runs after the current frame has rendered, so the null check below sees any
			// DeviceState that was assigned earlier in that frame.
			yield return new WaitForEndOfFrame();

			if (DeviceState == null)
			{
				// Fallback instance for when none was set in the scene. The methods below all read
				// DeviceState without checking it for null.
				DeviceState = new DeviceState();
			}

			//initialize camera position
			currentCameraPosition = DeviceState.CameraBasePosition;
			VideoconferenceAPI.MoveCameraTo(currentCameraPosition);
		}


		/// <summary>
		/// Changes one axis by CameraOrientationStepSize: Up and Down change y, Left adds to x and
		/// Right subtracts from x. For example, with a step of 10 from (0,0), Left and then Up give
		/// (10,10).
		/// </summary>
		private void MoveCamera(MoveCameraDirection direction)
		{
			switch (direction)
			{
				case MoveCameraDirection.Up:
					currentCameraPosition.y += DeviceState.CameraOrientationStepSize;
					break;
				case MoveCameraDirection.Down:
					currentCameraPosition.y -= DeviceState.CameraOrientationStepSize;
					break;
				case MoveCameraDirection.Left:
					currentCameraPosition.x += DeviceState.CameraOrientationStepSize;
					break;
				case MoveCameraDirection.Right:
					currentCameraPosition.x -= DeviceState.CameraOrientationStepSize;
					break;
			}

			VideoconferenceAPI.MoveCameraTo(currentCameraPosition);
		}


		public void SetBrightnessCamera(int brightness)
		{
			VideoconferenceAPI.SetBrightnessCamera(brightness);
			// State is written after the API call, so CurrentBrightness holds the last value sent,
			// and the step methods below build on it.
			DeviceState.CurrentBrightness = brightness;
		}
        
        
        /// <summary>
        /// Unlike the step methods, this does not update CurrentAudioVolume, so a later increase or
        /// decrease steps from the previously stored value.
        /// </summary>
        public void SetAudioVolume(int volume)
        {
	        VideoconferenceAPI.SetAudioVolume(volume);
        }



		public void MoveUpTest()
		{
			MoveCamera(MoveCameraDirection.Up);
		}


		public void MoveDownTest()
		{
			MoveCamera(MoveCameraDirection.Down);
		}


		public void MoveLeftTest()
		{
			MoveCamera(MoveCameraDirection.Left);
		}


		public void MoveRightTest()
		{
			MoveCamera(MoveCameraDirection.Right);
		}


		public void BrightnessModeAutoCamera()
		{
			VideoconferenceAPI.BrightnessModeAutoCamera();
		}


		public void DecreaseBrightnessCamera()
		{
			// Steps down by one from the stored brightness, with no range check here. For example,
			// 5 becomes 4.
			int newValue = DeviceState.CurrentBrightness - 1;
			VideoconferenceAPI.SetBrightnessCamera(newValue);
			DeviceState.CurrentBrightness = newValue;
		}


		public void IncreaseBrightnessCamera()
		{
			int newValue = DeviceState.CurrentBrightness + 1;
			VideoconferenceAPI.SetBrightnessCamera(newValue);
			DeviceState.CurrentBrightness = newValue;
		}

		public void DecreaseAudioVolume()
		{
			// Five-unit step with a floor of 0. For example, 3 gives -2, which is clamped to 0
			// before it is sent and stored.
			int newValue = DeviceState.CurrentAudioVolume - 5;
			if (newValue < 0)
				newValue = 0;
			VideoconferenceAPI.SetAudioVolume(newValue);
			DeviceState.CurrentAudioVolume = newValue;
		}


		public void IncreaseAudioVolume()
		{
			// Five-unit step with a ceiling of 100. For example, 98 gives 103, which is clamped to
			// 100.
			var newValue = DeviceState.CurrentAudioVolume + 5;
			if (newValue > 100)
				newValue = 100;

			VideoconferenceAPI.SetAudioVolume(newValue);
			DeviceState.CurrentAudioVolume = newValue;
		}


		public void ToggleAudioVolumeMute()
		{
			// The flag is flipped first, and its new value then picks mute or unmute, so the
			// stored flag and the last command always agree.
			DeviceState.AudioVolumeMute = !DeviceState.AudioVolumeMute;

			if (DeviceState.AudioVolumeMute)
			{
				VideoconferenceAPI.AudioVolumeMute();
			}
			else
			{
				VideoconferenceAPI.AudioVolumeUnmute();
			}
		}


		public void MicrophoneMuteToggle()
		{
			// Same flip-then-send pattern as the audio mute, applied to the microphones flag.
			DeviceState.MicrophonesMute = !DeviceState.MicrophonesMute;

			if (DeviceState.MicrophonesMute)
			{
				VideoconferenceAPI.MicrophoneMute();
			}
			else
			{
				VideoconferenceAPI.MicrophoneUnmute();
			}
		}

		/* PiP */
		public void SetPiPPositionOnScreenLowerLeft()
		{
			VideoconferenceAPI.SetPiPPositionOnScreen(PiPPositionTypes.LowerLeft, null);
		}


		public void SetPiPPositionOnScreenCenterLeft()
		{
			VideoconferenceAPI.SetPiPPositionOnScreen(PiPPositionTypes.CenterLeft, null);
		}


		public void SetPiPPositionOnScreenUpperLeft()
		{
			VideoconferenceAPI.SetPiPPositionOnScreen(PiPPositionTypes.UpperLeft, null);
		}


		public void SetPiPPositionOnScreenLowerRight()
		{
			VideoconferenceAPI.SetPiPPositionOnScreen(PiPPositionTypes.LowerRight, null);
		}


		public void SetPiPPositionOnScreenCenterRight()
		{
			VideoconferenceAPI.SetPiPPositionOnScreen(PiPPositionTypes.CenterRight, null);
		}


		public void SetPiPPositionOnScreenUpperRight()
		{
			VideoconferenceAPI.SetPiPPositionOnScreen(PiPPositionTypes.UpperRight, null);
		}


		public void SetPiPPositionOnScreenUpperCenter()
		{
			VideoconferenceAPI.SetPiPPositionOnScreen(PiPPositionTypes.UpperCenter, null);
		}

		/* Contrast */
		public void IncreaseContrastCamera()
		{
			// Going by the code, this changes CurrentFocus through SetFocusCamera, in steps of
			// 1000 capped at 65535. For example, 65000 gives 66000, which is sent as 65535.
			var newValue = DeviceState.CurrentFocus + 1000;
			if (newValue > 65535)
				newValue = 65535;

			VideoconferenceAPI.SetFocusCamera(newValue);
			DeviceState.CurrentFocus = newValue;
		}


		public void DecreaseContrastCamera()
		{
			// Floor of 0. For example, 500 gives -500, which is sent and stored as 0.
			var newValue = DeviceState.CurrentFocus - 1000;
			if (newValue < 0)
				newValue = 0;

			VideoconferenceAPI.SetFocusCamera(newValue);
			DeviceState.CurrentFocus = newValue;

		}

		public void ResetContrastCamera()
		{
			// Calls AutoFocus without touching CurrentFocus, so the next manual step starts from
			// the last manual value.
			VideoconferenceAPI.AutoFocus();
		}

		/* Zoom */
		public void DecreaseZoomCamera()
		{
			// Zoom step of 200 with a floor of 0. For example, 150 gives -50, which becomes 0.
			int newValue = DeviceState.CurrentZoom - 200;
			if (newValue < 0)
				newValue = 0;

			VideoconferenceAPI.SetZoomCamera(newValue);
			DeviceState.CurrentZoom = newValue;

		}


		public void IncreaseZoomCamera()
		{
			// Ceiling of 8000. For example, 7900 gives 8100, which becomes 8000.
			int newValue = DeviceState.CurrentZoom + 200;
			if (newValue > 8000)
				newValue = 8000;

			VideoconferenceAPI.SetZoomCamera(newValue);
			DeviceState.CurrentZoom = newValue;
		}

		public void SwitchConnectionTypeOther()
		{
			// Every connection-type method sends its source type with the same second argument, 1.
			// The DVD variant maps to mediaplayer.
			VideoconferenceAPI.SetVideoInputSourceType(VideoInputSourceTypes.other, 1);
		}


		public void SwitchConnectionTypeCamera()
		{
			VideoconferenceAPI.SetVideoInputSourceType(VideoInputSourceTypes.camera, 1);
		}


		public void SwitchConnectionTypePC()
		{
			VideoconferenceAPI.SetVideoInputSourceType(VideoInputSourceTypes.PC, 1);
		}


		public void SwitchConnectionTypeDVD()
		{
			VideoconferenceAPI.SetVideoInputSourceType(VideoInputSourceTypes.mediaplayer, 1);
		}


		public void SwitchConnectionTypeDocumentCamera()
		{
			VideoconferenceAPI.SetVideoInputSourceType(VideoInputSourceTypes.document_camera, 1);
		}


		public void SwitchConnectionTypeWhiteboard()
		{
			VideoconferenceAPI.SetVideoInputSourceType(VideoInputSourceTypes.whiteboard, 1);
		}


		public void StandbyOn()
		{
			VideoconferenceAPI.StandbyOnCommand();
		}


		public void StandbyOff()
		{
			VideoconferenceAPI.StandbyOffCommand();
		}


		public void ToggleLanguage()
		{
			// Only English switches to German, and any other stored language switches to English.
			// The result is stored before it is sent.
			if (DeviceState.Language == Locale.English)
			{
				DeviceState.Language = Locale.German;
			}
			else
			{
				DeviceState.Language = Locale.English;
			}

			VideoconferenceAPI.SetMenuLanguage(DeviceState.Language);
		}


		public void ToggleDTMF()
		{
			// The flag is flipped, and the same fixed tone string is sent on each call whatever
			// the new flag value is.
			DeviceState.IsDTMFActive = !DeviceState.IsDTMFActive;

			VideoconferenceAPI.SendDtmf("112163 112196 11#9632 ##9696");
		}


		public void ConnectToServiceHotline()
		{
			VideoconferenceAPI.SetOutgoingCall(DeviceState.ServiceHotlineNumber);
		}


		public void SwitchInputSource()
		{
			// Alternates between sources 1 and 2. Any stored value other than 1 becomes 1.
			if (DeviceState.CurrentPresentationSource == 1)
			{
				DeviceState.CurrentPresentationSource = 2;
			}
			else
			{
				DeviceState.CurrentPresentationSource = 1;
			}

			VideoconferenceAPI.SetPresentationSource(DeviceState.CurrentPresentationSource);
		}


		public void TogglePresentationScreen()
		{
			DeviceState.IsPresentationActive = !DeviceState.IsPresentationActive;

			// Start uses LocalRemote mode with argument 1, and stop takes no arguments.
			if (DeviceState.IsPresentationActive)
			{
				VideoconferenceAPI.StartPresentation(SendingMode.LocalRemote, 1);
			}
			else
			{
				VideoconferenceAPI.StopPresentation();
			}
		}

		public void ToggleCamera()
		{
			// Only On switches to Off, and any other mode becomes On. The new mode is then sent.
			if (DeviceState.CameraActiveMode == CameraActiveMode.On)
			{
				DeviceState.CameraActiveMode = CameraActiveMode.Off;
			}
			else
			{
				DeviceState.CameraActiveMode = CameraActiveMode.On;
			}

			VideoconferenceAPI.SetCameraActiveMode(DeviceState.CameraActiveMode);
		}


		public void CallSavedUserId()
		{
			VideoconferenceAPI.SetOutgoingCall("NumberOfUserWithIncomingID");
		}


		public void FinishActiveCall()
		{
			VideoconferenceAPI.SetFinishActiveCall(99);
		}


		public void StartCall()
		{
			string callnumber = "+4915550100000";
			VideoconferenceAPI.SetOutgoingCall(callnumber);
		}


		public void OpenPhonebook()
		{
			// Phonebook and call-history results both go to OnFinish.
			VideoconferenceAPI.PhonebookSearch(OnFinish);
		}


		public void GetLatestThreeRedialNumbers()
		{
			// The filter comes from DeviceState, so changing CurrentCallHistoryFilterType changes
			// what this requests.
			VideoconferenceAPI.GetCallHistory(OnFinish, DeviceState.CurrentCallHistoryFilterType);
		}


		public void DeleteDialedNumber()
		{
			VideoconferenceAPI.DeleteCallHistoryEntry(47);
		}


		public void SendTelnetCommandToExtron(string command)
		{
			VideoconferenceAPI.SendExtronCommand(command);
		}


		public void ConnectExtron()
		{
			VideoconferenceAPI.ConnectExtron();
		}


		private void OnFinish(ResponseDTO response)
		{
			// Logs only Result, so an error message carried in the response does not appear here.
			Debug.Log(response.Result);
		}
	}
}
