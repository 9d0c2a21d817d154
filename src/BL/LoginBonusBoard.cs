/*
 * Holds a login-bonus board and its square rewards as plain serializable data. The JsonNode
 * constructors read integers as long, cast them to int, and store image in header, item_type in
 * type and item_count in count. The constructor leaves listsuare, background and item unset. Clone
 * is a shallow copy, so a clone shares the same listsuare list.
 */
using System;
using System.Collections.Generic;

namespace BL
{
    [Serializable]
    public class LoginBonusBoard
    {
        public int id, category;
        public string name;
        public int square_limit_days;
        public string start_time, end_time;
        public string header;
        public string background;

        public List<Square> listsuare = new List<Square>();

        UserItem item;
        public LoginBonusBoard() { }
        public LoginBonusBoard(JsonNode jn)
        {
            id = (int)jn["id"].Get<long>();
            category = (int)jn["category"].Get<long>();
            name = jn["name"].Get<string>();
            square_limit_days = (int)jn["square_limit_days"].Get<long>();
            start_time = jn["start_time"].Get<string>();
            end_time = jn["end_time"].Get<string>();
            header = jn["image"].Get<string>();
        }
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
    [Serializable]
    public class Square
    {
        public int days;
        public int type;
        public int item_id;
        public int count;

        public Square() { }
        public Square(JsonNode jn)
        {
            days = (int)jn["days"].Get<long>();
            type = (int)jn["item_type"].Get<long>();
            item_id = (int)jn["item_id"].Get<long>();
            count = (int)jn["item_count"].Get<long>();
        }
    }
}
