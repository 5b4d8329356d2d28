/*
 * Keeps the player's option settings in one singleton: audio volumes, message wait and camera
 * speed steps, camera inversion, HUD, language, graphics quality values, gamepad choice and mouse
 * sensitivity. Step settings are stored as indices into fixed tables, and the speed properties
 * look the value up in those tables. The volume setters push each value to the BGMPlayer and
 * SEPlayer singletons. OnSave packs everything into version 2 OptionInfoSavedata, including key
 * binds. OnLoad and LoadFromJson clamp the values and restore them, and version 1 data takes its
 * graphics values from the engine's current QualitySettings. QualitySettingHelper reads and writes
 * the graphics fields.
 */
using UnityEngine;

namespace BRIMELIN {
	public class OptionInfo : SingletonMonoBehaviour<OptionInfo>, ISavedataSerializer {
		/// <summary>
		/// Wait table indexed by messageWaitIndex; a higher index means a smaller wait, down to 0
		/// at index 3, and the default index 1 gives 0.05.
		/// </summary>
		private readonly float[]	MessageWaitLevels = { 0.1f, 0.05f, 0.025f, 0.0f };
		public	int		MessageWaitLevelsLength {
			get { return MessageWaitLevels.Length; }
		}

		/// <summary>
		/// Rotation multipliers indexed by cameraSpeedIndex; the default index 1 gives 2.0.
		/// </summary>
		private readonly float[]	CameraRotateSpeedLevels = {
			1.0f, 2.0f, 4.0f,
		};
		public	int		CameraRotateSpeedLevelsLength {
			get { return CameraRotateSpeedLevels.Length; }
		}

		/// <summary>
		/// These initial values match what InitParam restores, except language, which InitParam
		/// leaves as it is.
		/// </summary>
		private	float	bgmVolume			= 0.7f;
		private	float	seVolume			= 0.7f;
		private	int		messageWaitIndex	= 1;
		private	bool	isCameraUDReverse	= false;
		private	bool	isCameraLRReverse	= false;
		private	int		cameraSpeedIndex	= 1;
		private	bool	isShowHUD			= true;
		private	string	language			= null;
		public	float	BGMVolume {
			get { return bgmVolume; }
		}
		public	float	SEVolume {
			get { return seVolume; }
		}
		/// <summary>
		/// Looks up the table at messageWaitIndex, so the index must stay in 0..3;
		/// AdjustMessageSpeed and OnLoad clamp it, while the setter below stores any value as
		/// given.
		/// </summary>
		public	float	MessageWaitSpeed {
			get { return MessageWaitLevels[messageWaitIndex]; }
		}
		public	int		MessageWaitIndex {
			get { return messageWaitIndex; }
			set { messageWaitIndex = value; }
		}
		public	bool	IsCameraUDReverse {
			get { return isCameraUDReverse; }
			set { isCameraUDReverse = value; }
		}
		public	bool	IsCameraLRReverse {
			get { return isCameraLRReverse; }
			set { isCameraLRReverse = value; }
		}
		public	float	CameraRotateSpeed {
			get { return CameraRotateSpeedLevels[cameraSpeedIndex]; }
		}
		public	int		CameraSpeedIndex {
			get { return cameraSpeedIndex; }
			set { cameraSpeedIndex = value; }
		}
		public	bool	IsShowHUD {
			get { return isShowHUD; }
			set { isShowHUD = value; }
		}
		public	string	Language {
			get { return language; }
			set { language = value; }
		}
		/// <summary>
		/// Steps the index by sign and clamps it to the table: from index 3, +1 gives 4, clamped
		/// back to 3; from 0, -1 stays 0; +2 moves two steps.
		/// </summary>
		public	void	AdjustMessageSpeed( int sign ) {
			messageWaitIndex += sign;
			messageWaitIndex = Mathf.Clamp( messageWaitIndex, 0, MessageWaitLevels.Length - 1 );
		}
		/// <summary>
		/// Same step and clamp over the three rotation speeds, so index 2 plus 1 stays 2.
		/// </summary>
		public	void	AdjustCamRotateSpeed( int sign ) {
			cameraSpeedIndex += sign;
			cameraSpeedIndex = Mathf.Clamp( cameraSpeedIndex, 0, CameraRotateSpeedLevels.Length - 1 );
		}

