/*
 * One saved score row, linking a user name and an unsigned score to the levelLid, userLid and
 * characterLid values.
 */
namespace SolveTec
{
    public class Highscore : LocalModel {
        public string userName { get; set; }
        public uint score { get; set; }
        public int levelLid { get; set; }
        public int userLid { get; set; }
        public int characterLid { get; set; }
    }
}
