/*
 * Picks the next weather from weighted candidates whose values are percentages. OnValidate makes
 * the weights sum to exactly 100: running totals are capped at 100, so later entries shrink or
 * drop to 0, and any shortfall goes to the last entry. For example, 60, 50, 10 becomes 60, 40, 0,
 * and 30, 20 becomes 30, 70.
 */
using UnityEngine;

namespace BRIMELIN
{
    [System.Serializable]
    public class WeatherTransition
    {
        [System.Serializable]
        public class Data
        {
            public WeatherType key = WeatherType.Sunny;
            public int value = 0;

            public Data( WeatherType key, int value )
            {
                this.key = key;
                this.value = value;
            }
        }

        public Data[] data;
        /// <summary>
        /// The weather this table belongs to, kept by Next when no candidate is drawn.
        /// </summary>
        public WeatherType weather = WeatherType.Sunny;

        public WeatherTransition( WeatherType weather, params Data[] data )
        {
            this.weather = weather;
            this.data = data;
        }

        public void OnValidate()
        {
            int sum = 0;
            foreach ( var d in data )
            {
                int temp = sum;
                sum = Mathf.Min( sum + d.value, 100 );
                d.value = sum - temp;
            }

            if ( sum < 100 )
            {
                data[data.Length - 1].value += 100 - sum;
            }
        }

        /// <summary>
        /// Draws 0..99 and walks the running sum, so with 30, 70 a draw of 29 picks the first entry
        /// and 30 picks the second; if the weights total under 100 and no bucket matches, the
        /// current weather is returned.
        /// </summary>
        public WeatherType Next()
        {
            WeatherType ret = weather;
            int r = Random.Range( 0, 100 );
            int sum = 0;
            foreach ( Data d in data )
            {
                sum += d.value;
                if ( r < sum )
                {
                    ret = d.key;
                    break;
                }
            }
            return ret;
        }
    }
}
