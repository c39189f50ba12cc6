/*
 * One stored passive stat row, giving its type with a price and an evolvePrice.
 */
namespace SolveTec
{
    public class PassiveStat : LocalModel {
        public int price { get; set; }
        public int evolvePrice { get; set; }
        public string type { get; set; }
    }
} 
