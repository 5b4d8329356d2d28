namespace BRIMELIN
{
	public class CookActionParam : SingletonMonoBehaviour<CookActionParam>
	{
		/// <summary>
		/// 料理の再生時間。
		/// </summary>
		public float MusicPlayTime { get; set; }
		/// <summary>
		/// 調理中のレシピ情報。
		/// </summary>
		public Recipe CookRecipe { get; set; }

		/// <summary>
		/// リズムゲーム結果。
		/// </summary>
		public int CookResult { get; set; }
	}
}
