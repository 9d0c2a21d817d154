/*
 * Pairs one unit in the quest battle with its card ID, character ID, UserCard and a leader flag;
 * the constructor only stores its four arguments in the public fields.
 */
using BL.MD;

namespace BL
{
    //このクエストの挑戦するバトル、リーダー、ユニットを格納するクラス
    public class BattleTeam
    {
        public bool isLeader;
        public int uniqueCardId;
        public int characterId;
        public UserCard userCard;

        public BattleTeam(bool _isLeader, int _uniqueCardId, int _characterId, UserCard _userCard)
        {
            this.isLeader = _isLeader;
            this.uniqueCardId = _uniqueCardId;
            this.characterId = _characterId;
            this.userCard = new UserCard();
            this.userCard = _userCard;
        }
    }
}
