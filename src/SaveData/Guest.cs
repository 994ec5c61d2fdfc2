/*
 * A serializable save record for the guest user, holding the last lottery, a favourite id and
 * tutorial flags.
 */
using UnityEngine;
using System;

namespace SaveData {
	[Serializable]
	public class Guest {

		public JsonDeserialization.Lotterie last_obtained_lotterie = null;
		public int favoriteGreatManId = -1;
		public int[] read_tutorial_flugs = new int[4];
		public string donotShowAnounceChekedDate = string.Empty;
	}
}
