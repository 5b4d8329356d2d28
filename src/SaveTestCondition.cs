/*
 * Follows the ISavedataSerializer pattern: OnSave copies live fields into a Savedata subclass,
 * OnLoad copies them back, and GetSavedataType names that subclass. The repository converts its
 * whole list with Savedata.SaveDataList and LoadDataList, which build a new SaveTestCondition for
 * each saved entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
[Serializable]
public class SaveTestCondition : ISavedataSerializer
{
	public SaveTestScriptableObject testData;
	public int intMember;

	public Savedata OnSave()
	{
		SaveTestConditionSavedata ret = new SaveTestConditionSavedata();
		// The ScriptableObject is stored as a reference, not by value, and is resolved again on
		// load through the matching Load call.
		ret.testData.Save(this.testData);
		ret.intMember = this.intMember;

		return ret;
	}

	public void OnLoad(Savedata ld)
	{
		// A Savedata of any other type makes this cast yield null, and the next line then throws.
		var loaddata = ld as SaveTestConditionSavedata;

		loaddata.testData.Load(out this.testData);
		this.intMember = loaddata.intMember;
	}
	
	public Type GetSavedataType() { return typeof( SaveTestConditionSavedata ); }
}

public class SaveTestConditionRepository : SingletonMonoBehaviour<BRIMELIN.SaveTestConditionRepository>, ISavedataSerializer
{
	public List<SaveTestCondition> list = new List<SaveTestCondition>();

	public Savedata OnSave()
	{
		SaveTestConditionRepositorySavedata ret = new SaveTestConditionRepositorySavedata();

		Savedata.SaveDataList<BRIMELIN.SaveTestConditionSavedata, SaveTestCondition>(out ret.list, this.list);
		
		return ret;
	}

	public void OnLoad(Savedata sd)
	{
		SaveTestConditionRepositorySavedata loaddata = (SaveTestConditionRepositorySavedata)sd;
		
		// Replaces list with a newly built list rather than refilling the existing one.
		Savedata.LoadDataList(out this.list, loaddata.list);
	}


	public Type GetSavedataType() { return typeof( SaveTestConditionRepositorySavedata ); }

}

}
