/*
 * Lets a user pick one of the child characters, toggle its attachments and drive its animation
 * layers through IMGUI windows, while axis input spins this object and moves the main camera along
 * z. Start collects the characters, activates the first one already active (or the first one if
 * none is), then registers the windows with IMGUIWindowOwner. Every window shares WindowCallback,
 * which maps the id the owner hands back to a WindowID and draws that window. The selected
 * character index and the scroll offsets are kept in fields, so they persist from frame to frame.
 */
namespace BRIMELIN {

using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UI = UnityEngine.UI;

public class AnimationViewerController : MonoBehaviour
{
	/// <summary>
	/// One slot per scroll area in scrollViewPositions; Num is the slot count, so new entries
	/// belong before it.
	/// </summary>
	enum ScrollView
	{
		Characters = 0,
		Attachments,
		AnimationsBase,
		AnimationsFace,
		AnimationsEye,

		Num
	};

	/// <summary>
	/// Indexes windowIds; Num is both the array length and the "no match" value in WindowCallback.
	/// </summary>
	enum WindowID
	{
		Characters = 0,
		Attachments,
		Animations,
		uSky,

		Num,
	};

	AnimationViewerCharacter[] characters;
	string[]					characterNames;
	int							selectCharacter;

	/// <summary>
	/// Ids returned by AddEntry, stored at the index of their WindowID.
	/// </summary>
	int[]						windowIds;
	int							animationTabIndex;
	string[]					animationTabNames;
	Vector2[]					scrollViewPositions;

	[SerializeField]
	float rotateSpeed = 2.0f;
	[SerializeField]
	float zoomSpeed = 0.05f;


	void Start()
	{
		characters		= GetComponentsInChildren<AnimationViewerCharacter>( true );
		characterNames	= new string[characters.Length];
		for( int i = 0; i < characters.Length; ++i )
			characterNames[i] = characters[i].name;

		// Stays 0 when no character is active, so the first one gets shown.
		int index = 0;
		for( int i = 0; i < characters.Length; ++i )
		{
			if( characters[i].gameObject.activeSelf )
			{
				index = i;
				break;
			}
		}
		ChangeCharacter( index );

		InitDebugWindows();
	}
	
	void Update()
	{
		float input_x = CrossPlatformInputManager.GetAxis( InputAlias.Horizontal );
		float input_y = CrossPlatformInputManager.GetAxis( InputAlias.Vertical );

		var angle = transform.localEulerAngles;
		// Applied per frame, not scaled by time: with rotateSpeed 2 and input_x 1, the yaw drops
		// by 2 degrees each frame.
		angle.y += rotateSpeed * -input_x;
		transform.localEulerAngles = angle;

		var pos = Camera.main.transform.position;
		// Moves the camera along world z, e.g. 0.05 units per frame at full vertical input.
		pos.z += zoomSpeed * input_y;
		Camera.main.transform.position = pos;
	}

	void ChangeCharacter( int index )
	{
		selectCharacter = index;
		for( int i = 0; i < characters.Length; ++i )
		{
			// Deactivates every other character, so only the selection stays visible.
			characters[i].gameObject.SetActive( i == selectCharacter );
		}
		characters[selectCharacter].ResetAnimations();
	}

