/*
 * Reads one scripted tutorial battle from JSON: four per-side action lists plus optional slot,
 * turn and background settings. Each list is always created, so it is empty rather than null when
 * its JSON entry is null or empty. TutorialActionParameter turns each entry's 0/1 flags into
 * bools.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace BL.MD
{
	[Serializable]
	public class TutorialAction
	{
		//{
		//	"id":1,
		//	"player_1":[ 
		//		{"turn":1,"target":2101001,"damage":0,"critical":0,"death":0,"skill":0},
		//		{"turn":5,"target":2101001,"damage":0,"critical":0,"death":0,"skill":0}
		//	],
		//	"player_2":[],
		//	"enemy_1":[{"turn":1,"target":3101001,"damage":50,"critical":0,"death":0,"skill":0}],
		//	"enemy_2":[
		//		{"turn":1,"target":3102001,"damage":0,"critical":0,"death":0,"skill":1},
		//		{"turn":4,"target":3102001,"damage":0,"critical":0,"death":0,"skill":1}
		//	]
		//}
		public List<TutorialActionParameter> player_1;
		public List<TutorialActionParameter> player_2;
		public List<TutorialActionParameter> enemy_1;
		public List<TutorialActionParameter> enemy_2;
		public int changeSlot;
		public int changeTurn;
		public string bg;


		public TutorialAction (JsonNode jn)
		{
			player_1 = new List<TutorialActionParameter> ();
			// Count > 0 skips empty arrays. Each child becomes one parameter, added in array
			// order, and this pattern repeats for the other three lists.
			if (jn ["player_1"] != null && jn ["player_1"].Count > 0) {
				foreach (JsonNode child in jn ["player_1"]) {
					TutorialActionParameter temp = new TutorialActionParameter (child);
					player_1.Add (temp);
				}
			}
			player_2 = new List<TutorialActionParameter> ();
			if (jn ["player_2"] != null && jn ["player_2"].Count > 0) {
				foreach (JsonNode child in jn ["player_2"]) {
					TutorialActionParameter temp = new TutorialActionParameter (child);
					player_2.Add (temp);
				}
			}
			enemy_1 = new List<TutorialActionParameter> ();
			if (jn ["enemy_1"] != null && jn ["enemy_1"].Count > 0) {
				foreach (JsonNode child in jn ["enemy_1"]) {
					TutorialActionParameter temp = new TutorialActionParameter (child);
					enemy_1.Add (temp);
				}
			}
			enemy_2 = new List<TutorialActionParameter> ();
			if (jn ["enemy_2"] != null && jn ["enemy_2"].Count > 0) {
				foreach (JsonNode child in jn ["enemy_2"]) {
					TutorialActionParameter temp = new TutorialActionParameter (child);
					enemy_2.Add (temp);
				}
			}
			// When these keys are absent, changeSlot and changeTurn stay 0 and bg stays null.
			if (jn.ContainsKey ("changeSlot")) {
				changeSlot = (int)jn ["changeSlot"].Get<Int64> ();
			}
			if (jn.ContainsKey ("changeTurn")) {
				changeTurn = (int)jn ["changeTurn"].Get<Int64> ();
			}
			if (jn.ContainsKey ("bg")) {
				bg = jn ["bg"].Get<string>();
			}
		} 

	}
	public class TutorialActionParameter
	{
		

		public int turn;
		public int target;
		public int damage;
		public bool critical;
		public bool skill;
		public TutorialActionParameter (JsonNode jn)
		{
			turn = (int)jn ["turn"].Get<Int64> ();
			target = (int)jn ["target"].Get<Int64> ();
			damage = (int)jn ["damage"].Get<Int64> ();
			// Any nonzero value, such as 2, counts as true. The death key shown in the sample is
			// not read here.
			critical = (int)jn ["critical"].Get<Int64> () == 0 ? false : true;
			skill = (int)jn ["skill"].Get<Int64> () == 0 ? false : true;
		} 
	}
}