		/// <summary>
		/// BGM and environment sounds share this one value, because it goes both to BGMPlayer's
		/// master volume and to SEPlayer's environment volume; there is no range check here, while
		/// OnLoad clamps to 0..1.
		/// </summary>
		public	void	SetBGMVolume( float volume ) {
			bgmVolume = volume;
			SingletonMonoBehaviour<BGMPlayer>.Instance.MasterVolume = volume;
			SingletonMonoBehaviour<SEPlayer>.Instance.EnvMasterVolume = volume;
		}
		/// <summary>
		/// Only SEPlayer's sound-effect master volume follows this value.
		/// </summary>
		public	void	SetSEVolume( float volume ) {
			seVolume = volume;
			SingletonMonoBehaviour<SEPlayer>.Instance.SEMasterVolume = volume;
		}
		/// <summary>
		/// Resets the fields through InitParam, then sends the restored 0.7 volumes to the audio
		/// players; passing false resets only the stored values and leaves playback untouched.
		/// </summary>
		public	void	SetDefault( bool isApplyParam=true ) {
			InitParam();
			if ( isApplyParam == false ) {
				return;
			}
			SetBGMVolume( bgmVolume );
			SetSEVolume( seVolume );
		}
		/// <summary>
		/// Restores the audio, message, camera, HUD, gamepad and mouse values; language and the
		/// graphics quality fields keep their current values.
		/// </summary>
		private	void	InitParam() {
			bgmVolume = 0.7f;
			seVolume = 0.7f;
			messageWaitIndex = 1;
			isCameraLRReverse = false;
			isCameraUDReverse = false;
			cameraSpeedIndex = 1;
			isShowHUD = true;
			gamePad = 0;
			mouseSensitivity = 0.5f;
		}

        // 画质
        private int qualityLevel;
        public int QualityLevel
        {
            get { return qualityLevel; }
            set { qualityLevel = value; }
        }
        private bool vSync;
        public bool VSync
        {
            get { return vSync; }
            set { vSync = value; }
        }
        private int textureQuality;
        public int TextureQuality
        {
            get { return textureQuality; }
            set { textureQuality = value; }
        }
        private int antiAliasing;
        public int AntiAliasing
        {
            get { return antiAliasing; }
            set { antiAliasing = value; }
        }
        private bool softParticles;
        public bool SoftParticles
        {
            get { return softParticles; }
            set { softParticles = value; }
        }
        /// <summary>
        /// Starts at 2; ApplyCustomSetting hands it to OverwriteQualitySettings.ApplyShadow while
        /// CustomQuality is set.
        /// </summary>
        private int shadowQuality = 2;
        public int ShadowQuality
        {
            get { return shadowQuality; }
            set { shadowQuality = value; }
        }
        private float lodBias = 1f;
        public float LODBias
        {
            get { return lodBias; }
            set { lodBias =value; }
        }
        /// <summary>
        /// When true, QualitySettingHelper applies the individual fields here instead of the preset
        /// stored in QualityLevel.
        /// </summary>
        private bool customQuality=false;
        public bool CustomQuality
        {
            get { return customQuality; }
            set { customQuality = value; }
        }
        /// <summary>
        /// Assigned in the inspector; ApplyCustomSetting applies shadow quality through this
        /// object.
        /// </summary>
        [SerializeField]
        private OverwriteQualitySettings overwriteQualitySettings;
        public OverwriteQualitySettings OverwriteQualitySettings
        {
            get { return overwriteQualitySettings; }
        }

