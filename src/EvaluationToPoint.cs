/*
 * Converts an Evaluation into points equal to its position in evaluationList, so the first entry,
 * null and unlisted values all give 0; for example, the third entry gives 2.
 */
using UnityEngine;

namespace BRIMELIN {

public class EvaluationToPoint : MonoBehaviour {
	[SerializeField]
	private EvaluationList evaluationList = null;

	public int Point(Evaluation evaluation) {
		// Evaluationがnull,またはリストの先頭の場合にはポイントを0に固定
		if(evaluation == null || evaluation == this.evaluationList.list[0]) {
			return 0;
		}
		for(int i = 1; i < this.evaluationList.list.Count; i++) {
			if(evaluation == this.evaluationList.list[i]) {
				return i;
			}
		}
		// 見つからない場合もポイントを0に固定
		return 0;
	}
}

} // namespace BRIMELIN
