/*
 * Holds a recipe's id, name, description and required items, each item being an id with a count.
 */
using System;
using System.Collections.Generic;

namespace BL.MD
{
	public class RecipeItem
	{
		public int itemId;
		public int number;
	}

	///<summary>レシピデータ</summary>
	[Serializable]
	public class Recipe
	{
		public int id;
		public string name;
		public string flavor;
		public List<RecipeItem> items;
	}
}
