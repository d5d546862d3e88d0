/*
 * Data shared by the menu scripts: a game state enum and Match. A Match records ids, turn, a
 * user's name, code and comment, and start and finish dates kept as text. It also holds both
 * users' states, six card values with used flags, each player's card and two rows of five rate
 * values.
 */
using System;

namespace Structs
{
	public enum GameState
	{
		UnKnow,
		MainMenu
	}

	/// <summary>
	/// Because this is a struct, each assignment copies all of its fields.
	/// </summary>
	public struct Match
	{
		public int idMatch;
		public bool active;
		public int idUser;
		public int turn;
		public string NameUser;
		public int GenerUser;
		public string CommentUser;
		public DateTime LastPoke;
		public string date_start;
		public string date_finish;
		public int stateUser1;
		public int stateUser2;
		public bool isOwnerMatch;
		public int card1_value;
		public bool card1_used;
		public int card2_value;
		public bool card2_used;
		public int card3_value;
		public bool card3_used;
		public int card4_value;
		public bool card4_used;
		public int card5_value;
		public bool card5_used;
		public int card6_value;
		public bool card6_used;
		public int card_player1;
		public int card_player2;
		public int rate1_state1;
		public int rate1_state2;
		public int rate1_state3;
		public int rate1_state4;
		public int rate1_state5;
		public int rate2_state1;
		public int rate2_state2;
		public int rate2_state3;
		public int rate2_state4;
		public int rate2_state5;
	}
}
