/*
 * Shows the game clock as 12-hour time, rounded down to updateMinute steps. AM/PM goes before the
 * time for Japanese and after it for other languages. UpdateTime runs every frame but rebuilds the
 * text only when the rounded hour or minute changes. The -1 starting values force the first call
 * to draw.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

namespace BRIMELIN {
public class DigitalTimeUIContorol : MonoBehaviour {
	// テキストのコンポーネント
	[SerializeField]
	private Text text = null;

	private string[] dayText = { "AM", "PM" };

	private int dayIndex;

	[SerializeField]
	private int updateMinute = 10;

	private StringBuilder stringBuilder;

	private int halfDayTime = 12;

	private int currentHours = -1;

	private int currentMinutes = -1;

	void Start () {
		this.stringBuilder = new StringBuilder();
		this.UpdateTime();
	}

	void Update () {
		this.UpdateTime();
	}

	void UpdateTime() {
		var timeSpan = SingletonMonoBehaviour<GameTimer>.Instance.GameTime;
		var h = timeSpan.Hours;
		// Rounds down to the step, e.g. 37 minutes with updateMinute 10 becomes 30.
		var m = timeSpan.Minutes - timeSpan.Minutes % this.updateMinute;
		if (this.currentHours != h || this.currentMinutes != m) {
			// テキストが更新される場合だけ更新を行う
			this.currentHours = h;
			this.currentMinutes = m;
			this.DisplayDigitalTime( this.currentHours, this.currentMinutes );
		}
	}

	// 2桁表示にする
	void DisplayDigitalTime( int hours, int minute ) {
		// AM/PMの表示切り替え
		this.dayIndex = hours < this.halfDayTime ? 0 : 1;

		// 時間を12時間制に変換
		hours = hours >= this.halfDayTime ? hours - this.halfDayTime : hours;
		// Hours 0 and 12 both show as 12: 0 gives 12 AM, and 12 becomes 0 and then 12 PM.
		hours = hours == 0 ? this.halfDayTime : hours;

		if (LocaleRepository.Language == "ja") {
			// 2桁の0埋め文字列に変換する
			this.stringBuilder.Append(this.dayText[this.dayIndex]);
			this.stringBuilder.Append(" ");
			this.stringBuilder.Append(hours.ToString("D2"));
			this.stringBuilder.Append(":");
			this.stringBuilder.Append(minute.ToString("D2"));
		} else {
			this.stringBuilder.Append(hours.ToString("D2"));
			this.stringBuilder.Append(":");
			this.stringBuilder.Append(minute.ToString("D2"));
			this.stringBuilder.Append(" ");
			this.stringBuilder.Append(this.dayText[this.dayIndex]);
		}

		// テキストに、画面に表示するものを一つの書式として設定する
		this.text.text = this.stringBuilder.ToString();

		// Clearing the shared builder lets the next call start empty without allocating a new one.
		this.stringBuilder.Length = 0;
	}
}

} // namespace BRIMELIN
