/*
 * Fills one save-slot row: a thumbnail, a title made of a localized record label, the file number
 * and a subtitle, a name line, the save timestamp and the play time, or else hides all of that
 * behind an empty-slot message. FileNo has to be set before SetTitle is called, because the title
 * is formatted from it. GetSaveDataName and GetPlayTime are static, so the same text can be built
 * without a row instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    /// <summary>
    /// セーブデータメニュー項目情報
    /// </summary>
    public class MenuSaveDataInfo : MonoBehaviour
    {
        [SerializeField] private Image thumbnail; // サムネイル
        [SerializeField] private Text title;
        [SerializeField] private Text nameData;
        [SerializeField] private Text saveTime;
        [SerializeField] private Text playTime;
        [SerializeField] private Text emptyMessage;

        [SerializeField] private LocalizedTextReference textReference;

        public int FileNo { get; set; }

        /// <summary>
        /// 空のメッセージを表示
        /// </summary>
        public void ShowEmptyMessage()
        {
            // The thumbnail's parent is hidden rather than only the image, so everything under
            // that parent disappears while emptyMessage is shown.
            var parentObject = thumbnail.transform.parent;
            parentObject.gameObject.SetActive(false);
            emptyMessage.gameObject.SetActive(true);
        }

        /// <summary>
        /// サムネイルをセット
        /// </summary>
        /// <param name="sprite">セットするサムネイル</param>
        public void SetThumbnail(Sprite sprite)
        {
            thumbnail.sprite = sprite;
        }

        /// <summary>
        /// タイトルをセット
        /// </summary>
        /// <param name="title">セットするタイトル</param>
        public void SetTitle(string title)
        {
            // The shared textReference is pointed at the record label on every call; with label L,
            // FileNo 3 and title T the result is "L03 T".
            textReference.TextID = "MenuSelectSaveData_Record";
            var text = LocalizedTextRepository.Find(textReference);
            this.title.text = string.Format("{0}{1:d2} {2}", text, FileNo, title);
        }

        /// <summary>
        /// プレイヤーの名前とドラゴンの名前からセーブデータの名前を作成
        /// </summary>
        public static string GetSaveDataName(string playerName, string dragonName)
        {
            // A null or empty dragon name yields the player name alone; otherwise player P and
            // dragon D give "P / D".
            if (string.IsNullOrEmpty(dragonName))
            {
                return playerName;
            }
            else
            {
                return string.Format("{0} / {1}", playerName, dragonName);
            }
        }

        /// <summary>
        /// データ名をセット
        /// </summary>
        /// <param name="playerName">プレイヤーの名前</param>
        /// <param name="dragonName">ドラゴンの名前</param>
        public void SetNameData(string playerName, string dragonName)
        {
            nameData.text = GetSaveDataName(playerName, dragonName);
        }

        /// <summary>
        /// 保存した時間をセット
        /// </summary>
        /// <param name="ticks">セットする時間</param>
        public void SetSaveTime(long ticks)
        {
            // The ticks are read as DateTime ticks and printed as zero-padded year/month/day
            // hour:minute:second, with no time-zone conversion.
            var savedTime = new DateTime(ticks);

            saveTime.text = string.Format("{0:d4}/{1:d2}/{2:d2} {3:d2}:{4:d2}:{5:d2}",
                savedTime.Year,
                savedTime.Month,
                savedTime.Day,
                savedTime.Hour,
                savedTime.Minute,
                savedTime.Second);
        }

        /// <summary>
        /// プレイ時間を取得する
        /// </summary>
        public static string GetPlayTime(long ticks)
        {
            // Hours come from the whole duration, so they can pass 24, while minutes and seconds
            // come from a DateTime built from the same ticks; 26h 5m 7s gives "26:05:07". Negative
            // ticks make the DateTime constructor throw.
            var playTimeData = new DateTime(ticks);
            var totalTime = TimeSpan.FromTicks(ticks).TotalHours;
            var hours = Mathf.FloorToInt((float)totalTime);

            return string.Format("{0}:{1:d2}:{2:d2}",
                hours,
                playTimeData.Minute,
                playTimeData.Second);
        }

        /// <summary>
        /// プレイ時間をセット
        /// </summary>
        /// <param name="ticks">セットする時間</param>
        public void SetPlayTime(long ticks)
        {
            playTime.text = GetPlayTime(ticks);
        }
    }
}
