/*
 * Serializable key with an integer weight, the entries a weighted placer chooses from.
 */
namespace Lanretor.Recycler
{
    [System.Serializable]
    public class StringIntPair
    {
        public string key;
        public int weight;

        public StringIntPair()
        {
        }

        public StringIntPair(string key, int weight)
        {
            this.key = key;
            this.weight = weight;
        }
    }
}
