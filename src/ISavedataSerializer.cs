/*
 * Contract between the save coordinator and each saveable object, plus IReferenceSaveableObject
 * for assets that are stored by SavedataID. GetSavedataType must name the type that OnSave
 * returns.
 */
using System;

namespace BRIMELIN
{
	/// <summary>
	/// セーブ対象のクラスが実装するインターフェース
	/// OnSaveで自身の状態をSavedataに書き出し、OnLoadでSavedataから状態を戻す。
	/// GetSavedataTypeはOnSaveが返す(OnLoadが受け取る)Savedataの型。
	/// </summary>
	public interface ISavedataSerializer
	{
		Savedata OnSave();
		void OnLoad(Savedata ld);
		Type GetSavedataType();
	}

	/// <summary>
	/// SavedataIDで参照を保存できるアセット(SavedataObjectReference経由で保存・復元される)
	/// </summary>
	public interface IReferenceSaveableObject
	{
		SavedataID GetSavedataID();
	}
}
