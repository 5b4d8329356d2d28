/*
 * Adds the block of every configured entry whose weather equals the current weather reported by
 * the Weather singleton.
 */
using System.Collections.Generic;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SelectionWeather", "天候メッセージを選択候補に追加。")]
    public class SelectionWeather : DailySelectionBase
    {
        [System.Serializable]
        public struct WeatherBlock
        {
            public WeatherType weather;
            public string		  blockName;
        }

        public List<WeatherBlock>  weatherBlocks  = new List<WeatherBlock>();

        public override void OnEnter()
        {
            WeatherType weather = SingletonMonoBehaviour<Weather>.Instance.CurrentWeather;
            // Every matching entry is added, not just the first, so two entries for the same
            // weather both add their blocks.
            foreach (WeatherBlock weatherBlock in weatherBlocks)
            {
                if (weatherBlock.weather == weather)
                {
                    AddSelect(weatherBlock.blockName);
                }
            }
            Continue();
        }
    }
}
