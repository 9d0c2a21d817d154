/*
 * Collects a battle's result data: the IDs of units that mutated, a flag for a clear using only
 * player skills, and the swap and death counts. The constructor resets every value, so a new
 * instance starts with an empty list, zero counts and false.
 */
using System.Collections.Generic;


namespace BL
{
    /// <summary>
    /// バトルトロフィークラス
    /// </summary>
    public class BattleResultTrophy
    {
        /// <summary>
        /// 引き継いで変異したユニットのリスト
        /// </summary>
        public List<int> listMutation;

        /// <summary>
        /// プレイヤースキルのみクリアかどうか
        /// </summary>
        public bool isPlayerSkill = false;

        /// <summary>
        /// 交代回数
        /// </summary>
        public int ChangeCount
        {
            get
            {
                return _changeCount;
            }
            set
            {
                this._changeCount = value;
            }
        }

        /// <summary>
        /// 死亡回数
        /// </summary>
        public int DeadCount
        {
            get
            {
                return _deadCount;
            }
            set
            {
                this._deadCount = value;
            }
        }
        /// <summary>
        /// Backing fields for the two properties; the accessors add no checks, so negative counts
        /// are stored as given.
        /// </summary>
        int _changeCount;
        int _deadCount;

        public BattleResultTrophy()
        {
            listMutation = new List<int>();
            _changeCount = 0;
            _deadCount = 0;
            isPlayerSkill = false;
        }
    }
}
