/*
 * Keeps one progress record per quest, built fresh by NewGame from the quest repository's list and
 * held both in an ordered list and in a dictionary keyed by quest for lookup. Initialize must run
 * before anything else (Awake calls it), because it resolves the repository and creates the
 * collections that NewGame clears and refills. The main-story accessors read the main quest's
 * progress number and ask the quest for the task that matches it. Saving writes the list. Loading
 * first resets through NewGame, then overwrites the records whose saved quest reference still
 * resolves.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace BRIMELIN {
  public class QuestConditionRepository : SingletonMonoBehaviour<QuestConditionRepository>, ISavedataSerializer {
    [SerializeField]
    QuestRepository questRepository;
    [SerializeField]
    Quest questMain;
    [SerializeField]
    List<QuestCondition> questConditions;
    /// <summary>
    /// Only in debug builds, NewGame writes this value into the main quest's progress as a head
    /// start.
    /// </summary>
    [SerializeField]
    int developStartProgress = 80000;

    Dictionary<Quest, QuestCondition> questConditionDictionary = new Dictionary<Quest, QuestCondition>();

    protected override void Awake() {
      base.Awake();
      Initialize();
    }
    public void Initialize() {
      // Falls back to the singleton repository when none is assigned in the inspector.
      if (questRepository == null) {
        questRepository = QuestRepository.Instance;
      }
      questConditions = new List<QuestCondition>();
      questConditionDictionary = new Dictionary<Quest, QuestCondition>();
      NewGame();
    }
    public void NewGame() {
      questConditions.Clear();
      questConditionDictionary.Clear();
      List<Quest> questList = questRepository.GetList();
      foreach (Quest quest in questList) {
        QuestCondition questCondition = new QuestCondition();
        questCondition.quest = quest;
        questConditions.Add(questCondition);
        // Dictionary.Add throws if the repository list contains the same quest twice.
        questConditionDictionary.Add(quest, questCondition);
      }

      if (Debug.isDebugBuild) {
        // Find returns null when questMain is not in the repository's list, and the head start is
        // then skipped.
        QuestCondition questCondition = Find(questMain);
        if (questCondition != null) {
          questCondition.progress = developStartProgress;
        }
      }
    }

    public QuestCondition Find(Quest quest) {
      if (questConditionDictionary.TryGetValue(quest, out var result)) {
        return result;
      }
      return null;
    }
    public List<QuestCondition> GetList() {
      return questConditions;
    }
    public int QuestMainProgress {
      get {
        QuestCondition progress = Find(questMain);
        // A main quest with no record reports 0 instead of failing.
        if (progress == null) {
          return 0;
        }
        return progress.progress;
      }
    }
    public Quest QuestMain {
      get {
        return questMain;
      }
    }
    public QuestCondition QuestMainCondition {
      get {
        return Find(questMain);
      }
    }
    public QuestTask MainQuestCurrentTask {
      get {
        // The quest picks the task from the raw progress number, and MainQuestCurrentTaskProgress
        // returns that task's own progress value.
        return QuestMain.GetCurrentTask(QuestMainCondition.progress);
      }
    }
    public QuestTask MainQuestPrevTask {
      get {
        return QuestMain.GetPrevTask(QuestMainCondition.progress);
      }
    }
    public int MainQuestCurrentTaskProgress {
      get {
        return QuestMain.GetCurrentTask(QuestMainCondition.progress).progress;
      }
    }
    public bool NeedStoryConversationAfterResetNpc() {
      return QuestMain.NeedStoryConversationAfterResetNpc(QuestMainCondition.progress);
    }
    public int GetCurrentTaskProgress(Quest quest) {
      QuestCondition progress = Find(quest);
      QuestTask task = quest.GetCurrentTask(progress.progress);
      return task.progress;
    }
    public static void AppendDebugText(ref StringBuilder builder) {
      // Returns without appending when no instance exists yet.
      if (instance == null) {
        return;
      }
      var currentTask = instance.MainQuestCurrentTask;
      builder.AppendFormat("{0}: {1}({2})\n", currentTask.name, currentTask.progress, instance.QuestMainProgress);
    }

    public Savedata OnSave() {
      QuestConditionRepositorySavedata ls = new QuestConditionRepositorySavedata();
      Savedata.SaveDataList(out ls.questConditions, questConditions);
      return ls;
    }

    public void OnLoad(Savedata ld) {
      // Resetting first means quests missing from the save keep their new-game state.
      NewGame();

      QuestConditionRepositorySavedata ls = ld as QuestConditionRepositorySavedata;
      foreach (QuestConditionSavedata qcs in ls.questConditions) {
        Quest quest;
        Savedata.LoadReference<Quest>(out quest, qcs.quest);
        // Saved entries whose quest reference does not resolve are skipped.
        if (quest == null) {
          continue;
        }
        QuestCondition condition = Find(quest);
        // The existing record is filled in place from qcs, so the list and dictionary still refer
        // to the same object.
        Savedata.LoadDirect(condition, qcs);
      }
    }

    /// <summary>
    /// OnLoad casts its argument to this type.
    /// </summary>
    public System.Type GetSavedataType() {
      return typeof(QuestConditionRepositorySavedata);
    }
  }
}
