/*
 * Mutable set of integer settings (gem counts, a score threshold and a day count), each zero until
 * set.
 */
namespace IapExtension
{
    public sealed class GameConfig
    {
        public GameConfig()
        {
        }

        public int StartingGem { get; set; }
        public int GemsPerRound { get; set; }
        public int ScoresForBonus { get; set; }
        public int GemsPerBonus { get; set; }

        public int ThemeProlongDays { get; set; }
    }
}
