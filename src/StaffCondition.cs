/*
 * Runtime and saved state for one staff member. Experience is clamped to 0..99999 and mapped to a
 * level status through the staff's level table. It also holds a trouble flag with start and reset
 * times, and running modifiers for fail rate, trouble rise rate and added time. Each
 * DecisionOperation call adjusts these modifiers from the operation and appends it to a history
 * capped at ten entries. ResetGameTime clears trouble and the modifiers. OnSave and OnLoad persist
 * the staff reference, experience, trouble flag, modifiers, added time and history, but not the
 * trouble start and reset times or the cafe work flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN {
  [Serializable]
  public class StaffCondition : ISavedataSerializer{
    public Staff staff;

    public const int MaxExperiencePoint = 99999;
    public const int MaxOperationHistory = 10;

    [SerializeField]
    private int experiencePoint;// 経験値
    [SerializeField]
    private bool trouble;// 特殊状態
    [SerializeField]
    private float addFailRate;// 失敗指数
    [SerializeField]
    private float addTrobuleRiseRate;// トラブル発生指標
    [SerializeField]
    public GameTime addTime;// 所要時間
    [SerializeField]
    public GameTime trobuleResetTime;
    [SerializeField]
    public GameTime trobuleStartTime;
    private GameTime decisionOperationTime;

    /// <summary>
    /// 今回の判定の所要時間を取得
    /// </summary>
    /// <returns></returns>
    public GameTime DecisionOperationTime() {
      return decisionOperationTime;
    }

    // キャラ固有の係数を持たせたい場合はこちら
    [SerializeField]
    public List<StaffOperation> operationHistory = new List<StaffOperation>();

    private bool enableCafeWork = true;
    public StaffCondition(Staff staff)
    {
      this.staff = staff;
    }

    public int ExperiencePoint
    {
      get { return experiencePoint; }
    }

    public bool InTrouble
    {
      get { return trouble; }
    }

    public void SetTrouble(bool trouble)
    {
      // Unlike ResetTrouble, this clears the reset timestamp instead of recording it.
      trobuleResetTime.SetTicks(0);
      this.trouble = trouble;
    }

    public bool EnableCafeWork {
      get { return enableCafeWork; }
      set { enableCafeWork = value; }
    }

    public void StartTrouble(System.TimeSpan gameTime)
    {
      trobuleStartTime.SetTicks(gameTime.Ticks);
      trouble = true;
    }
    
    public void ResetTrouble(System.TimeSpan gameTime)
    {
      // Runs only while in trouble, so a repeated call keeps the first reset time.
      if(InTrouble) {
        this.trouble = false;
        trobuleResetTime.SetTicks(gameTime.Ticks);
      }
    }

    /// <summary>
    /// 経験値を加算
    /// 上限に達したときは加算を行わない
    /// </summary>
    /// <param name="point"></param>
    public void AddExperience(int point)
    {
      // A negative point can lower experience, and the sum is clamped; e.g. 99990 plus 20 stores
      // 99999.
      experiencePoint += point;
      experiencePoint = Mathf.Clamp(experiencePoint, 0, MaxExperiencePoint);
    }

    public void SetExperience(int point)
    {
      experiencePoint = point;
      experiencePoint = Mathf.Clamp(experiencePoint, 0, MaxExperiencePoint);
    }

    /// <summary>
    /// 経験値から現在の状態を取得
    /// </summary>
    /// <returns></returns>
    public StaffStatusByLevel GetStatus()
    {
      return staff.level.Find(experiencePoint);
    }

    /// <summary>
    /// レベルから経験値を設定
    /// </summary>
    /// <param name="level"></param>
    public void SetLevel(int level) {
      // The level is turned into the required experience through the Staff table, so an unknown
      // level falls back to the table's last entry before clamping.
      int point = staff.GetLevelRequirementExperiences(level);
      SetExperience(point);
    }

    public float AddFailRate
    {
      get { return addFailRate; }
    }

    public float AddTrobuleRiseRate
    {
      get { return addTrobuleRiseRate; }
    }

    public GameTime AddTime
    {
      get { return addTime; }
    }

    /// <summary>
    /// 最後のスタッフ行動の結果を取得
    /// </summary>
    /// <returns></returns>
    public StaffOperation LastOperation
    {
      get
      {
        // Returns null when the history is empty, which GetOperationTime relies on.
        if(operationHistory.Count > 0)
        {
          return operationHistory[operationHistory.Count - 1];
        }
        return null;
      }
    }

    /// <summary>
    /// 行動の結果を確定し、ステータスに反映させる
    /// </summary>
    /// <param name="operation"></param>
    public void DecisionOperation(StaffOperation operation)
    {
      // 履歴を更新
      if (operationHistory.Count >= MaxOperationHistory)
      {
        // Dropping the oldest entry before Add keeps at most MaxOperationHistory (10) entries.
        operationHistory.RemoveAt(0);
      }

      operationHistory.Add(operation);

      // トラブル中は別係数
      addFailRate += !InTrouble ? operation.addFailRate : operation.addFailRateOnTrouble;
      addFailRate = Mathf.Clamp(addFailRate, 0f, 1f);

      if(InTrouble == false)
      {
        addTrobuleRiseRate += operation.addTrobuleRiseRate;
        addTrobuleRiseRate = Mathf.Clamp(addTrobuleRiseRate, 0f, 1f);
      }

      // 加算時間の更新
      long ticks = (!InTrouble) ? operation.addTime.Ticks : operation.addTimeOnTrouble.Ticks;
      if (operation.success)
      {
        ticks *= -1;
      }
      ticks += (addTime).Ticks;
      if(ticks < 0)
      {
        ticks = 0;
      }

      // The cap comes from the status for the current experience, so a higher level can allow a
      // longer added time.
      var status = GetStatus();
      if(status.maxOperationTime.Ticks < ticks)
      {
        ticks = status.maxOperationTime.Ticks;
      }

      addTime = new GameTime(ticks);
    }

    /// <summary>
    /// 行動結果の処理が完了する時刻
    /// </summary>
    /// <returns></returns>
    public GameTime GetOperationTime()
    {
      if(LastOperation != null)
      {
        // The finish time is the last operation's time plus the added time; with no history,
        // TimeSpan(0, MaxOperationHistory, 0), which is 10 minutes, is returned.
        return new GameTime(LastOperation.time.Ticks + AddTime.Ticks);
      }
      else
      {
        return new GameTime(new System.TimeSpan(0, MaxOperationHistory, 0));
      }
    }

    /// <summary>
    /// 失敗指標・経過時間をリセットする
    /// </summary>
    public void ResetAdditionals()
    {
      // addTime is cleared in place with SetTicks, not replaced with a new object.
      addTime.SetTicks(0);
      addFailRate = 0f;
      addTrobuleRiseRate = 0f;
    }

    /// <summary>
    /// 履歴件数取得
    /// </summary>
    /// <returns></returns>
    public int GetOperationHistoryCount() {
      return operationHistory.Count;
    }

    /// <summary>
    /// 成功した履歴の件数
    /// </summary>
    /// <returns></returns>
    public int GetSuccessOperationCount() {
      int count = 0;
      foreach(var operation in operationHistory) {
        if(operation.success) {
          count++;
        }
      }
      return count;
    }

    /// <summary>
    /// 会話テキストを取得
    /// </summary>
    /// <returns></returns>
    public string GetOperationEvaluateConversationBlock(int successCount, int effectiveHistoryCount) {
      // Returns an empty string until the history holds effectiveHistoryCount entries; after that,
      // good means the history has at least successCount successes, e.g. 7 successes against a
      // successCount of 6.
      if (GetOperationHistoryCount () < effectiveHistoryCount) {
        return string.Empty;
      }
      bool good = successCount <= GetSuccessOperationCount ();
      return staff.GetOperationEvaluateConversationBlock (good);
    }

    /// <summary>
    /// ゲーム開始時にリセットする項目
    /// </summary>
    public void ResetGameTime() {
      SetTrouble(false);
      ResetAdditionals();
    }


    public Savedata OnSave()
    {
      var savedata = new StaffConditionSavedata();
      Savedata.SaveReference(out savedata.staff, staff);
      savedata.experiencePoint = experiencePoint;
      savedata.trouble = trouble;
      savedata.addFailRate = addFailRate;
      savedata.addTrobuleRiseRate = addTrobuleRiseRate;
      // Added time is stored as raw ticks, and OnLoad writes them back into the existing addTime
      // with SetTicks.
      savedata.addTime = addTime.Ticks;
      Savedata.SaveReferenceList(out savedata.operationHistory, operationHistory);
      return savedata;
    }

    public void OnLoad(Savedata ld)
    {
      var savedata = ld as StaffConditionSavedata;
      Savedata.LoadReference(out staff, savedata.staff);
      experiencePoint = savedata.experiencePoint;
      trouble = savedata.trouble;
      addFailRate = savedata.addFailRate;
      addTrobuleRiseRate = savedata.addTrobuleRiseRate;
      addTime.SetTicks(savedata.addTime);
      Savedata.LoadReferenceList(out operationHistory, savedata.operationHistory);
    }

    public Type GetSavedataType()
    {
      return typeof(StaffConditionSavedata);
    }
  }
}
