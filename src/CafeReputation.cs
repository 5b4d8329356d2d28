/*
 * Holds the café's reputation, average satisfaction, visitor counts and two three-slot dish
 * rankings in one SingletonMonoBehaviour component. Awake and NewGame both run Initialize, which
 * zeroes the main figures and replaces the rankings with empty arrays. OnSave copies only
 * reputation, average satisfaction and visitor count into a CafeReputationSavedata, and OnLoad
 * copies those three back. The old values and the rankings are not part of the save data.
 */
using UnityEngine;

namespace BRIMELIN 
{
	public class CafeReputation : SingletonMonoBehaviour<CafeReputation>, ISavedataSerializer {
		
		/// <summary>
		/// Sets the length of both ranking arrays, here and again each time Initialize runs.
		/// </summary>
		private static readonly int MenuRankingMax = 3;
		
		//	評判
		[SerializeField] float reputation = 0;
		public float Reputation { get { return reputation; } set { this.reputation = value; } }
		float reputationOld = 0;
		public float ReputationOld { get { return this.reputationOld; } set { this.reputationOld = value; } }
		//	顧客満足度
		[SerializeField] float averageCustomerSatisfaction;
		public float AverageCustomerSatisfaction { get { return averageCustomerSatisfaction; } set { this.averageCustomerSatisfaction = value; } }
		
		//	一日で来た総数
		[SerializeField] int visitorCount = 0;
		public int VisitorCount { get { return visitorCount; } set { this.visitorCount = value; } }
		int visitorCountOld = 0;
		public int VisitorCountOld { get { return this.visitorCountOld; } set { this.visitorCountOld = value; } }
		//	1日の総満足度
		float dailyTotalOrderSatisfaction;
		public float DailyTotalOrderSatisfaction { get { return dailyTotalOrderSatisfaction; } set { this.dailyTotalOrderSatisfaction = value; } }
		//	作業時間比率
		float workTimeRate;
		
		Dish[] orderRanking = new Dish[MenuRankingMax];
		public Dish[] OrderRanking { get { return orderRanking; } set { this.orderRanking = value; } }	
		Dish[] satisfactionRanking = new Dish[MenuRankingMax];		
		public Dish[] SatisfactionRanking { get { return satisfactionRanking; } set { this.satisfactionRanking = value; } }
		
		/// <summary>
		/// The new arrays hold three null slots until they are filled; visitorCountOld and the
		/// daily total are left as they were.
		/// </summary>
		public void Initialize() {
			
			reputation = 0;
			reputationOld = 0;
			averageCustomerSatisfaction = 0;
			visitorCount = 0;
			
			orderRanking = null;
			satisfactionRanking = null;
			
			orderRanking = new Dish[MenuRankingMax];
			satisfactionRanking = new Dish[MenuRankingMax];
		}
		
		public void NewGame() {
			
			Initialize();
		}
		
		/// <summary>
		/// base.Awake runs first, then the figures are reset.
		/// </summary>
		protected override void Awake() {
			
			base.Awake();
			Initialize();
		}
		
		public Savedata OnSave() {
			var ld = new CafeReputationSavedata();
			ld.reputation = this.reputation;
			ld.averageCustomerSatisfaction = this.averageCustomerSatisfaction;
			ld.visitorCount = this.visitorCount;
			return ld;
		}
		
		public void OnLoad(Savedata ld) {
			// ld must be a CafeReputationSavedata, the type GetSavedataType reports; otherwise the
			// cast yields null and the next line throws.
			var savedata = ld as CafeReputationSavedata;
			this.reputation = savedata.reputation;
			this.averageCustomerSatisfaction = savedata.averageCustomerSatisfaction;
			this.visitorCount = savedata.visitorCount;
		}
		
		public System.Type GetSavedataType() {
			return typeof(CafeReputationSavedata);
		}
	}
}
