/*
 * Shuffles a list in place with Fisher–Yates, drawing from the given random source.
 */
using System.Collections.Generic;

public static class PBUtils {

	public static void Shuffle<T> (IList<T> list, System.Random random) {

		for (int i = list.Count - 1; i > 0; i--) {
			int j = random.Next(i + 1);
			T temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}

	}

}
