/*
 * LoadAsyncNonplayableBGM builds a bundle name from a member's lowered name, the same name
 * BGMPlayer derives from the matching Key, so the two enums' names must stay in step.
 */
namespace BRIMELIN
{
	/// <summary>
	/// 会話(Fungus)で鳴らすBGMの名前(__NONE__以外はBGMPlayer.Keyの先頭の「k」を除いたものと同じ)
	/// </summary>
	public enum BGMKeyName
	{
		__NONE__,
		BgmCafe,
		BgmFieldPrairie,
		BgmFieldForest,
		BgmMainTheme,
		BgmEventHorror,
		BgmEventNoisy,
		BgmEventPeaceful,
		BgmEventSorrow,
		BgmEventTension,
		BgmEventComical,
		BgmEventComical_2,
		BgmEventRainyBride,
		BgmEventResolve,
		BgmFieldPlateau,
		BgmFieldRockzone,
		BgmFieldHill,
		BgmFieldRiverSide,
		BgmFieldVolcano,
		BgmEnding,
		BgmCharaSelect,
		BgmOpening,
		BgmEnding_2,
		BgmEpilogue_1,
		BgmEpilogue_2,
		BgmEpilogue_3,
	}
}
