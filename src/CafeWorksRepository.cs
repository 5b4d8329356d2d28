/*
 * Keeps three sets of daily work tallies (order, serve, clean) for today, yesterday and the best
 * day, and saves and loads them through ISavedataSerializer. UpdateTodaysWorkCount is the daily
 * step. It first folds the current today values into the best record, then shifts them to
 * yesterday, then pulls fresh counts from CafeWorksStatus. NewGame zeroes all nine fields, and
 * OnSave and OnLoad copy them one to one.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
    public class CafeWorksRepository : SingletonMonoBehaviour<CafeWorksRepository>, ISavedataSerializer
    {
        private int todaysOrderCount = 0;
        private int todaysServeCount = 0;
        private int todaysCleanCount = 0;

        private int yesterdaysOrderCount = 0;
        private int yesterdaysServeCount = 0;
        private int yesterdaysCleanCount = 0;

        private int bestOrderCount = 0;
        private int bestServeCount = 0;
        private int bestCleanCount = 0;

        public int TodaysOrderCount
        {
            get { return todaysOrderCount; }
        }
        public int TodaysServeCount
        {
            get { return todaysServeCount; }
        }
        public int TodaysCleanCount
        {
            get { return todaysCleanCount; }
        }
        /// <summary>
        /// Totals are plain sums of the three counters, so a record is judged on the combined
        /// count. For example, 3 orders + 4 serves + 2 cleans gives 9.
        /// </summary>
        public int TodaysTotalCount
        {
            get { return todaysOrderCount + todaysServeCount + todaysCleanCount; }
        }

        public int YesterdaysOrderCount
        {
            get { return yesterdaysOrderCount; }
        }
        public int YesterdaysServeCount
        {
            get { return yesterdaysServeCount; }
        }
        public int YesterdaysCleanCount
        {
            get { return yesterdaysCleanCount; }
        }
        public int YesterdaysTotalCount
        {
            get { return yesterdaysOrderCount + yesterdaysServeCount + yesterdaysCleanCount; }
        }

        public int BestOrderCount
        {
            get { return bestOrderCount; }
        }
        public int BestServeCount
        {
            get { return bestServeCount; }
        }
        public int BestCleanCount
        {
            get { return bestCleanCount; }
        }
        /// <summary>
        /// The best counters are always copied together from a single day, so this is that day's
        /// total, not a sum of separate per-category maxima.
        /// </summary>
        public int BestTotalCount
        {
            get { return bestOrderCount + bestServeCount + bestCleanCount; }
        }

        /// <summary>
        /// The comparison is strict, so a day that only ties the best total is not a new record.
        /// Best is only raised inside the next UpdateTodaysWorkCount, so today is compared against
        /// earlier days only.
        /// </summary>
        public bool IsNewRecord()
        {
            return BestTotalCount < TodaysTotalCount;
        }

        public void NewGame()
        {
            todaysOrderCount = 0;
            todaysServeCount = 0;
            todaysCleanCount = 0;

            yesterdaysOrderCount = 0;
            yesterdaysServeCount = 0;
            yesterdaysCleanCount = 0;

            bestOrderCount = 0;
            bestServeCount = 0;
            bestCleanCount = 0;
        }

        /// <summary>
        /// Order matters here. UpdateBestCount must see today's values before they are overwritten,
        /// or the finished day could never become the best record. Example: best 10, today 12,
        /// status counts summing to 5 gives best 12, yesterday 12, today 5.
        /// </summary>
        public void UpdateTodaysWorkCount()
        {
            // ベストスコアの更新判定
            UpdateBestCount();

            // 合計値を昨日のスコアに退避
            yesterdaysOrderCount = todaysOrderCount;
            yesterdaysServeCount = todaysServeCount;
            yesterdaysCleanCount = todaysCleanCount;

            // 本日分のスコアを更新
            todaysOrderCount = CafeWorksStatus.Instance.PlayerOrderCount;
            todaysServeCount = CafeWorksStatus.Instance.PlayerServeCount;
            todaysCleanCount = CafeWorksStatus.Instance.PlayerCleanCount;
        }

        /// <summary>
        /// All three best counters are replaced together, and only when today's total is higher; a
        /// tie keeps the older record.
        /// </summary>
        private void UpdateBestCount()
        {
            if (TodaysTotalCount <= BestTotalCount)
            {
                return;
            }

            bestOrderCount = todaysOrderCount;
            bestServeCount = todaysServeCount;
            bestCleanCount = todaysCleanCount;
        }

        public Savedata OnSave()
        {
            var sd = new CafeWorksRepositorySavedata();
            sd.todaysOrderCount = this.todaysOrderCount;
            sd.todaysServeCount = this.todaysServeCount;
            sd.todaysCleanCount = this.todaysCleanCount;

            sd.yesterdaysOrderCount = this.yesterdaysOrderCount;
            sd.yesterdaysServeCount = this.yesterdaysServeCount;
            sd.yesterdaysCleanCount = this.yesterdaysCleanCount;

            sd.bestOrderCount = this.bestOrderCount;
            sd.bestServeCount = this.bestServeCount;
            sd.bestCleanCount = this.bestCleanCount;

            return sd;
        }

        /// <summary>
        /// Expects the save object type named by GetSavedataType. Any other type casts to null, and
        /// the first field read then throws.
        /// </summary>
        public void OnLoad(Savedata ld)
        {
            var sd = ld as CafeWorksRepositorySavedata;

            this.todaysOrderCount = sd.todaysOrderCount;
            this.todaysServeCount = sd.todaysServeCount;
            this.todaysCleanCount = sd.todaysCleanCount;

            this.yesterdaysOrderCount = sd.yesterdaysOrderCount;
            this.yesterdaysServeCount = sd.yesterdaysServeCount;
            this.yesterdaysCleanCount = sd.yesterdaysCleanCount;

            this.bestOrderCount = sd.bestOrderCount;
            this.bestServeCount = sd.bestServeCount;
            this.bestCleanCount = sd.bestCleanCount;
        }

        public Type GetSavedataType()
        {
            return typeof(CafeWorksRepositorySavedata);
        }
    }
}
