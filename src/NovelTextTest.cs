using UnityEngine;

namespace BRIMELIN {
/// <summary>
/// 会話シーン用文字表示のテスト
/// </summary>
public class NovelTextTest : MonoBehaviour
{
	Utage.UguiNovelText novelText;

	// Use this for initialization
	void Start()
	{
		novelText = GetComponent<Utage.UguiNovelText>();
	}

	// Update is called once per frame
	void Update()
	{
	}
}
}
