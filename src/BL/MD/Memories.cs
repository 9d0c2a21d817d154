/*
 * Holds a memories entry: an id, a still id, a name, an r18 flag, a voice number and a still
 * category, all as plain fields.
 */
using System;

namespace BL.MD
{
	///<summary>メモリーズデータ</summary>
	[Serializable]
	public class Memories
	{
		///<summary>ID</summary>
		public int id;

		public int stillId;
		
		///<summary>名前</summary>
		public string name;
		
		///<summary>r18</summary>
		public bool r18;
		
		///<summary>ボイス</summary>
		public int voice;

		public BL.MD.STILLCategory stillcategory;
	}
}