	void InitDebugWindows()
	{
		IMGUIWindowOwner imguiWindowOwner = IMGUIWindowOwner.Instance;
		// Windows are registered only when an owner exists; tab names and scroll slots are set up
		// either way.
		if( imguiWindowOwner )
		{
			imguiWindowOwner.VisibleWindows = true;

			var screenSize	= imguiWindowOwner.GuiScreenSize;
			windowIds		= new int[(int)WindowID.Num];
			{
				var id		= WindowID.Characters;
				var size	= new Vector2( 240, 600 );
				var rect	= new Rect( 0, 0, size.x, size.y );
				var entry	= new IMGUIWindowOwner.Entry(
									rect,
									id.ToString(),
									WindowCallback );
				windowIds[(int)id] = imguiWindowOwner.AddEntry( entry );
			}
			{
				var id		= WindowID.Attachments;
				var size	= new Vector2( 320, 250 );
				// Anchored bottom-left: with a GUI height of 1080 the window starts at y = 830.
				var rect	= new Rect( 0, screenSize.y-size.y, size.x, size.y );
				var entry	= new IMGUIWindowOwner.Entry(
									rect,
									id.ToString(),
									WindowCallback );
				windowIds[(int)id] = imguiWindowOwner.AddEntry( entry );
			}
			{
				var id		= WindowID.Animations;
				var size	= new Vector2( 320, 900 );
				// Anchored top-right by subtracting the width from the GUI width.
				var rect	= new Rect( screenSize.x-size.x, 0, size.x, size.y );
				var entry	= new IMGUIWindowOwner.Entry(
									rect,
									id.ToString(),
									WindowCallback );
				windowIds[(int)id] = imguiWindowOwner.AddEntry( entry );
			}
			{
				var id		= WindowID.uSky;
				var size	= new Vector2( 360, 48 );
				// Centred horizontally: a GUI width of 1920 gives x = (1920 - 360) * 0.5 = 780.
				var rect	= new Rect( (screenSize.x-size.x)*0.5f, 0, size.x, size.y );
				var entry	= new IMGUIWindowOwner.Entry(
									rect,
									id.ToString(),
									WindowCallback );
				windowIds[(int)id] = imguiWindowOwner.AddEntry( entry );
			}
		}

		animationTabNames	= new string[3];
		// Tab i is cast back to Layer i in WindowCallback and indexes scrollViewTable, so all
		// three orders must match.
		for( int i = 0; i < 3; ++i )
		{
			var id = (AnimationViewerCharacter.Layer)i;
			animationTabNames[i] = id.ToString();
		}

		scrollViewPositions = new Vector2[(int)ScrollView.Num];
		for( int i = 0; i < scrollViewPositions.Length; ++i )
		{
			scrollViewPositions[i] = Vector2.zero;
		}
	}

