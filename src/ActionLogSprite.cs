/*
 * An asset holding the icons used by action log panels; recipe piece icons are picked by index.
 */
using UnityEngine;

namespace BRIMELIN
{
[CreateAssetMenu(menuName = "BRIMELIN/ActionLogSprite")]
public class ActionLogSprite : ScriptableObject
{
	public Sprite ManureIcon 
	{
		get { return manureIcon; }
	}
	public Sprite ScalesFragmentIcon
	{
		get { return scalesFragmentIcon; }
	}
	public Sprite TamagodoriIcon
	{
		get { return tamagodoriIcon; }
	}
	public Sprite GetPieceIcon(int index)
	{
		// An index outside the array throws IndexOutOfRangeException.
		return recipePieceIcons[index];
	}
	#region SerializeField
	[SerializeField]
	private Sprite[] recipePieceIcons;

	[SerializeField] 
	private Sprite manureIcon;

	[SerializeField] 
	private Sprite scalesFragmentIcon;

	[SerializeField] 
	private Sprite tamagodoriIcon;
	#endregion
}
}
