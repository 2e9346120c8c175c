/*
 * Parses a pipe-separated list of comma-separated drop entries and picks at most one at random.
 * Each entry's first two integers build a SubItemAmount, and the third is a weight in
 * ten-thousandths.
 */
using System.Collections.Generic;

namespace GameClient {
    public class ExtraDropData {
        public List<SubItemAmount> itemArray = new List<SubItemAmount> ();

        public List<float> probabilityArray = new List<float> ();

        public ExtraDropData(string s) {
            var dropItemsString = s.Split ("|");
            foreach (var sItemStr in dropItemsString) {
                var ss = sItemStr.Split (",");
                var item = new SubItemAmount (int.Parse (ss[0]), int.Parse (ss[1]));
                itemArray.Add (item);

                // For example, the entry "5,1,2500" gives a probability of 0.25.
                var probability = int.Parse (ss[2]) / 10000f;
                probabilityArray.Add (probability);
            }
        }

        public SubItemAmount GetExtraDrop() {
            var rand = (float) new System.Random ().NextDouble ();
            var index = 0f;
            // Probabilities are added up until the sum reaches the random draw, so earlier entries
            // are tested first.
            for (var i = 0; i < probabilityArray.Count; i++) {
                index += probabilityArray[i];
                if (index >= rand) {
                    return itemArray[i];
                }
            }

            // This is reached when the probabilities add up to less than the draw, meaning there
            // is no extra drop.
            return null;
        }
    }
}