	void WindowCallback( int windowID )
	{
		var character = characters[selectCharacter];

		// An unmatched id leaves Num, which hits no case, but the window can still be dragged.
		var window_id	= WindowID.Num;
		for( int i = 0; i < (int)WindowID.Num; ++i )
		{
			if( windowIds[i] == windowID )
			{
				window_id = (WindowID)i;
				break;
			}
		}

		switch( window_id )
		{

		case WindowID.Characters:
			{
				int			id		= (int)ScrollView.Characters;
				scrollViewPositions[id]
									= GUILayout.BeginScrollView( scrollViewPositions[id] );

				int			select	= GUILayout.SelectionGrid(
												selectCharacter, characterNames, 1 );
				// SelectionGrid returns the current index unless another entry was clicked.
				if( select != selectCharacter )
				{
					ChangeCharacter( select );
				}

				GUILayout.EndScrollView();

			} break;


		case WindowID.Attachments:
			{
				AttachmentChanger	charge	= character.GetAttachmentChanger();
				// Without an AttachmentChanger or attachments, only a 1-pixel space is drawn.
				if( charge && !charge.Attachments.IsNullOrEmpty() )
				{
					int				id		= (int)ScrollView.Attachments;
					scrollViewPositions[id]
											= GUILayout.BeginScrollView( scrollViewPositions[id] );

					Attachment[]	attachments	= charge.Attachments;
					for( int i = 0; i < attachments.Length; ++i )
					{
						// The changer is called only when the toggle actually flipped.
						bool	before	= charge.IsVisibleAttachment(i);
						bool	after	= GUILayout.Toggle( before, attachments[i].name );
						if( before != after )
						{
							charge.SetVisibleAttachment( i, after );
						}
					}

					GUILayout.EndScrollView();
				}
				else
				{
					GUILayout.Space( 1.0f );
				}

			} break;


		case WindowID.Animations:
			{
				animationTabIndex	= GUILayout.Toolbar( animationTabIndex, animationTabNames );
				GUILayout.Space( 16 );


				// Gives each layer tab its own scroll slot, so switching tabs keeps each list's
				// offset.
				ScrollView[] scrollViewTable =
				{
					ScrollView.AnimationsBase,
					ScrollView.AnimationsFace,
					ScrollView.AnimationsEye,
				};

				int			id		= (int)scrollViewTable[animationTabIndex];
				scrollViewPositions[id]
									= GUILayout.BeginScrollView( scrollViewPositions[id] );

				var			layer	= (AnimationViewerCharacter.Layer)animationTabIndex;
				var			layerParam	= character.GetLayerParam( layer );

				int			select	= GUILayout.SelectionGrid(
												layerParam.animationIndex,
												layerParam.animationNames, 1 );
				if( select != layerParam.animationIndex )
				{
					character.ChangeAnimation( layer, select );
				}

				GUILayout.EndScrollView();
				GUILayout.Space( 16 );


				// The toggle and the slider write their values straight back into layerParam every
				// frame; speed is limited to 0.1–2.0.
				layerParam.animationRepeat
									= GUILayout.Toggle( layerParam.animationRepeat, "Repeat" );

				GUILayout.Label( string.Format( "Speed: {0:f2}", layerParam.animationSpeed ) );
				layerParam.animationSpeed
									= GUILayout.HorizontalSlider( layerParam.animationSpeed, 0.1f, 2.0f );

				// GUI.skin is shared by all IMGUI drawing, so the box alignment is changed only
				// around this box and then restored.
				var	alignment	= GUI.skin.box.alignment;
				GUI.skin.box.alignment	= TextAnchor.MiddleLeft;
				GUILayout.Box( character.GetLayerInfo( layer ) );
				GUI.skin.box.alignment	= alignment;

			} break;


		case WindowID.uSky:
			{
				var			sky		= usky.uSkyTimeline.instance;
				if( sky )
				{
					GUILayout.BeginHorizontal();
					{
						var	option	= GUILayout.Width( 140.0f );

						GUILayout.BeginVertical();
						{
							// Timeline is in hours: 13.5 gives "13:30"; at 24.0 TimeSpan.Hours is
							// 0, so it shows "00:00".
							System.TimeSpan	ts	= System.TimeSpan.FromHours( sky.Timeline );
						
							var	strBuilder	= new System.Text.StringBuilder();
							strBuilder.Append( "Timeline: " );
							strBuilder.Append( ts.Hours.ToString( "d2" ) );
							strBuilder.Append( ":" );
							strBuilder.Append( ts.Minutes.ToString( "d2" ) );

							GUILayout.Label( strBuilder.ToString(), option );
							sky.Timeline	= GUILayout.HorizontalSlider( sky.Timeline, 0.0f, 24.0f, option );
						}
						GUILayout.EndVertical();

						GUILayout.Space( 20 );

						option	= GUILayout.Width( 200.0f );

						GUILayout.BeginVertical();
						{
							var	strBuilder	= new System.Text.StringBuilder();
							strBuilder.Append( "SunDirection: " );
							strBuilder.Append( sky.SunDirection.ToString( "f1" ) );

							GUILayout.Label( strBuilder.ToString(), option );
							// Sun direction is edited in the range -180 to 180.
							sky.SunDirection= GUILayout.HorizontalSlider( sky.SunDirection, -180.0f, 180.0f, option );
						}
						GUILayout.EndVertical();
					}
					GUILayout.EndHorizontal();
				}
				else
				{
					GUILayout.Space( 1.0f );
				}
			} break;

		}

		// Called after the content, so any area not used by a control drags the window.
		GUI.DragWindow();
	}
}

}
