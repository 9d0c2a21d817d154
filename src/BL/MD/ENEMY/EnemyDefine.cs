/*
 * Describes an enemy for battle: its stat entries, action patterns and definitions, and a
 * death-drop table. GetDropType rolls a random percentage against one death-drop entry to decide
 * whether it drops, and which DropType it yields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BL.MD.ENEMY
{
	///<summary>敵情報</summary>
	[Serializable]
	public class EnemyDefine
	{
		///<summary>ID</summary>
		public int id;

		///<summary>名前</summary>
		public string name;

		///<summary>属性</summary>
		public Attribute attribute;

		///<summary>敵データ</summary>
		public List<Enemy> enemy;

		///<summary>死亡時ドロップ</summary>
		public List<DeadDrop> deadDrop;

		/// <summary>
		/// 行動パターン
		/// </summary>
		public List<MD.ENEMY.ActionPattern> actionPattern;

		/// <summary>
		/// 行動定義
		/// </summary>
		public List<MD.ENEMY.ActionDefine> actionDefine;

		/// <summary>
		/// ボスかどうか
		/// </summary>
		public bool isBoss;

		/// <summary>
		/// ドロップタイプを取得するメソッド
		/// </summary>
		/// <returns>The drop type.</returns>
		/// <param name="deadDropId">Dead drop identifier.</param>
		public DropType GetDropType(int deadDropId)
		{
			// deadDropId must match some entry's id: FirstOrDefault yields null when none matches,
			// and d.rate is then read from that null.
			var d = this.deadDrop.FirstOrDefault(elem => elem.id == deadDropId);
			// The int overload of UnityEngine.Random.Range excludes its upper bound, so r runs
			// from 0 to 99.
			var r = UnityEngine.Random.Range(0, 100);

			// rate works as a percent chance. Rate 30 succeeds for r from 0 to 29, which is 30 of
			// 100 outcomes. Rate 0 never drops, and rate 100 or more always does.
			if (d.rate > r)
			{
				return d.type;
			}

			return DropType.DROPTYPE_NONE;
		}
	}

	public class Enemy
	{
		public int level;
		public double scale;
		public int hp;
		public int atk;
		public int def;
		public int actionPatternId;
		public double mutAtk;
		public int deadDrop;
	}

	public class DeadDrop
	{
		public int id;
		public int rate;
		public DropType type;
		public int dropId;
	}

	public class ActionPattern
	{
		public int id;
		public List<Action> action;
	}

	public class Action
	{
		public int actionDefineId;
		public int rate;
		public int hpUnder;
		public int hpAbove;
		public int turn;

		public Action()
		{
			this.rate = 0;
			this.hpUnder = 100;
			this.hpAbove = 0;
			this.turn = 0;
		}
	}

	/// <summary>
	/// 行動内容
	/// </summary>
	public class ActionDefine
	{
		public int id;
		public Skill.Type type;
		public Skill.Target target;
		public Skill.Range range;
		public int param;

		public int turn;

		public ActionDefine()
		{
			this.type = Skill.Type.DAMAGE;
			this.target = Skill.Target.SELF;
			this.range = Skill.Range.ONE;
			this.param = 100;
			this.turn = 0;
		}
	}
}
