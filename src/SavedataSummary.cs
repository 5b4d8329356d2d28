/*
 * Header for a save file, holding save and play times, player and dragon names and main quest
 * progress; GameSaveThread serializes it with JsonUtility into the SUMM chunk. The private file
 * name and number have no SerializeField attribute, so JsonUtility skips them, and OnSummaryLoad
 * fills them after loading.
 */
using System;
using System.IO;

namespace BRIMELIN
{
    [Serializable]
    public class SavedataSummary : Savedata
    {
        private string fileName;
        private int fileNo;

        public long saveTime;
        public long playTime;
        public string playerName;
        public string doragonName;
        public int mainQuestProgress;

        public string FileName { get { return this.fileName; } }
        public int FileNo { get { return this.fileNo; } }
        /// <summary>
        /// Resolved on every access through QuestConditionRepository, so that repository and its
        /// main quest must already exist.
        /// </summary>
        public QuestTask MainQuestCurrentTask { get { return QuestConditionRepository.Instance.QuestMain.GetCurrentTask(this.mainQuestProgress); } }

        public void OnSummaryLoad(string fileName)
        {
            // Stores only the file name part, while the file number is derived from the full name
            // as passed in.
            this.fileName = Path.GetFileName(fileName);
            this.fileNo = GameSavedata.FileNameToFileNo(fileName);
        }
    }
}
