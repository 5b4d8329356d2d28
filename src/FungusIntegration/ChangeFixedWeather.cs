/*
 * A Fungus command that sets the Weather singleton's fixed-weather flag, then applies the chosen
 * weather type, and then continues the block.
 */
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Debug", "ChangeFixedWeather", "固定の天候に変更")]
    public class ChangeFixedWeather : Command
    {
        public bool isFixedWeather = true;
        public WeatherType weatherType = WeatherType.Sunny;

        public override void OnEnter()
        {
            SingletonMonoBehaviour<Weather>.Instance.IsFixedWeather = isFixedWeather;

            SingletonMonoBehaviour<Weather>.Instance.SetWeather(weatherType);

            Continue();
        }

        public override string GetSummary()
        {
            // Shows "Sunny (Fixed)" when fixed; when not fixed it shows "Sunny " with a trailing
            // space.
            return string.Format("{0} {1}", weatherType, isFixedWeather ? "(Fixed)" : string.Empty);
        }
    }
}