        //gamepad
        private int gamePad;
        public int GamePad {
            get { return gamePad; }
            set { gamePad = value; }
        }
        private float mouseSensitivity=0.5f;
        public float MouseSensitivity {
            get { return mouseSensitivity; }
            set { mouseSensitivity = value; }
        }
        /// <summary>
        /// Seeds the custom fields from preset 5 (Custom in QualitySettingHelper.QualityLevel),
        /// then selects preset 3 (High) as the active one. CustomQuality is true during the copy,
        /// so GetShadowQuality returns the stored ShadowQuality instead of the preset index. It is
        /// cleared afterwards, so the preset is used.
        /// </summary>
        public void FirstStart()
        {
            CustomQuality = true;
            QualitySettings.SetQualityLevel(5);
            QualitySettingHelper.CopyQualitySettingsToOptionInfo();
            CustomQuality = false;
            QualitySettings.SetQualityLevel(3);
            QualityLevel = 3;
        }

#region ISavedataSerializer
		/// <summary>
		/// Writes version 2 so OnLoad knows the graphics fields are present; key binds are filled
		/// into sd.keyBinds from the KeyBindConditionRepository singleton.
		/// </summary>
		public	Savedata	OnSave() {
			OptionInfoSavedata	sd = new OptionInfoSavedata();
			sd.version = 2;
			sd.bgmVolume = bgmVolume;
			sd.seVolume = seVolume;
			sd.messageWaitIndex = messageWaitIndex;
			sd.isCameraUDReverse = isCameraUDReverse;
			sd.isCameraLRReverse = isCameraLRReverse;
			sd.cameraSpeedIndex = cameraSpeedIndex;
			sd.isShowHUD = isShowHUD;
			sd.language = language;
            // verion 2 ~
            sd.qualityLevel = qualityLevel;
            sd.vSync = vSync;
            sd.textureQuality = textureQuality;
            sd.antiAliasing = antiAliasing;
            sd.softParticles = softParticles;
            sd.shadowQuality = shadowQuality;
            sd.customQuality = customQuality;
            sd.lodBias = lodBias;
            sd.gamepad = gamePad;
            sd.mouseSensitivity = mouseSensitivity;
			Savedata.Save( out sd.keyBinds, SingletonMonoBehaviour<KeyBindConditionRepository>.Instance );
			return	sd;
		}
		/// <summary>
		/// Expects OptionInfoSavedata and clamps values before storing them: a saved
		/// messageWaitIndex of 7 becomes 3, and a bgmVolume of 1.4 becomes 1. Volumes are only
		/// stored here, and no audio player is updated.
		/// </summary>
		public	void	OnLoad( Savedata ld ) {
			OptionInfoSavedata	sd = ld as OptionInfoSavedata;
			bgmVolume = Mathf.Clamp( sd.bgmVolume, 0.0f, 1.0f );
			seVolume = Mathf.Clamp( sd.seVolume, 0.0f, 1.0f );
			messageWaitIndex = Mathf.Clamp( sd.messageWaitIndex, 0, MessageWaitLevels.Length - 1 );
			isCameraUDReverse = sd.isCameraUDReverse;
			isCameraLRReverse = sd.isCameraLRReverse;
			cameraSpeedIndex = Mathf.Clamp( sd.cameraSpeedIndex, 0, CameraRotateSpeedLevels.Length - 1 );
			isShowHUD = sd.isShowHUD;
			language = sd.language;
            gamePad = Mathf.Clamp( sd.gamepad, 0, 1 );
            mouseSensitivity = Mathf.Clamp(sd.mouseSensitivity, 0f, 1f);
            // version 2 ~
            if (sd.version >= 2)
            {
                // The level is capped at Custom (5); texture limit is kept to 0..2, anti-aliasing
                // to 0..8 and LOD bias to 1..2.
                qualityLevel = Mathf.Clamp(sd.qualityLevel, 0, (int)QualitySettingHelper.QualityLevel.Custom);
                vSync = sd.vSync;
                textureQuality = Mathf.Clamp(sd.textureQuality, 0, 2);
                antiAliasing = Mathf.Clamp(sd.antiAliasing, 0, 8);
                softParticles = sd.softParticles;
                shadowQuality = sd.shadowQuality;
                customQuality = sd.customQuality;
                lodBias = Mathf.Clamp(sd.lodBias, 1f, 2f);
            }
            else
            {
                // Version 1 data has no graphics fields, so they are taken from the engine's
                // current QualitySettings, and qualityLevel keeps its value.
                QualitySettingHelper.CopyQualitySettingsToOptionInfo();
            }

            // Null key binds leave the repository's current bindings as they are.
            if (sd.keyBinds != null)
				Savedata.LoadDirect( SingletonMonoBehaviour<KeyBindConditionRepository>.Instance, sd.keyBinds );
		}
#endregion
#region ISavedataSerializer2
		public	System.Type	GetSavedataType() {
			return	typeof( OptionInfoSavedata );
		}
		/// <summary>
		/// Deserializes with Unity's JsonUtility and routes the result through OnLoad, so the same
		/// clamping applies.
		/// </summary>
		public	void			LoadFromJson( string json ) {
			OptionInfoSavedata	sd = (OptionInfoSavedata)UnityEngine.JsonUtility.FromJson( json, GetSavedataType() );
			OnLoad( sd );
		}
#endregion

#region ISavedataSerializer
		/// <summary>
		/// Returns OnSave's result already cast to OptionInfoSavedata.
		/// </summary>
		public	OptionInfoSavedata	MakeSavedata() {
			return (OptionInfoSavedata)OnSave();
		}
#endregion
	}
}
